/// <summary>
/// Returns the alternate visual or UI visual of an IProtoVisual when its altVisualExpression
/// evaluates true, and the normal one otherwise, with false as the default.
/// </summary>
public static class IProtoVisualExtensions
{
    public static string GetVisual(this IProtoVisual visual)
    {
        if (visual.altVisualExpression.EvaluateOrDefault(false))
        {
            return visual.altVisual;
        }
        return visual.visual;
    }

    public static string GetVisualUI(this IProtoVisual visual)
    {
        if (visual.altVisualExpression.EvaluateOrDefault(false))
        {
            return visual.altVisualUI;
        }
        return visual.visualUI;
    }
}
