using UnityEngine;

/// <summary>
/// Marks the catamaran in the hero houses' scenery; HeroHouse keeps the first one it finds.
/// </summary>
public class Catamaran : MonoBehaviour
{
}
