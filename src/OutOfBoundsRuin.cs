/*
 * Makes a ruin object act as the tap target for a land expansion, found by the Expansion string.
 * On each touch, it copies the ruin's world position into the expansion prototype as both a
 * position and grid coordinates. For taps, the level lock is checked first, then purchase state.
 * Otherwise the tap is forwarded to LandExpansionManager. At start, any RuinBehavior on the object
 * has its hero list replaced by a single entry.
 */
using UnityEngine;

public class OutOfBoundsRuin : SVTouchBehavior
{
    public string Expansion = "lighthouse";
    public string onTapSoundId;
    public SVDialog LockedPrefab;

    /// <summary>
    /// Read from the settings database on each access rather than cached.
    /// </summary>
    private static float _tileSize { get { return (float)PelneVexDatabase.GetSetting("tileSize"); } }

    // Use this for initialization
    void Start()
    {
        var ruinBehavior = GetComponent<RuinBehavior>();
        if (ruinBehavior != null)
        {
            // The filter empties whatever list it receives and leaves only this one hero in it.
            ruinBehavior.HeroFilter = heroes =>
            {
                heroes.Clear();
                heroes.Add("Fisherman_01");
            };
        }
    }

    public override bool OnTouch(SVGestureEvent gesture)
    {
        var supplier = LandExpansionManager.Instance;
        if (supplier == null) { return true; }

        var proto = supplier.GetLandExpansion(this.Expansion);

        if (proto == null)
        {
            return true;
        }

        // World position is converted to tile cells and then to a grid index; for example, x 45
        // with 3 cells per tile and tile size 2 gives 45 / 3 / 2 − 0.5 = 7. The int cast truncates
        // toward zero.
        proto.x = (int)(this.transform.position.x / LandExpansionManager._cellsPerTile / _tileSize - 0.5f);
        proto.y = (int)(this.transform.position.z / LandExpansionManager._cellsPerTile / _tileSize - 0.5f);
        proto.position = this.transform.position;

        // The coordinates above are written for every gesture type; non-tap gestures then fall
        // through and return true.
        if (gesture as SVTapEvent != null)
        {
            if (SVLevelManager.Instance.Level < proto.unlockLevel)
            {
                GenericLockedPanel.SpawnGenericLockedDialog(proto.unlockLevel, "lighthouse_intro_title", "lighthouse_locked_unlockLevel", "lighthouse_locked_msg1", GenericLockedPanel.IconType.Lighthouse);
                return true;
            }
            else if (supplier.IsPurchased(proto.id))
            {
                // Event on purchased building is handled in the game proto so no need to 
                // handle the event here
                return false;
            }
            else
            {
                supplier.OnTapWorld(proto);
                return true;
            }
        }

        return true;
    }
}
