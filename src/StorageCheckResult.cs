/*
 * Holds the outcome of a storage check, including overflow counts per item.
 */
using System.Collections.Generic;

using UnityEngine;

public class StorageCheckResult
{
    public bool success;
    public bool overflowCurrency;
    public int totalOverflow;
    public Dictionary<string, int> itemOverflow = new Dictionary<string, int>();
}
