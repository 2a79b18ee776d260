using System;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Observable list is a wrapper for System.Collections.Generic.List<> that fires a
/// NotifyPropertyChanged event when any changes are made to the list.
/// </summary>
/// <typeparam name="T">The type of elements in the list.</typeparam>
[Serializable]
public class ObservableList<T> : List<T>, INotifyPropertyChanged
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ObservableList`1"/> class.
    /// </summary>
    public ObservableList() {}

    /// <summary>
    /// Add the specified item.
    /// </summary>
    /// <param name="item">Item.</param>
    public new void Add(T item)
    {
        // These members hide rather than override List<T>, so calls made through a List<T> or
        // IList<T> reference raise no event.
        base.Add(item);
        NotifyPropertyChanged();
    }

    public new void Remove(T item)
    {
        // Raises the event even when the item was not found and nothing changed.
        base.Remove(item);
        NotifyPropertyChanged();
    }

    public new void AddRange(IEnumerable<T> collection)
    {
        base.AddRange(collection);
        NotifyPropertyChanged();
    }

    public new void RemoveRange(int index, int count)
    {
        base.RemoveRange(index, count);
        NotifyPropertyChanged();
    }

    public new void Clear()
    {
        base.Clear();
        NotifyPropertyChanged();
    }

    /// <summary>
    /// Insert the specified index and item.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="item">Item.</param>
    public new void Insert(int index, T item)
    {
        base.Insert(index, item);
        NotifyPropertyChanged();
    }

    /// <summary>
    /// Insert the specified collection.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="collection">Collection.</param>
    public new void InsertRange(int index, IEnumerable<T> collection)
    {
        base.InsertRange(index, collection);
        NotifyPropertyChanged();
    }

    public new void RemoveAll(Predicate<T> match)
    {
        base.RemoveAll(match);
        NotifyPropertyChanged();
    }

    public new T this[int index]
    {
        get
        {
            return base[index];
        }
        set
        {
            base[index] = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// Replace the specified collection.
    /// </summary>
    /// <param name="collection">Collection.</param>
    public void Replace(IEnumerable<T> collection)
    {
        // Clear and AddRange go to the base directly, so a replacement raises one event instead of
        // two.
        base.Clear();
        base.AddRange(collection);
        NotifyPropertyChanged();
    }

    /// <summary>
    /// Occurs when property changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Notifies the property changed.
    /// </summary>
    private void NotifyPropertyChanged()
    {
        var handler = PropertyChanged;
        if (null != handler)
        {
            // Event args are null, so subscribers must check for null before reading
            // e.PropertyName.
            handler(this, null);
        }
    }
}
