/*
 * Declares four empty editor components marked ExecuteInEditMode, an empty PlaneGizmoRenderer
 * subclass for each, and empty GizmoBatch and PlaneGizmoRenderer classes.
 */
#region NAMESPACES
using Wellezo.Core.Util;

#endregion

#region USINGS
using UnityEngine;
#endregion

#region TERMS AND JUST PLAIN STRANGE STUFF
[ExecuteInEditMode]
public class GloomRegionGizmo : MonoBehaviour
{

}

class GloomGizmoRenderer : PlaneGizmoRenderer
{
}

[ExecuteInEditMode]
public class MapDebrisGizmo : MonoBehaviour
{

}

class MapDebrisGizmoRenderer : PlaneGizmoRenderer
{
}

[ExecuteInEditMode]
public class MapObstructionGizmo : MonoBehaviour
{

}

class MapObstructionGizmoRenderer : PlaneGizmoRenderer
{
}

[ExecuteInEditMode]
public class SeaSectorGizmo : MonoBehaviour
{

}

class SeaSectorGizmoRenderer : PlaneGizmoRenderer
{
}

public class GizmoBatch
{
}

public class PlaneGizmoRenderer
{
}
#endregion
