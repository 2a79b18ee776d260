/*
 * Wraps a string-keyed Dictionary<string, object> so that it holds only values accepted by
 * BlobSaveCollectionsUtil.IsSupportedType: nested BlobSaveDictionary or BlobSaveList, string, null
 * and non-char primitives. Values come in through the typed Add overloads, the string indexer, or
 * the enumerator constructor, which sends each entry through AddObject. When deep copying,
 * AddObject recursively turns plain Dictionary<string, object> and List<object> values into
 * BlobSave collections and rejects anything else. The non-generic IDictionary and ICollection
 * members allow reading and enumeration, but every mutator on them throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BlobSaveDictionary : IDictionary
{
    /// <summary>
    /// Backing store used by every member; the InternalDictionary property returns this same
    /// instance.
    /// </summary>
    private Dictionary<string, object> internalDictionary = new Dictionary<string, object>();
    
    public BlobSaveDictionary()
    {}
    
    /// <summary>
    /// Each key must be a string or the cast throws InvalidCastException, and a repeated key throws
    /// ArgumentException from Dictionary.Add. Existing BlobSave collections are stored by
    /// reference, not copied.
    /// </summary>
    public BlobSaveDictionary(IDictionaryEnumerator collection, bool deepCopy = true)
    {
        while(collection.MoveNext())
        {
            this.AddObject((string)collection.Key, collection.Value, deepCopy);
        }
    }
    
    public Dictionary<string, object> InternalDictionary
    {
        get{return this.internalDictionary;}
    }
    
    // Add() methods
    
    public void Add(string key, BlobSaveDictionary value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, BlobSaveList value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, string value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, bool value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, sbyte value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, byte value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, short value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, ushort value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, int value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, uint value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, long value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, ulong value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, float value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    public void Add(string key, double value)
    {
        this.internalDictionary.Add(key, value);
    }
    
    /// <summary>
    /// Setting a key replaces its value, checked and converted as AddObject does.
    /// </summary>
    public object this[string key]
    {
        get{return this.internalDictionary[key];}
        set
        {
            // Removing first lets AddObject, which uses Dictionary.Add, replace an existing key
            // instead of throwing on a duplicate; Remove on a missing key just returns false.
            this.internalDictionary.Remove(key);
            AddObject(key, value, true);
        }
    }
    
    /// <summary>
    /// Example with deepCopy true: a Dictionary&lt;string, object&gt; holding "a" → 1 and "b" → a
    /// List&lt;object&gt; with "x" becomes a BlobSaveDictionary with "a" → 1 and "b" → a
    /// BlobSaveList holding "x".
    /// </summary>
    private void AddObject(string key, object value, bool deepCopy)
    {
        if(!BlobSaveCollectionsUtil.IsSupportedType(value))
        {
            if(deepCopy)
            {
                // The as casts match only these generic types or their subclasses; a
                // Dictionary<string, int> or an array matches neither, so it falls through to the
                // exception.
                Dictionary<string, object> innerDictionary = value as Dictionary<string, object>;
                List<object> innerList = value as List<object>;
                
                if(innerDictionary != null)
                {
                    this.internalDictionary.Add(key, new BlobSaveDictionary(innerDictionary.GetEnumerator(), deepCopy));
                    
                    return;
                }
                else if(innerList != null)
                {
                    this.internalDictionary.Add(key, new BlobSaveList(innerList.GetEnumerator(), deepCopy));
                    
                    return;
                }
            }
            
            // Reached for every unsupported value when deepCopy is false, and when it is true for
            // any unsupported value other than the two convertible collection types.
            throw new NotSupportedException("You may only use BlobSaveDictionary, BlobSaveList, string, bool, null, or a numeric primitive type.");
        }
        
        this.internalDictionary.Add(key, value);
    }
    
    /// IDictionary Interface
    
    void IDictionary.Add(object key, object value)
    {
        throw new InvalidOperationException();
    }

    void IDictionary.Clear()
    {
        throw new InvalidOperationException();
    }

    void IDictionary.Remove(object key)
    {
        throw new InvalidOperationException();
    }

    bool IDictionary.Contains(object key)
    {
        // A non-string key becomes null through the as cast, which makes ContainsKey throw
        // ArgumentNullException.
        return this.internalDictionary.ContainsKey(key as string);
    }
    
    IDictionaryEnumerator IDictionary.GetEnumerator()
    {
        return this.internalDictionary.GetEnumerator();
    }

    bool IDictionary.IsFixedSize
    {
        get{return true;}
    }

    bool IDictionary.IsReadOnly
    {
        get{return true;}
    }

    ICollection IDictionary.Keys
    {
        get{return this.internalDictionary.Keys;}
    }

    ICollection IDictionary.Values
    {
        get{return this.internalDictionary.Values;}
    }

    object IDictionary.this[object key]
    {
        get
        {
            // A missing key throws KeyNotFoundException; a non-string key becomes null and throws
            // ArgumentNullException.
            return this.internalDictionary[key as string];
        }
        set
        {
            throw new InvalidOperationException();
        }
    }
    
    /// ICollection Interface
    
    void ICollection.CopyTo(Array array, int index)
    {
        ((ICollection)(this.internalDictionary)).CopyTo(array, index);
    }

    int ICollection.Count
    {
        get{return this.internalDictionary.Count;}
    }

    bool ICollection.IsSynchronized
    {
        get{return ((ICollection)(this.internalDictionary)).IsSynchronized;}
    }

    object ICollection.SyncRoot
    {
        get{return ((ICollection)(this.internalDictionary)).SyncRoot;}
    }

    /// IEnumerable Interface
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.internalDictionary.GetEnumerator();
    }
}
