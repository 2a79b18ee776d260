/*
 * Sets the inventory flag named by param1 to the value in param2, or to 1 when param2 is empty.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class SetFlagAction : PelneVexActionController
{
    public string flagName = string.Empty;
    public int value = 1;

    public SetFlagAction(PelneVexAction data) : base(data)
    {
        flagName = data.param1;
        if (!string.IsNullOrEmpty(data.param2))
        {
            // int.Parse throws on non-numeric text, so a bad param2 fails in the constructor, not
            // in Start.
            value = int.Parse(data.param2);
        }
    }

    public override void Start()
    {
        if (!string.IsNullOrEmpty(flagName))
        {
            InventoryHelper.SetFlag(flagName, value);
        }

        _isComplete = true;
    }
}
