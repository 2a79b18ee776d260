using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


/// <summary>
/// Class to control the placement of heroes in slots.
/// </summary>
class FarmSceneSlots
{
    /// <summary>
    /// Raised after every placement change, once slots, silhouettes and attachments have been
    /// rebuilt.
    /// </summary>
    public delegate void ChangedHandler();
    public event ChangedHandler Changed;

    private List<Slot> _slots = new List<Slot>(0);
    private SODictionary<Slot> _uniqueSlots = new SODictionary<Slot>();
    /// <summary>
    /// _heroes and _uniqueHeroes are disjoint subsets of this list; every add or remove must touch
    /// all lists together.
    /// </summary>
    private List<FarmSceneFarmHandCell> _allHeroes = new List<FarmSceneFarmHandCell>(0);  // All heroes.  This could include those attached to unique slots.
    private List<FarmSceneFarmHandCell> _heroes = new List<FarmSceneFarmHandCell>(0);

    #region Properties

    /// <summary>
    /// These are the heroes that are currently using unique slots.
    /// </summary>
    private List<FarmSceneFarmHandCell> _uniqueHeroes = new List<FarmSceneFarmHandCell>(0);

    #endregion

    public void AddSlot(GameObject attach)
    {
        Slot slot = new Slot();
        slot.attach = attach;
        slot.silhouette = attach.GetComponent<FarmHandSilhouette>();
        _slots.Add(slot);
    }

    public void AddUniqueSlot(GameObject attach, string id)
    {
        Slot slot = new Slot();
        slot.attach = attach;
        slot.silhouette = attach.GetComponent<FarmHandSilhouette>();
        _uniqueSlots.Add(id, slot);
    }

    public int GetNumSlots()
    {
        return _slots.Count;
    }

    public int GetNumUniqueSlots()
    {
        return _uniqueSlots.Count;
    }

    public int GetNumHeroes()
    {
        return _allHeroes.Count;
    }

    /// <summary>
    /// Counts unique heroes too, so with 3 regular slots and 2 unique heroes plus 1 regular hero
    /// this already reports full.
    /// </summary>
    public bool AllSlotsFilled()
    {
        return _allHeroes.Count >= _slots.Count;
    }

    public List<string> GetHeroIDs()
    {
        // Union drops duplicate ids, so the result may be shorter than GetNumHeroes().
        return _heroes.Select(x => x.Hero.UniqueId)
            .Union(_uniqueHeroes.Select(x => x.Hero.UniqueId))
            .ToList();
    }

    public void Celebrate()
    {
        foreach (var hero in _allHeroes)
        {
            hero.Model.Celebrate();
        }
    }

    /// <summary>
    /// Returns null when nothing is placed; with several heroes it is simply the earliest still
    /// placed.
    /// </summary>
    public FarmSceneFarmHandCell GetPlacedHero()
    {
        return _allHeroes.FirstOrDefault();
    }

    /// <summary>
    /// Updates the silhoettes for the given virtual hero
    /// </summary>
    /// <param name="protoHero"></param>
    public void SetSilhouettes(ProtoHero protoHero)
    {
        Slot uniqueSlot = null;

        // Is there a unique slot we should be using
        if (protoHero != null)
        {
            uniqueSlot = _uniqueSlots.GetOrDefault(protoHero.id);
        }

        // A regular silhouette hides when the hero being set up has its own unique slot, when the
        // slot is occupied by a different hero, or when the slot is disabled.
        for (int i = 0; i < _slots.Count; ++i)
        {
            Slot slot = _slots[i];
            FarmHandSilhouette silhouette = slot.silhouette;

            // Silhouettes are optional at the moment
            if (silhouette == null)
            {
                continue;
            }

            // The silhouette needs to know about the current setting so the auras work properly
            silhouette.Setup(protoHero);

            // An occupied slot still shows its silhouette if its hero has the same proto id as the
            // one being set up.
            bool visible = i < _heroes.Count && 
                (protoHero == null || _heroes[i].ProtoHero.id != protoHero.id);

            slot.silhouette.isVisible = uniqueSlot == null && !visible && slot.enabled;
        }

        // Only the unique slot matching protoHero's id shows; with a null protoHero all unique
        // silhouettes hide.
        foreach (var pair in _uniqueSlots)
        {
            FarmHandSilhouette silhouette = ((Slot)pair.Value).silhouette;

            // Silhouttes might be optional
            if (silhouette == null)
            {
                continue;
            }

            silhouette.Setup(protoHero);

            bool visible = uniqueSlot == pair.Value;

            silhouette.isVisible = visible;
        }
    }
    #region Helper Methods

    /// <summary>
    /// Returns the index of the nearest enabled regular slot, or -1 if none is enabled or the hero
    /// is not yet closer to it than its own offset from its attach point.
    /// </summary>
    private int FindClosestSlot(FarmSceneFarmHandCell heroCell)
    {
        Vector3 fromPosition = heroCell.Model.GetAttachPosition();

        // Find the nearest slot
        Slot candidate = null;
        float candidateDistanceSqr = 0;

        foreach (Slot slot in _slots)
        {
            if (!slot.enabled)
            {
                continue;
            }

            Vector3 toSlot = slot.attach.transform.position - fromPosition;
            // Depth is ignored so only the on-screen plane decides which slot is nearest.
            toSlot.z = 0;

            float distance = toSlot.sqrMagnitude;

            if (candidate == null || distance < candidateDistanceSqr)
            {
                candidate = slot;
                candidateDistanceSqr = distance;
            }
        }

        // Is this hero close to the slot?
        if (candidate != null) 
        {
            Vector3 toCandidate = heroCell.transform.position - fromPosition;
            toCandidate.y = 0;          // We don't care if they're floating up or down
            toCandidate.z = 0;          // Z's a weird front/back thing

            float heroDistanceSqr = toCandidate.sqrMagnitude;

            // Compares squared slot distance against the squared horizontal drag offset, e.g. slot
            // 3 units away needs the hero dragged at least 3 units sideways.
            if (candidateDistanceSqr <= heroDistanceSqr)
            {
                return _slots.IndexOf(candidate);
            }
        }

        // They're not close to a slot yet
        return -1;        
    }

    #endregion

    /// <summary>
    /// This function is called when placing a hero has started.
    /// </summary>
    public void OnDrag(FarmSceneFarmHandCell heroCell)
    {
        // Removing from all three lists keeps them consistent; OnChanged is only raised if
        // something actually changed.
        if (_allHeroes.Contains(heroCell))
        {
            _allHeroes.Remove(heroCell);
            _heroes.Remove(heroCell);
            _uniqueHeroes.Remove(heroCell);

            OnChanged();
        }

        heroCell.Model.ReturnToList();
    }

    /// <summary>
    /// This function is called when dropping of hero has completed.
    /// </summary>
    public bool OnDrop(FarmSceneFarmHandCell heroCell, bool isUnique=false)
    {
        // Unique heroes are also snapped using regular slot distance, then attached to their
        // unique slot in OnChanged.
        int slotIndex = FindClosestSlot(heroCell);
        if (slotIndex != -1)
        {
            if (!_allHeroes.Contains(heroCell))
            {
                // When full, the regular hero drawn in the found slot is evicted.
                if (AllSlotsFilled())
                {
                    OnDrag(_heroes[slotIndex]);
                }

                if (_uniqueSlots.ContainsKey(heroCell.ProtoHero.id))
                {
                    _uniqueHeroes.Add(heroCell);
                }
                else
                {
                    _heroes.Add(heroCell);
                }

                _allHeroes.Add(heroCell);
            }

            // Raised even when the hero was already placed, so a re-drop re-attaches everything.
            OnChanged();

            return true;
        }
        else
        {
            // A failed drop sends the hero back to the list and returns false.
            OnDrag(heroCell);

            return false;
        }
    }

    private void OnChanged()
    {
        // Walk through the list of regular slots and atch the current set of heroes
        for (int i = 0; i < _slots.Count; ++i)
        {
            Slot slot = _slots[i];
            if( slot.silhouette != null)
            {
                // Each unique hero disables one regular slot from the end, e.g. 4 slots and 1
                // unique hero leave indices 0 to 2 enabled.
                slot.enabled = (_slots.Count - i) > _uniqueHeroes.Count;
                slot.silhouette.isVisible = i >= _heroes.Count && slot.enabled;
            }

            // Heroes fill regular slots by list order, not by the slot they were dropped on.
            if (i < _heroes.Count)
            {
                var heroCell = _heroes[i];
                heroCell.Model.Attach(slot.attach);
            }
        }

        // Now turn off the remaining silhouttes
        foreach (Slot slot in _uniqueSlots.Values)
        {
            if(slot.silhouette != null)
                slot.silhouette.isVisible = false;
        }

        // And lastly, set the unique hereos
        for (int i = 0; i < _uniqueHeroes.Count; ++i)
        {
            var heroCell = _uniqueHeroes[i];
            // Assumes every unique hero has a matching unique slot; OnDrop only adds heroes whose
            // id is a key here.
            Slot slot = _uniqueSlots.GetOrDefault(heroCell.ProtoHero.id);

            heroCell.Model.Attach(slot.attach);
        }


        if (Changed != null)
        {
            Changed();
        }
    }
    private class Slot
    {
        public GameObject attach;
        public FarmHandSilhouette silhouette;
        public bool enabled = true;
    }
}
