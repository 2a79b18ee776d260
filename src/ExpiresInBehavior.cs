/*
 * Gives a mill object an expiry time and removes the object once that time has passed. The time
 * comes from a tuning timestamp keyed by the mill's expiring-time key or proto id, or else from
 * LifetimeInSeconds. It is kept in the user blob, and the clock starts either in Start or at the
 * first object wait of a chosen mill stage. Expiry happens on a tap after the time has passed or,
 * with autoExpire, from a scheduled callback. Either path may open a dialog, then destroys the
 * object and requests a save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExpiresInBehavior : SVTouchBehavior, IUserBlobCallbacks2
{
    #region Public Parameters
    public int LifetimeInSeconds;
    public SVDialog OnExpiredDialog;
    #endregion
    /// <summary>
    /// Unix seconds; 0 means no expiry has been set yet.
    /// </summary>
    public long ExpirationTimestamp { get; private set; }


    /// <summary>
    /// When set, the clock starts only when this stage begins its first object wait, not in Start.
    /// </summary>
    public MillStage InitializeOnFirstUseOfThisMillStage;

    public bool autoExpire = false;

    private MillStage _millStage;
    private SchedulerProcess _schedulerProcess;
    private string _expirationKey;

    #region MonoBehavior Callbacks

    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
        TuningManager.OnTuningTimestampChanged += OnTuningTimestampChanged;
    }

    void Start()
    {
        _millStage = GetComponent<MillStage>();

        // Falls back to the proto id when the prototype has no expiring-time key.
        _expirationKey = string.IsNullOrEmpty(_millStage.ProtoData.expiringTimeKey) ?
            _millStage.ProtoId :
            _millStage.ProtoData.expiringTimeKey;

        // A nonzero value here was restored from the blob, so it is kept rather than reset.
        if (ExpirationTimestamp == 0)
        {
            if (InitializeOnFirstUseOfThisMillStage != null)
            {
                MillStage.ObjectWaitStarted += MillStage_ObjectWaitStarted;
            }
            else
            {
                ResetExpiration();
                if (autoExpire)
                {
                    StartSchedulerProcess();
                }
            }
        }
        else if (autoExpire)
        {
            StartSchedulerProcess();
        }
    }

    private void StartSchedulerProcess()
    {
        KillSchedulerProcess();
        Scheduler scheduler = SchedulerManager.Instance.Scheduler();
        // The delay is converted from seconds to milliseconds; for example, an expiry 90 seconds
        // away schedules a callback in 90000 ms.
        _schedulerProcess = scheduler.CancellableOneTimeCallbackRelative((ExpirationTimestamp - SVTime.CurrentUnix()) * 1000, AutoExpire);
    }

    private void AutoExpire(SchedulerProcess process)
    {
        // The time is checked again because a tuning change may have moved the timestamp after the
        // callback was scheduled.
        if (IsReadyToExpire())
        {
            Expire();
        }
    }

    private void KillSchedulerProcess()
    {
        if (_schedulerProcess != null)
        {
            _schedulerProcess.Kill();
            _schedulerProcess = null;
        }
    }

    void OnDestroy ()
    {
        KillSchedulerProcess();
        MillStage.ObjectWaitStarted -= MillStage_ObjectWaitStarted;
        TuningManager.OnTuningTimestampChanged -= OnTuningTimestampChanged;
    }
    #endregion

    private void OnTuningTimestampChanged( string valueId, long newValue )
    {
        if (_millStage != null && !string.IsNullOrEmpty(_expirationKey) && string.Equals(_expirationKey, valueId))
        {
            // Updates the stored time only for a matching key; it does not reschedule an
            // auto-expire callback that is already pending.
            ExpirationTimestamp = newValue;
        }
    }

    private void MillStage_ObjectWaitStarted (MillStage stage, string itemId)
    {
        // Other stages are ignored. After the first matching wait the handler unsubscribes, even
        // when the time was already set.
        if (stage == InitializeOnFirstUseOfThisMillStage)
        {
            if (ExpirationTimestamp == 0)
            {
                ResetExpiration();
                if (autoExpire)
                {
                    StartSchedulerProcess();
                }
            }
            MillStage.ObjectWaitStarted -= MillStage_ObjectWaitStarted;
        }
    }

    public void ResetExpiration()
    {
        // Only valid after Start has found the mill stage; LifetimeInSeconds is used only when the
        // stage is missing or both keys are empty.
        if (_millStage != null && !string.IsNullOrEmpty(_expirationKey))
        {
            ExpirationTimestamp = TuningManager.Instance.GetTuningTimestamp(_expirationKey);
            SVGameManager.RequestSaveUserBlob();
        }
        else if (LifetimeInSeconds != 0)
        {
            // For example, now = 1000 and a lifetime of 3600 gives an expiry of 4600.
            ExpirationTimestamp = SVTime.CurrentUnix() + LifetimeInSeconds;
            SVGameManager.RequestSaveUserBlob();
        }
    }

    #region IUserBlobCallbacks Methods

    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary
        {
            { "x", ExpirationTimestamp }
        };
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // A missing "x" restores 0, which Start treats as no expiry set.
        ExpirationTimestamp = membersAndValues.GetOrDefault("x", 0);
        
        if (ExpirationTimestamp != 0)
        {
            // A restored time makes the first-use trigger unnecessary, so the handler is removed.
            MillStage.ObjectWaitStarted -= MillStage_ObjectWaitStarted;
        }
    }
    #endregion IUserBlobCallbacks Methods

    public bool IsReadyToExpire()
    {
        // Expiry is inclusive: at exactly the timestamp the object is ready.
        return ExpirationTimestamp != 0 && SVTime.CurrentUnix() >= ExpirationTimestamp;
    }

    /// <summary>
    /// Reacts only to taps outside visit mode on a mill that can be interacted with, and returns
    /// true only when the object expired.
    /// </summary>
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture == null)
        {
            return false;
        }
        if (!(gesture is SVTapEvent))
        {
            return false;
        }
        if (SVGameManager.VisitMode)
        {
            return false;
        }
        if (_millStage != null && !_millStage.Interact)
        {
            return false;
        }

        if (IsReadyToExpire())
        {
            Expire();
            return true;
        }

        return false;
    }

    private void Expire()
    {
        SVDebugLog.SplunkLogDynamicSampled( "ExpiresInBehavior expiring mill with timestamp: " + ExpirationTimestamp, "EntityRemoval",
                _millStage != null ? _millStage.ProtoId : "null mill stage, unknown id", SVDebugLog.SplunkSampleId.ItemRemovedFromBoard );

        if ( OnExpiredDialog != null )
        {
            GameObject dialogObject = SVUIManager.Instance.OpenDialog(OnExpiredDialog);
            ExpiredDialog expired = dialogObject.GetComponent<ExpiredDialog>();
            if( null != expired && null != _millStage )
            {
                expired.Initialize( null, _millStage.ProtoId );
            }
        }

        // The pending callback is cancelled before destruction so it cannot fire on a destroyed
        // object; the save then records the removal.
        KillSchedulerProcess();
        Destroy(gameObject);
        SVGameManager.RequestSaveUserBlob();
    }
}
