/*
 * Picks one of four LandExpansionToaster layouts for an expansion. Setup hides all four, then
 * shows and sets up exactly one, chosen by whether the expansion is possible and whether it has
 * custom text. The helper also dismisses its own toaster when any dialog finishes opening.
 */
using UnityEngine;

public class LandExpansionToasterHelper : MonoBehaviour
{
	public LandExpansionToaster basic;
	public LandExpansionToaster basicSpecial;
	public LandExpansionToaster adjacencyError;
	public LandExpansionToaster adjacencyErrorSpecial;
	
	/// <summary>
	/// Reads _expansion, so it is valid only after Setup.
	/// </summary>
	public string ExpansionId { get { return _expansion.id; } }
	
	private SVToaster _toaster;
	private LandExpansionManager _manager;
	private ProtoLandExpansion _expansion;

	private void Awake()
	{
		_toaster = GetComponent<SVToaster>();
		SVDialog.DialogFinishOpening += OnDialogFinishedOpening;
	}

    private void OnDestroy()
    {
        SVDialog.DialogFinishOpening -= OnDialogFinishedOpening;
    }

    private void OnDialogFinishedOpening()
    {
        // This assumes an SVToaster on this object; unlike the toaster itself, the helper does not
        // check its parent.
        _toaster.Dismiss();
    } 

	public void Setup(ProtoLandExpansion expansion, LandExpansionToaster.BuythroughCallback callback = null)
	{
		_manager = LandExpansionManager.Instance;
		_expansion = expansion;
		basic.gameObject.SetActive(false);
		basicSpecial.gameObject.SetActive(false);
		adjacencyError.gameObject.SetActive(false);
		adjacencyErrorSpecial.gameObject.SetActive(false);
		// Choice table: impossible with no custom error text uses adjacencyError; impossible with
		// custom error text uses adjacencyErrorSpecial; possible with no custom purchase text uses
		// basic; possible with custom purchase text uses basicSpecial.
		if (!_manager.IsExpansionPossible(expansion))
		{
			if (string.IsNullOrEmpty(expansion.customErrorText))
			{
				adjacencyError.gameObject.SetActive(true);
				adjacencyError.Setup(expansion, callback);
			}
			else
			{
				adjacencyErrorSpecial.gameObject.SetActive(true);
				adjacencyErrorSpecial.Setup(expansion, callback);
			}
		}
		else
		{
			if (string.IsNullOrEmpty(expansion.customPurchaseText))
			{
				basic.gameObject.SetActive(true);
				basic.Setup(expansion, callback);
			}
			else
			{
				basicSpecial.gameObject.SetActive(true);
				basicSpecial.Setup(expansion, callback);
			}
		}
	}
}
