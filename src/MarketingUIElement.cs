/*
 * Lets scheduled marketing content check whether a UI slot is already taken. Live elements
 * register in static sets on Awake and leave on OnDestroy. isAvailable, an expression function,
 * caches each uniqueId's priority, and that cache is read when an element with the same uniqueId
 * wakes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketingUIElement : MonoBehaviour 
{
  public string elementId;
  public string uniqueId;
  private int priority;  
  private static HashSet<MarketingUIElement> elements = new HashSet<MarketingUIElement>();
  private static HashSet<string> filled = new HashSet<string>();
  private static Dictionary<string, int> priorityCache = new Dictionary<string, int>();
  
  void Awake()
  {
    elements.Add(this);
    filled.Add(elementId);
    
    // Takes the priority last passed to isAvailable for this uniqueId, or 0 if there is none.
    priorityCache.TryGetValue(uniqueId, out priority);
    
    if(ArtScheduleManager.Instance != null)
    {
      ArtScheduleManager.Instance.UpdateNow();
    }
  }
  
  void OnDestroy()
  {
    elements.Remove(this);
    // Rebuilds the filled ids from the remaining elements, so an id stays filled while another
    // element still uses it.
    filled.Clear();
    foreach(var element in elements)
    {
      filled.Add(element.elementId);
    }
  }

  public static bool IsFilled(string testId, int testPriority)
  {
    if(!filled.Contains(testId))
    {
      return false;
    }
    
    foreach(var element in elements)
    { 
      // A lower number wins. For example, a live element with priority 1 fills the slot for a
      // request with priority 3 but not for a request with priority 1.
      if(element.elementId == testId && element.priority < testPriority)
      {
        return true;
      }
    }
    
    return false;
  }
  
  public static object isAvailable(ProtoExpressionEvalContext evalContext, object[] args)
  {
    ProtoExpression.CheckArgCount("isAvailable", args, "elementId", "uniqueId", "priority");
    
    // The editor and a missing entities manager always report the slot as unavailable.
    if (evalContext.IsEditor || SVEntitiesManager.Instance == null)
    {
      return false;
    }
    
    string elementId = args[0] as string;    
    string uniqueId = args[1] as string;
    int priority = (int)args[2];    
    priorityCache[uniqueId] = priority;
  
    return !IsFilled(elementId, priority);
  }
}
