/*
 * Shows the UI of the ruin HeroManager returns for the point-of-interest name in param1. With an
 * empty name or an unknown ruin, the step completes without showing anything.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class OpenFarmScene : PelneVexActionController
{
    public string poiName = string.Empty;

    public OpenFarmScene(PelneVexAction data) : base(data)
    {
        poiName = data.param1;
    }

    public override void Start()
    {
        if (!string.IsNullOrEmpty(poiName))
        {
            RuinBehavior ruin = HeroManager.Instance.GetRuin(poiName);

            if (ruin != null)
            {
                ruin.ShowUI();
            }
        }

        _isComplete = true;
    }
}
