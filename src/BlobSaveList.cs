/*
 * Keeps a List<object> limited to the value kinds BlobSaveCollectionsUtil.IsSupportedType accepts,
 * mirroring BlobSaveDictionary with positions in place of keys. Items arrive through the typed Add
 * overloads or the enumerator constructor. The constructor passes each item through AddObject,
 * which recursively converts plain Dictionary<string, object> and List<object> items when deep
 * copying and throws NotSupportedException for anything else. Through the non-generic IList
 * interface the list can be read, searched and enumerated, but every mutator there throws
 * InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BlobSaveList : IList
{
    /// <summary>
    /// Backing store, returned as-is by InternalList.
    /// </summary>
    private List<object> internalList = new List<object>();
    
    public BlobSaveList()
    {}
    
    /// <summary>
    /// Items keep the enumerator's order; nested BlobSaveDictionary and BlobSaveList items are
    /// stored by reference rather than copied.
    /// </summary>
    public BlobSaveList(IEnumerator collection, bool deepCopy = true)
    {
        while(collection.MoveNext())
        {
            this.AddObject(collection.Current, deepCopy);
        }
    }
    
    public List<object> InternalList
    {
        get{return this.internalList;}
    }
    
    // Add methods
    
    public void Add(BlobSaveDictionary value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(BlobSaveList value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(string value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(bool value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(sbyte value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(byte value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(short value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(ushort value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(int value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(uint value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(long value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(ulong value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(float value)
    {
        this.internalList.Add(value);
    }
    
    public void Add(double value)
    {
        this.internalList.Add(value);
    }
    
    /// <summary>
    /// Example with deepCopy true: a List&lt;object&gt; holding 1, a Dictionary&lt;string,
    /// object&gt; with "k" → "v", and null becomes 1, a BlobSaveDictionary with "k" → "v", and
    /// null, in that order. With deepCopy false the dictionary item throws.
    /// </summary>
    private void AddObject(object value, bool deepCopy)
    {
        if(!BlobSaveCollectionsUtil.IsSupportedType(value))
        {
            if(deepCopy)
            {
                Dictionary<string, object> innerDictionary = value as Dictionary<string, object>;
                List<object> innerList = value as List<object>;
                
                if(innerDictionary != null)
                {
                    this.internalList.Add(new BlobSaveDictionary(innerDictionary.GetEnumerator(), deepCopy));
                    
                    return;
                }
                else if(innerList != null)
                {
                    this.internalList.Add(new BlobSaveList(innerList.GetEnumerator(), deepCopy));
                    
                    return;
                }
            }
            
            throw new NotSupportedException("You may only use BlobSaveDictionary, BlobSaveList, string, bool, null, or a numeric primitive type.");
        }
        
        this.internalList.Add(value);
    }
    
    /// IList Interface
    
    int IList.Add(object value)
    {
        throw new InvalidOperationException();
    }

    void IList.Clear()
    {
        throw new InvalidOperationException();
    }

    void IList.Insert(int index, object value)
    {
        throw new InvalidOperationException();
    }

    void IList.Remove(object value)
    {
        throw new InvalidOperationException();
    }

    void IList.RemoveAt(int index)
    {
        throw new InvalidOperationException();
    }

    bool IList.Contains(object value)
    {
        // Contains and IndexOf compare with object.Equals, so a boxed 1 (int) does not match a
        // stored 1L (long).
        return this.internalList.Contains(value);
    }

    int IList.IndexOf(object value)
    {
        return this.internalList.IndexOf(value);
    }
    
    bool IList.IsFixedSize
    {
        get{return true;}
    }

    bool IList.IsReadOnly
    {
        get{return true;}
    }

    object IList.this[int index]
    {
        get
        {
            // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
            return this.internalList[index];
        }
        set
        {
            throw new InvalidOperationException();
        }
    }

    /// ICollection Interface
    
    void ICollection.CopyTo(Array array, int index)
    {
        ((ICollection)(this.internalList)).CopyTo(array, index);
    }

    int ICollection.Count
    {
        get{return this.internalList.Count;}
    }

    bool ICollection.IsSynchronized
    {
        get{return ((ICollection)(this.internalList)).IsSynchronized;}
    }

    object ICollection.SyncRoot
    {
        get{return ((ICollection)(this.internalList)).SyncRoot;}
    }
    
    /// IEnumerable Interface
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.internalList.GetEnumerator();
    }
}
