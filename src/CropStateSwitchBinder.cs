/*
 * Shows the prefab matching a crop stage's current state as a child of this object. BindCropStage
 * stores the stage, subscribes to its PropertyChanged and builds the model at once; later changes
 * to CurrentState rebuild it, and UnBindCropStage detaches. Only the spawned instance tracked in
 * _stateMeshes is kept, and it is destroyed when a prefab for the new state is found.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;

[System.Serializable]
public class CropStatePair
{
    public GenericCropState state;
    public GameObject statePrefab;
}

public class CropStateSwitchBinder : MonoBehaviour
{
    public CropStatePair[] cropStates;
    GenericCropStage cropStage;
    
    List<GameObject> _stateMeshes = new List<GameObject>();

    public int WorkingStages
    {
        get {return 3;}
    }

    //
    // -------------------------------------------------------------------------
    // Public

    public void BindCropStage(GenericCropStage _millStage)
    {
        cropStage = _millStage;
        cropStage.PropertyChanged += this.HandlePropertyChanged;
        
        UpdateState();
    }
    
    /// <summary>
    /// Uses the stage stored by BindCropStage, so calling this before any bind throws on the null
    /// field.
    /// </summary>
    public void UnBindCropStage(GenericCropStage _millStage)
    {
        cropStage.PropertyChanged -= this.HandlePropertyChanged;
    }
    
    void UpdateState()
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so an event
        // arriving after destruction returns here.
        if (this == null || this.gameObject == null)
        {
            return;
        }

        GenericCropState curState = cropStage.CurrentState;
        
        //show appropriate model
        foreach (CropStatePair pair in cropStates)
        {
            //don't show meshes that don't exist, this way they fall back to a default if it exists
            //set these meshes up to show and set appropriate animations, destroy whatever's there
            if (pair.statePrefab != null && pair.state == curState)
            {
                // If several pairs match the current state, each one clears the instance made by
                // the previous one, so the last matching pair wins.
                while (_stateMeshes.Count > 0)
                {
                    GameObject staleMesh = _stateMeshes[0];
                    _stateMeshes.RemoveAt(0);
                    Destroy(staleMesh);
                }

                GameObject stateGO = GameObject.Instantiate(pair.statePrefab, Vector3.zero, Quaternion.identity) as GameObject;
                
                // The instance stays inactive while it is reparented, positioned and given its
                // layer, and is activated only once placed.
                stateGO.SetActive(false);
                
                stateGO.transform.parent = this.gameObject.transform;
                stateGO.transform.localPosition = Vector3.zero;
                stateGO.transform.localRotation = Quaternion.identity;
                // Takes the layer of this object's parent, so the binder must sit under a parent
                // transform.
                stateGO.layer = this.gameObject.transform.parent.gameObject.layer;
                
                stateGO.SetActive(true);
                
                _stateMeshes.Add(stateGO);
            }
        }
    }
    
    //
    // -------------------------------------------------------------------------
    // Model Integration
    
    void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // ignore other property change events
        if(e == null || e.PropertyName != "CurrentState")
        {
            return;
        }
        UpdateState();
    }
}
