using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Custom script object embedded into farm model.
/// </summary>
public class FarmAnimData : MonoBehaviour
{
    public int animIndex = 0;
    /// <summary>
    /// The capacity of 4 only presizes the list; it starts empty.
    /// </summary>
    public List<FarmAnimState.FarmAnimProp> animProps = new List<FarmAnimState.FarmAnimProp>( 4 );
}
