/*
 * Sends gameboard state changes for a named group to one delegate and remembers the latest state
 * given for each group. Later code can then ask for that state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FTUEGameboardStateManager : MonoBehaviour
{
    private static FTUEGameboardStateManager _instance;


    public FTUEGameboardStateManager()
    {
        _instance = this;
        recentHistoryDictionary = new Dictionary<string, string>();
    }

    public static FTUEGameboardStateManager Instance { get { return _instance; } }

    public delegate void FTUEGameboardStateDelegate(string groupName, string state);

    public FTUEGameboardStateDelegate FTUEGameboardStateChange;

    private Dictionary<string, string> recentHistoryDictionary;

    public void RaiseFTUEGameboardStateChange(string groupName, string stateName)
    {
        // History is written only when at least one handler is subscribed. A change raised with no
        // listeners is neither sent nor remembered.
        if (FTUEGameboardStateChange != null)
        {
            recentHistoryDictionary[groupName] = stateName;

            FTUEGameboardStateChange(groupName, stateName);
        }
    }

    /// <summary>
    /// Returns null when no state has been recorded for the group.
    /// </summary>
    public string GetRecentState(string groupName)
    {
        if (recentHistoryDictionary.ContainsKey(groupName))
        {
            return recentHistoryDictionary[groupName];
        }

        return null;
    }
}
