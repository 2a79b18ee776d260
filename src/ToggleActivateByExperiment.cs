/*
 * Shows or hides its own GameObject depending on how the integer variant of the named experiment
 * compares with experimentVariant under activationStyle. Start evaluates once and subscribes to
 * experiment initialization and override events, so the check reruns whenever they fire. OnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class ToggleActivateByExperiment : MonoBehaviour
{
	public string experimentName;
	public int experimentVariant;
	public ActivationStyle activationStyle = ActivationStyle.Equals;
	public enum ActivationStyle
	{
		LessThan,          // a < N
		LessOrEqualThan,   // a <= N
		Equals,            // a == N
		MoreOrEqualThan,   // a >= N
		MoreThan           // a > N 
	}
	
	private SVInventory _inventory;
	private bool _shouldBeActive;

	public bool ShouldBeActive {
		get
		{
			return _shouldBeActive;
		}
	}

	private void Start ()
	{
		EosManager.Instance.ExperimentsInitialized += OnExperimentsChanged;
		SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsChanged;
		ManualUpdate();
	}

	void OnDestroy()
	{
		if (EosManager.Instance != null) 
		{
			EosManager.Instance.ExperimentsInitialized -= OnExperimentsChanged;
		}

		SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsChanged;
	}

	public void ManualUpdate()
	{
		// Unity's overloaded equality makes this false for a destroyed component, so a late event
		// call does nothing.
		if (this != null)
		{
			var experimentVariantInt = EosManager.Instance.GetExperimentVariantAsInt(experimentName);
			var shouldBeActive = false;
			switch (activationStyle) 
			{
				case ActivationStyle.Equals:
					// For example, a variant of 2 against experimentVariant 2 activates under
					// Equals but hides under MoreThan.
					shouldBeActive = (experimentVariantInt == experimentVariant);
					break;
				case ActivationStyle.LessOrEqualThan:
					shouldBeActive = (experimentVariantInt <= experimentVariant);
					break;
				case ActivationStyle.LessThan:
					shouldBeActive = (experimentVariantInt < experimentVariant);
					break;
				case ActivationStyle.MoreOrEqualThan:
					shouldBeActive = (experimentVariantInt >= experimentVariant);
					break;
				case ActivationStyle.MoreThan:
					shouldBeActive = (experimentVariantInt > experimentVariant);
					break;
			}
			
			
			_shouldBeActive = shouldBeActive;
			// The subscriptions survive deactivation, so a hidden object can reactivate itself on
			// a later experiment event.
			if( gameObject.activeSelf != shouldBeActive )
				gameObject.SetActive( shouldBeActive );
		}
	}

	private void OnExperimentsChanged()
	{
		ManualUpdate();
	}
}
