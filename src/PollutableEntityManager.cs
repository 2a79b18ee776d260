/*
 * Tracks scene objects that sit in playable but unpurchased expansion areas, moving each one and
 * its child box colliders onto the "Polluted" layer and storing its earlier layer. Objects arrive
 * through the entity-load notification, or by a scan of pre-placed entities when an expansion
 * reports "loaded", and are grouped by the expansion id of their position. Registered
 * IPollutableEntity handlers are told their object's state. When an expansion reports "completed",
 * its objects get their stored layers back and their handlers and callbacks are told they are
 * clean. Highlight notifications start or end a touch highlight on one expansion's polluted
 * objects. The file also holds a generic least-recently-used cache with a drop event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class PollutableEntityManager : MonoBehaviour
{
    /// <summary>
    /// Set by the constructor only for this exact type, and cleared in OnDestroy.
    /// </summary>
    public static PollutableEntityManager Instance;

    /// <summary>
    /// Polluted objects keyed by the expansion id that GetId returns for their position; a key is
    /// removed when that expansion completes.
    /// </summary>
    private Dictionary<string, List<GameObject>> _entities = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Handlers registered per object; they are told the object's state when it loads and again
    /// when its expansion completes.
    /// </summary>
    private Dictionary<GameObject, List<IPollutableEntity>> _pes = new Dictionary<GameObject, List<IPollutableEntity>>();
    /// <summary>
    /// Each polluted object mapped to the layer it had before pollution; membership here is what
    /// IsPolluted reports.
    /// </summary>
    private Dictionary<GameObject, int> _polluted = new Dictionary<GameObject, int>();
    /// <summary>
    /// Index of the "Polluted" layer, looked up in Start.
    /// </summary>
    private int pollutedLayer;
    /// <summary>
    /// Expansion id whose objects got the last highlight-begin, so the matching end can be sent
    /// when the highlight set goes empty.
    /// </summary>
    private string previousHighlight;
    /// <summary>
    /// Filled lazily from LandExpansionManager.Instance on the first AddEntity.
    /// </summary>
    private LandExpansionManager expansionManager;

    public PollutableEntityManager()
    {
        if (GetType() == typeof(PollutableEntityManager))
            Instance = this;
    }

    //--------------------------------------------------

    private int _cellsPerTile
    {
        get { return (int) PelneVexDatabase.GetSetting("tilesPerExpansion"); }
    }
    
    private float _tileSize
    {
        get { return (float) PelneVexDatabase.GetSetting("tileSize"); }
    }

    /// <summary>
    /// Handles expansion events: "loaded" scans pre-placed entities, and "completed" undoes
    /// pollution for every object stored under that key.
    /// </summary>
    private void LandExpansionCallback(string key, string eventId)
    {
        if (eventId == "loaded")
        {
            ProcessPreplacedEntities();
        }
        else if (eventId == "completed")
        {
            // A key with no polluted objects needs no work.
            if (!_entities.ContainsKey(key))
                return;

            // Destroyed objects compare equal to null in Unity and are skipped.
            foreach (GameObject go in _entities[key])
            {
                if (go == null)
                    continue;
                
                if (!_polluted.ContainsKey(go))
                    continue;
                
                EventComponent eventComponent = go.GetComponent<EventComponent>();
                if (eventComponent != null)
                {
                    TouchEvent tEvent = TouchEvent.CreateEvent("TouchEvent_HighlightEnd", 0);
                    eventComponent.FireEvent(tEvent);
                }

                // Handlers are told first and then dropped, since the object is no longer tracked.
                if (_pes.ContainsKey(go))
                {
                    foreach (IPollutableEntity pe in _pes[go])
                    {
                        pe.SetPolluted(false);
                    }
                    
                    _pes.Remove(go);
                }
                
                // The stored layer is read before the entry is removed, then set on the colliders
                // and the object, undoing AddEntity.
                int layer = _polluted[go];
                _polluted.Remove(go);

                BoxCollider[] cs = go.GetComponentsInChildren<BoxCollider>(true);
                foreach (BoxCollider c in cs)
                {
                    c.gameObject.layer = layer;
                }


                go.layer = layer;

                // The callback runs last, once the object is back on its own layer and no longer
                // reports as polluted.
                IPollutableCallbacks pCallbacks = (IPollutableCallbacks)go.GetComponent(typeof(IPollutableCallbacks));
                if (pCallbacks != null)
                {
                    pCallbacks.OnPolluteChange(false);
                }
            }

            // Dropping the key means a later "completed" for the same id returns at once.
            _entities.Remove(key);
        }
    }
    
    /// <summary>
    /// An empty or null set ends the previous highlight; a single id begins one; larger sets are
    /// ignored.
    /// </summary>
    private void LandExpansionHighlightCallback(HashSet<string> ids)
    {
        if (ids == null || ids.Count == 0)
        {
            // Only objects still polluted get the end event, and the stored id is cleared so a
            // second empty set does nothing.
            if (previousHighlight != null && previousHighlight != String.Empty)
            {
                if (_entities.ContainsKey(previousHighlight))
                {
                    foreach (GameObject go in _entities[previousHighlight])
                    {
                        if (go == null)
                            continue;
                        
                        if (_polluted.ContainsKey(go))
                        {
                            EventComponent eventComponent = go.GetComponent<EventComponent>();
                            if (eventComponent != null)
                            {
                                TouchEvent tEvent = TouchEvent.CreateEvent("TouchEvent_HighlightEnd", 0);
                                eventComponent.FireEvent(tEvent);
                            }
                        }
                    }
                }
                previousHighlight = String.Empty;
            }
               
            return;
        }
        
        // Not supporting this yet.
        if (ids.Count > 1)
            return;

        // The set holds one id here, so this runs once.
        foreach (string id in ids)
        {
            if (_entities.ContainsKey(id))
            {
                foreach (GameObject go in _entities[id])
                {
                    if (go == null)
                        continue;
                    
                    if (_polluted.ContainsKey(go))
                    {
                        // Hero objects never get the highlight; only objects with an
                        // SVTouchDelegate do.
                        if (go.GetComponent<HeroBehavior>() != null)
                            continue;

                        if (go.GetComponent<SVTouchDelegate>() != null)
                        {
                            EventComponent eventComponent = go.GetComponent<EventComponent>();
                            if (eventComponent != null)
                            {
                                TouchEvent tEvent = TouchEvent.CreateEvent("TouchEvent_HighlightBegin", 3);
                                eventComponent.FireEvent(tEvent);
                            }
                        }
                    }
                }

                // Stored even when no object got the event, so the next empty set still ends this
                // id.
                previousHighlight = id;
            }
        }
    }

    public bool IsPolluted(GameObject go)
    {
        return go != null ? _polluted.ContainsKey(go) : false;
    }

    /// <summary>
    /// Pollutes an object if its position falls in an expansion that is playable and not purchased;
    /// otherwise leaves it alone.
    /// </summary>
    private void AddEntity(GameObject go)
    {

        if (expansionManager == null)
            expansionManager = LandExpansionManager.Instance;

        if (go == null)
            return;

        // Objects are grouped by the expansion id of their world position at load time.
        string id = expansionManager.GetId(go.transform.position);

        if (!expansionManager.IsPlayable(id) || expansionManager.IsPurchased(id))
            return;

        if (!_entities.ContainsKey(id))
            _entities[id] = new List<GameObject>(0);

        // A repeat call appends the object to the list again.
        _entities[id].Add(go);

        // On a repeat call the stored layer is kept, since the current one may by then already be
        // the polluted layer.
        if (!_polluted.ContainsKey(go))
            _polluted.Add(go, go.layer);
            
        go.layer = pollutedLayer;
        
        // Inactive children are included, so colliders that are switched on later are already on
        // the polluted layer.
        BoxCollider[] cs = go.GetComponentsInChildren<BoxCollider>(true);
        foreach (BoxCollider c in cs)
        {
            c.gameObject.layer = pollutedLayer;
        }
    }
    
    /// <summary>
    /// Entry point for loaded entities, both from the notification and from the pre-placed scan.
    /// </summary>
    public void EntityDidLoadCallback(GameObject go)
    {
        StartCoroutine(AddOneEntity(go));
    }

    /// <summary>
    /// Unity runs a coroutine up to its first yield inside StartCoroutine, so the object is
    /// polluted and its handlers updated during the callback itself.
    /// </summary>
    private IEnumerator AddOneEntity(GameObject go)
    {
        AddEntity(go);
        if (_pes.ContainsKey(go))
        {
            bool polluted = IsPolluted(go);
            foreach (IPollutableEntity p in _pes[go])
            {
                p.SetPolluted(polluted);
            }

            // Handlers for an object that stayed clean are dropped, since no later completion will
            // reach them.
            if (!polluted)
                _pes.Remove(go);
        }
        yield return null;
    }

    /// <summary>
    /// Scans the entities under SVEntitiesManager and feeds each top-level one through the load
    /// path.
    /// </summary>
    private void ProcessPreplacedEntities()
    {
        SVGuid[] guids = SVEntitiesManager.Instance.gameObject.GetComponentsInChildren<SVGuid>();
        foreach (SVGuid g in guids)
        {
            // Nested SVGuid objects are handled with their parent, which carries the layer change
            // down to its colliders.
            if (g.transform.parent != null && g.transform.parent.GetComponent<SVGuid>() != null)
                continue;

            if (g.GetComponent<HeroBehavior>() != null)
                continue;

            EntityDidLoadCallback(g.gameObject);
        }
    }

    /// <summary>
    /// Adds a handler to an object's list; the same handler can be added more than once.
    /// </summary>
    public void Register(GameObject go, IPollutableEntity e)
    {
        if (!_pes.ContainsKey(go))
            _pes[go] = new List<IPollutableEntity>(0);
        
        _pes[go].Add(e);
    }

    /// <summary>
    /// Leaves an empty list in place when the last handler goes.
    /// </summary>
    public void Unregister(GameObject go, IPollutableEntity e)
    {
        if (_pes.ContainsKey(go))
            _pes[go].Remove(e);
    }

    private void Start()
    {
        // The layer index is looked up before the subscriptions, so no loaded entity is handled
        // before the layer is known.
        pollutedLayer = LayerMask.NameToLayer("Polluted");
        
        SVGameNotifications.LandExpansion += LandExpansionCallback;
        SVGameNotifications.LandExpansionHighlight += LandExpansionHighlightCallback;
        
        TormeVexNotifications.EntityDidLoad += EntityDidLoadCallback;
    }

    private void OnDestroy()
    {
        SVGameNotifications.LandExpansion -= LandExpansionCallback;
        SVGameNotifications.LandExpansionHighlight -= LandExpansionHighlightCallback;
        
        TormeVexNotifications.EntityDidLoad -= EntityDidLoadCallback;

        // Cleared after unsubscribing, so other code sees no instance once this one is gone.
        Instance = null;
    }
}

//--------------------------------------------------

public class PollutionMeshController : LandExpansionEffect
{
}

//--------------------------------------------------

public class PriorityAccessCache<TKey, TValue>
{
    /// <summary>
    /// A cached entry together with its node in the access list, so recency can be updated without
    /// searching the list.
    /// </summary>
    protected class CacheItem
    {
        public readonly TKey Key;
        public readonly TValue Value;
        public LinkedListNode<TKey> LRUNode;

        public CacheItem(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }
    }

    private int _maxSize;
    /// <summary>
    /// Raised with the key and value of the least recent entry just before it is evicted by Add or
    /// Resize; Remove doesn't raise it.
    /// </summary>
    public event Action<TKey, TValue> CacheDrop;
    protected Dictionary<TKey, CacheItem> _dict = new Dictionary<TKey, CacheItem>();
    /// <summary>
    /// Keys ordered by access: First is the least recently added or read, Last the most recent.
    /// </summary>
    protected LinkedList<TKey> _lruAccessList = new LinkedList<TKey>();

    /// <summary>
    /// The size must be positive; zero or less throws.
    /// </summary>
    public PriorityAccessCache(int size)
    {
        if (size <= 0) throw new System.InvalidOperationException("Cannot have negative or 0 size");
        _maxSize = size;
    }

    /// <summary>
    /// Looks the value up before DropItem removes the entry, so handlers receive the value being
    /// evicted.
    /// </summary>
    private void RaiseCacheDrop(TKey key)
    {
        CacheItem cacheItem;
        if (CacheDrop != null && _dict.TryGetValue(key, out cacheItem) && cacheItem != null)
            CacheDrop(key, cacheItem.Value);
    }
    /// <summary>
    /// Dictionary order, which has nothing to do with recency.
    /// </summary>
    public IEnumerable<TKey> Keys
    {
        get
        {
            return _dict.Keys;
        }
    }
    /// <summary>
    /// Lazily walks the access list from the least recent key; nothing runs until enumeration
    /// starts.
    /// </summary>
    public IEnumerable<TKey> KeysByLeastRecent
    {
        get
        {
            var keyNode = _lruAccessList.First;
            while (keyNode != null)
            {
                yield return keyNode.Value;
                keyNode = keyNode.Next;
            }
        }
    }
    public IEnumerable<TValue> Values
    {
        get
        {
            foreach (var cacheItem in _dict.Values)
            {
                yield return cacheItem.Value;
            }
        }
    }
    /// <summary>
    /// Walks the list backwards and uses GetCacheItemSafe, so keys without a usable entry are
    /// skipped.
    /// </summary>
    public IEnumerable<TValue> ValuesByMostRecent
    {
        get
        {
            var keyNode = _lruAccessList.Last;
            while (keyNode != null)
            {
                CacheItem item = GetCacheItemSafe(keyNode.Value);
                if (item != null)
                    yield return item.Value;
                keyNode = keyNode.Previous;
            }
        }
    }
    public IEnumerable<TValue> ValuesByLeastRecent
    {
        get
        {
            var keyNode = _lruAccessList.First;
            while (keyNode != null)
            {
                CacheItem item = GetCacheItemSafe(keyNode.Value);
                if (item != null)
                    yield return item.Value;
                keyNode = keyNode.Next;
            }
        }
    }
    public int Count
    {
        get { return _dict.Count; }
    }

    public bool IsAtCapacity()
    {
        return _dict.Count >= _maxSize;
    }
    
    /// <summary>
    /// Evicts the least recent entries, each raising CacheDrop, while the count is at or above the
    /// new maximum.
    /// </summary>
    public void Resize(int newMax)
    {
        if (newMax <= 0) throw new System.InvalidOperationException("Cannot have negative or 0 size");
        _maxSize = newMax;
        while (IsAtCapacity())
            DropItem();
    }

    public bool ContainsKey (TKey key)
    {
        return _dict.ContainsKey(key);
    }
    
    /// <summary>
    /// Returns false and leaves recency unchanged when the key exists; a full cache first drops its
    /// least recent entry.
    /// </summary>
    public bool Add(TKey key, TValue value)
    {
        if (_dict.ContainsKey(key))
        {
            return false;
        }

        if (_dict.Count >= _maxSize)
        {
            DropItem();
        }

        CacheItem newItem = new CacheItem(key, value);
        newItem.LRUNode = new LinkedListNode<TKey>(key);
        _dict.Add(key, newItem);
        // New entries start as most recent. With size 2: Add A, Add B, Get A makes the order B, A;
        // Add C then evicts B.
        _lruAccessList.AddLast(newItem.LRUNode);
        return true;
    }

    /// <summary>
    /// A hit moves the entry to the end of the list; a miss returns default(TValue) without
    /// changing anything.
    /// </summary>
    public TValue Get(TKey key)
    {
        CacheItem cacheItem = GetCacheItemSafe(key);
        if (cacheItem != null)
        {
            _lruAccessList.Remove(cacheItem.LRUNode);
            _lruAccessList.AddLast(cacheItem.LRUNode);
            return cacheItem.Value;
        }
        return default(TValue);
    }

    /// <summary>
    /// Returns an entry only when it and its node exist, and drops a dictionary entry that lacks
    /// either.
    /// </summary>
    private CacheItem GetCacheItemSafe(TKey key)
    {
        CacheItem foundItem;
        if (_dict.TryGetValue(key, out foundItem))
        {
            if (foundItem != null && foundItem.LRUNode != null)
            {
                return foundItem;
            }
            else
            {
                _dict.Remove(key);
            }
        }
        return null;
    }

    /// <summary>
    /// Removes silently; a missing key does nothing.
    /// </summary>
    public void Remove(TKey key)
    {
        CacheItem foundItem;
        if (_dict.TryGetValue(key, out foundItem))
        {
            if (foundItem != null && foundItem.LRUNode != null)
            {
                _lruAccessList.Remove(foundItem.LRUNode);
            }
            _dict.Remove(key);
        }
    }
    
    /// <summary>
    /// Evicts the head of the access list, the least recent key, after raising CacheDrop for it.
    /// </summary>
    private void DropItem()
    {
        var keyNode = _lruAccessList.First;
        if (keyNode != null)
        {
            RaiseCacheDrop(keyNode.Value);
            _dict.Remove(keyNode.Value);
        }
        _lruAccessList.RemoveFirst();
    }

}
