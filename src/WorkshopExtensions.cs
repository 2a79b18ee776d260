using System.Collections.Generic;

/// <summary>
/// This should simplify common Workshop functionality.
/// </summary>
public static class WorkshopExtensions
{
   /// <summary>
   /// Returns all craftable products for this Workshop.
   /// </summary>
   public static List<string> crafts(this ProtoWorkshop m)
   {
      // ItemManager may not exist yet, so this must be null-checked before use.
      ItemManager itemManager = ItemManager.Instance;
      if (itemManager == null)
      {
         // A fresh empty list lets callers add to the result or call Contains on it without a null
         // check.
         return new List<string>(0);
      }
      
      return itemManager.GetItemsByLocationOrLocationGroup(m.id);
   }
   
   /// <summary>
   /// Returns true if this Workshop can craft the specified item.
   /// </summary>
   public static bool MayCraft(this ProtoWorkshop m, string itemName)
   {
      // This rebuilds the whole craft list on every call, so avoid calling it inside tight loops.
      return m.crafts().Contains(itemName);
   }
}
