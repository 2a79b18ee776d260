/// <summary>
/// Exposes a LabelModel's text and size as read-only properties. Initialize takes the model from
/// the first argument only if it is a LabelModel; otherwise model stays unset and Text and Size
/// would fail.
/// </summary>
public class LabelViewModel : ViewModelBase
{
    public LabelModel model;
    public string Text
    {
        get
        {
            return model.text;
        }
    }
    public int Size
    {
        get
        {
            return model.size;
        }
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        if (models.Length < 1 || !(models[0] is LabelModel))
        {
            return;
        }

        model = models[0] as LabelModel;
    }
}
