/// <summary>
/// Holds a label's text and an integer size, which defaults to 0.
/// </summary>
public class LabelModel
{
    public string text;
    public int size;

    public LabelModel(string inText, int inSize = 0)
    {
        text = inText;
        size = inSize;
    }
}
