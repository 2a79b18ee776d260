/*
 * Switches two groups of objects depending on whether the player's level has reached a threshold.
 * The switch is recomputed on Start, on every level-up, when added entities finish loading, and
 * when visit mode changes. The handlers registered in Awake are removed in OnDestroy.
 */
using UnityEngine;

public class GameObjectLevelSwitch : MonoBehaviour
{
    public GameObject[] belowLevelObjects;
    public GameObject[] atOrAboveLevelObjects;
    public int _playerLevelThreshold;
    
    private void Awake()
    {
        SVLevelManager.LevelUp += OnLevelUp;
        SVEntityChunkManager.LoadAddedEntitiesComplete += UpdateSwitch;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
    }
    
    private void OnDestroy()
    {
        SVLevelManager.LevelUp -= OnLevelUp;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= UpdateSwitch;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
    }
    
    void Start()
    {
        UpdateSwitch();
    }
    
    public void OnVisitModeChanged(bool visitMode)
    {
        UpdateSwitch();
    }
    
    public void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        UpdateSwitch();
    }
    
    private void UpdateSwitch()
    {
        // Example: with a threshold of 10, a level of 10 activates the at-or-above group and
        // deactivates the below group, while a level of 9 does the reverse. Null array entries are
        // skipped.
        bool atOrAboveThreshold = _playerLevelThreshold <= SVLevelManager.Instance.Level;
        foreach (GameObject obj in belowLevelObjects)
        {
            if (null != obj)
            {
                obj.SetActive(!atOrAboveThreshold);
            }
        }
        
        foreach (GameObject obj in atOrAboveLevelObjects)
        {
            if (null != obj)
            {
                obj.SetActive(atOrAboveThreshold);
            }
        }
    }
}
