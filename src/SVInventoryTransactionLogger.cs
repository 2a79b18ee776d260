/// <summary>
/// Keeps a rolling log of the last logSize inventory changes in the user blob. Logging does nothing
/// until an instance has woken.
/// </summary>
public class SVInventoryTransactionLogger : UnityEngine.MonoBehaviour, IUserBlobCallbacks2
{
    // A reference to the instance of the class
    private static SVInventoryTransactionLogger _instance = null;

    // The number of storage Strings we are to keep.
    public int logSize = 50;

    // Our storage variable for what are to be the local inventory change log strings for the blob
    private System.Collections.Generic.List<string> _logs = new System.Collections.Generic.List<string>();

    // Getter to expose the shared instance of this class
    public static SVInventoryTransactionLogger Instance
    {
        get
        {
            return _instance;
        }
    }

    public void Awake()
    {
        //Register for all the callbacks on user Blobs
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
        if (logSize < 0)
        {
            //Instead of having a negative log size, just set to 50
            logSize = 50;
        }
        _instance = this;
    }

    /// <summary>
    /// Logs an Inventory transaction to the logger
    /// </summary>
    /// <param name="id">The id / type of the Inventory affected by the Inventory transaction.</param>
    /// <param name="transactionType">The type of transaction - Add, Remove, etc.</param>
    /// <param name="itemName">The Item being added / removed from the Inventory that we are logging.</param>
    /// <param name="amount">The amount added / REmoved from the Inventory.</param>
    public static void Log(string id, InventoryTransactionType transactionType, string itemName, int amount)
    {
        // Check the validity of the instance and log if it's valid
        if (_instance != null)
        {
            // The instance of the class is valid, so log to the lcoal savedata file
            _instance.PerformLog(id, transactionType, itemName, amount);
        }
    }

    // Create and store an adder string
    private void PerformLog(string id, InventoryTransactionType transactionType, string itemName, int amount)
    {
        // HAppily, c## supports a switch() with restrictions against certain variable types, so for an op such as this it is much cleaner
        // and more readable than a series of if () else if () else if ()...
        string transactionTypeString = "unknown";
        switch (transactionType)
        {
            case InventoryTransactionType.ADD:
                transactionTypeString = "ADDED to";
                break;
            case InventoryTransactionType.DEDUCT:
                transactionTypeString = "DEDUCTED from";
                break;

            default:
                // No default needed as the string is locally intialized to unknown
                break;
        }

        // Build the string out of pieces of relevant information about adding Currency
        string currentAdd = amount + " " + itemName + " " + transactionTypeString + " inventory named " + id + " on " + SVTime.CurrentUnix();

        // Store the entry.
        _logs.Add(currentAdd);
        if (_logs.Count > logSize)
        {
            // Purge as many entries in the storage as need be to get back down to
            // the maximum allowable
            for (int i = _logs.Count - logSize; i > 0; --i)
            {
                _logs.RemoveAt(0);
            }
        }
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary data = new BlobSaveDictionary();
        int keyOffset = 0;

        foreach (var log in _logs)
        {
            // Keys are zero-padded, such as log_0007, so they sort in the order they were added.
            data.Add(string.Format("log_{0:0000}", keyOffset), log);
            ++keyOffset;
        }
        return data;
    }

    public void RestoreFromBlobData(System.Collections.Generic.Dictionary<string, object> membersAndValues)
    {
        _logs.Clear();
        foreach (var kvp in membersAndValues)
        {
            // Non-string values become null entries.
            _logs.Add(kvp.Value as string);
        }
    }
}
