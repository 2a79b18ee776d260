/*
 * Delegate carrying a set of item ids.
 */
using System.Collections.Generic;

public delegate void ItemIdsHandler(HashSet<string> itemIds);
