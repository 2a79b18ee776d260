/*
 * Shows a soft prompt asking about push notifications, which may offer an incentive amount. Awake
 * wires both buttons to click methods, and Setup stores the caller's handlers, phylum and
 * incentive, then localizes the labels. A click closes the dialog first and then calls the
 * matching handler with the stored phylum and amount. OnDestroy clears the handlers and button
 * callbacks, so no click can reach a handler once the object is gone.
 */
using UnityEngine;
using Wellezo.Core.Util;

public class PushNotifSoftPrompt : SVDialog
{
    public delegate void AcceptSoftPromptHandler(string phylum, int incentiveAmount);
    public delegate void DeclineSoftPromptHandler(string phylum, int incentiveAmount);

    public SVButtonCallDelegate AcceptButton;
    public SVButtonCallDelegate DeclineButton;

    public SVLocLabel MessageLabel;
    public SVLocLabel HeadlineLabel;

    public UILabel IncentizedAmountLabel;

    private int _incentiveAmount;
    private AcceptSoftPromptHandler _acceptHandler;
    private DeclineSoftPromptHandler _declineHandler;
    private string _phylum;

    public override void Awake()
    {
        base.Awake();
        
        if (AcceptButton != null)
            AcceptButton.OnActivateMethod = OnAcceptClick;
        if (DeclineButton != null)
            DeclineButton.OnActivateMethod = OnDeclineClick;
    }
    
    protected override void OnDestroy()
    {
        _acceptHandler = null;
        _declineHandler = null;

        if ( AcceptButton != null )
            AcceptButton.OnActivateMethod = null;
        if ( DeclineButton != null)
            DeclineButton.OnActivateMethod = null;

        base.OnDestroy();
    }
    
    /// <summary>
    /// Must be called before a button is clicked, or the clicks will find null handlers and only
    /// close the dialog. A zero or negative incentive leaves the amount and headline labels
    /// untouched.
    /// </summary>
    public void Setup(AcceptSoftPromptHandler acceptHandler, DeclineSoftPromptHandler declineHandler, string phylum, string messageLocKey, object[] replacements, int incentiveAmount = 0)
    {
        _incentiveAmount = incentiveAmount;
        _acceptHandler = acceptHandler;
        _declineHandler = declineHandler;
        _phylum = phylum;

        if (MessageLabel != null)
        {
            MessageLabel.LocKey = messageLocKey;
            MessageLabel.Localize(replacements);
        }

        if (_incentiveAmount > 0)
        {
            if (IncentizedAmountLabel != null)
            {
                IncentizedAmountLabel.text = _incentiveAmount.ToStringInvariant();
            }
            if (HeadlineLabel != null)
            {
                // The headline gets the amount under the "numKeys" replacement. The amount label
                // gets the plain invariant number.
                HeadlineLabel.Localize(new object[] { "numKeys", _incentiveAmount.ToStringInvariant() });
            }
        }
    }
    
    private void OnAcceptClick(SVButtonCallDelegate buttonDelegate)
    {
        // The dialog is closed before the handler runs, so a handler that opens another dialog
        // does so after this one is already closing.
        SVUIManager.Instance.CloseDialog(gameObject);
        if (_acceptHandler != null)
            _acceptHandler( _phylum, _incentiveAmount );
    }
    
    private void OnDeclineClick(SVButtonCallDelegate buttonDelegate)
    {
        SVUIManager.Instance.CloseDialog(gameObject);
        if (_declineHandler != null)
            _declineHandler(_phylum, _incentiveAmount);
    }
}
