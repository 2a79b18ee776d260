/*
 * Keeps a UILabel's text equal to the game setting named by settingKey, reloading it whenever
 * experiment overrides arrive; OnDestroy removes the handler that Start subscribes.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class GameSettingsLabel : MonoBehaviour
{
	public string settingKey;
	private UILabel label;
	// Use this for initialization
	void Start ()
	{
		this.label = GetComponent<UILabel> ();
		SVExperimentManagerBase.OnNewExperimentOverrides += HandleOnNewExperimentOverrides;
	}

	void OnDestroy ()
	{
		SVExperimentManagerBase.OnNewExperimentOverrides -= HandleOnNewExperimentOverrides;
	}

	private void HandleOnNewExperimentOverrides ()
	{
		var setting = (string)PelneVexDatabase.GetSetting (settingKey);
		if( setting != this.label.text)
			this.label.text = setting;
	}

}
