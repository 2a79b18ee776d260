using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Serves as a dev/debug functionality to help accessing features that are not always easy to
/// access.
/// </summary>
public sealed class SVDebugMenu : MonoBehaviour
{
    /// <summary>
    /// Static reference; the class shown here assigns it nowhere.
    /// </summary>
    public static SVDebugMenu Instance;
}
