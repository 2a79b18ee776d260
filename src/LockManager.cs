/*
 * Arbitrates named locks by priority: for each key, every claimed PriorityLock sits in a list kept
 * sorted so that the current owner is at index 0. Claim and Release both record the head before
 * changing the list. When the head differs afterwards, they fire the old head's released callback
 * and then the new head's claimed callback. A lazily created shared instance holds the key-to-list
 * map.
 */
using System;
using System.Collections.Generic;

public class LockManager
{
    public class PriorityLock
    {
        /// <summary>
        /// Invoked with this lock when it becomes index 0 of its key's list.
        /// </summary>
        public Action<PriorityLock> claimedCallback;
        /// <summary>
        /// Invoked with this lock and the new head when this lock stops being index 0; the second
        /// argument is null when the list became empty.
        /// </summary>
        public Action<PriorityLock, PriorityLock> releasedCallback;
        /// <summary>
        /// Smaller numbers rank higher and sort nearer index 0.
        /// </summary>
        public int priority;
        public string lockKey;

        /// <summary>
        /// Drawn from one static counter shared by all keys, so ids rise in creation order starting
        /// at 1; used only to break priority ties.
        /// </summary>
        public long id;
        private static long _highestID = 0;

        public PriorityLock(string inLockKey, int inPriority, Action<PriorityLock> inClaimedCallback, Action<PriorityLock, PriorityLock> inReleasedCallback)
        {
            lockKey = inLockKey;
            priority = inPriority;
            claimedCallback = inClaimedCallback;
            releasedCallback = inReleasedCallback;

            _highestID++;
            id = _highestID;
        }

        public void tryClaimedCallback(PriorityLock claimedLock)
        {
            if (claimedCallback != null)
                claimedCallback(claimedLock);
        }

        public void tryReleasedCallback(PriorityLock releasedLock, PriorityLock newClaimedLock)
        {
            if (releasedCallback != null)
                releasedCallback(releasedLock, newClaimedLock);
        }

        /// <summary>
        /// Never returns 0 for two distinct locks, so the sort result is fully determined despite
        /// List.Sort being unstable.
        /// </summary>
        static public int ComparePriority(PriorityLock a, PriorityLock b)
        {
            // same
            if (a == b)
                return 0;

            // higher priority overrides lower
            if (a.priority == b.priority)
            {
                // On stack keys the newest lock wins a tie, elsewhere the oldest: with ids 4 and 7
                // at equal priority, id 7 sorts first on KEY_HUD and id 4 on any other key.
                if (IsKeyStack(a.lockKey))
                    return a.id > b.id ? -1 : 1;
                else
                    return a.id < b.id ? -1 : 1;
            }
            else
                return a.priority < b.priority ? -1 : 1;
        }
    }

    /// <summary>
    /// Both keys are treated as stacks by IsKeyStack.
    /// </summary>
    public const string KEY_UI_HUD_BOTTOM = "UI_HUD_BOTTOM";
    public const string KEY_HUD = "UI_HUD";

    /// <summary>
    /// Created on first access.
    /// </summary>
    static public LockManager Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new LockManager();

            return m_instance;
        }
    }

    public static bool IsKeyStack(string key)
    {
        switch (key)
        {
            case LockManager.KEY_UI_HUD_BOTTOM: return true;
            case LockManager.KEY_HUD: return true;
            default: return false;
        }
    }

    /// <summary>
    /// The names look inverted because a lower number ranks higher: int.MinValue always sorts
    /// first, int.MaxValue last.
    /// </summary>
    public const int MIN_PRIORITY = int.MaxValue;
    public const int MAX_PRIORITY = int.MinValue;

    private static LockManager m_instance;
    /// <summary>
    /// A key's entry is created on its first claim and is kept even after its list empties.
    /// </summary>
    private Dictionary<string, List<PriorityLock>> _locks = new Dictionary<string, List<PriorityLock>>();

    /// <summary>
    /// The default priority ranks ahead of every other value, so such a claim takes the head unless
    /// an equal-priority tie-break says otherwise.
    /// </summary>
    public PriorityLock Claim(string lockKey, int priority = MAX_PRIORITY, Action<PriorityLock> claimedCallback = null, Action<PriorityLock, PriorityLock> releasedCallback = null)
    {
        PriorityLock createLock = new PriorityLock(lockKey, priority, claimedCallback, releasedCallback);

        List<PriorityLock> locks;
        if (!_locks.TryGetValue(lockKey, out locks))
        {
            locks = new List<PriorityLock>();
            _locks[lockKey] = locks;
        }

        // record the existing highest priority
        PriorityLock oldHighestPriorityLock = (locks != null && locks.Count > 0) ? locks[0] : null;

        // add createLock and sort
        locks.Add(createLock);
        locks.Sort(new Comparison<PriorityLock>(PriorityLock.ComparePriority));

        // notify listeners
        PriorityLock highestPriorityLock = locks[0];
        // An unchanged head means no callbacks at all; a lower-ranked lock waits silently and gets
        // its claimed callback only once it reaches index 0.
        if (highestPriorityLock != oldHighestPriorityLock)
        {
            // The release notification always precedes the claim notification.
            if (oldHighestPriorityLock != null)
                oldHighestPriorityLock.tryReleasedCallback(oldHighestPriorityLock, highestPriorityLock);

            highestPriorityLock.tryClaimedCallback(highestPriorityLock);
        }

        return createLock;
    }

    /// <summary>
    /// An unknown key or a lock not in the list returns without any callback.
    /// </summary>
    public void Release(PriorityLock lockToRelease)
    {
        List<PriorityLock> locks;
        if (!_locks.TryGetValue(lockToRelease.lockKey, out locks))
            return;

        if (locks != null && locks.Count > 0)
        {
            // record the existing highest priority
            PriorityLock oldHighestPriorityLock = locks[0];

            if (!locks.Remove(lockToRelease))
                return;

            // Removing an item leaves the rest in sorted order.
            if (locks.Count > 0)
            {
                // nothing changes the sorted order, so no need to sort

                // notify listeners
                PriorityLock highestPriorityLock = locks[0];
                // The head changes only when the released lock was the head.
                if (highestPriorityLock != oldHighestPriorityLock)
                {
                    oldHighestPriorityLock.tryReleasedCallback(oldHighestPriorityLock, highestPriorityLock);
                    highestPriorityLock.tryClaimedCallback(highestPriorityLock);
                }
            }
            else
            {
                // notify listeners
                oldHighestPriorityLock.tryReleasedCallback(oldHighestPriorityLock, null);
            }
        }
    }
}
