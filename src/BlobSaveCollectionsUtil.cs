using System;

public static class BlobSaveCollectionsUtil
{    
    /// <summary>
    /// Null, strings, the two blob save containers and numeric primitives pass; plain collections
    /// do not.
    /// </summary>
    public static bool IsSupportedType(object value)
    {
        if (value == null)
        {
            return true;
        }
            
        // Chars are marked as invalid types
        // (they're primitives, and would be marked as supported by the line below).
        if (value is Char)
        {
            return false;
        }
        
        return value is BlobSaveDictionary
        || value is BlobSaveList
        || value is string 
        || value.GetType().IsPrimitive;
    }
}
