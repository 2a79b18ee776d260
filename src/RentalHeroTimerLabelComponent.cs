/*
 * Writes a hero's limited-time duration into a label once, at Start. Days, hours and minutes are
 * shown, at most two units. When any setup field is missing or the hero is not found, the label is
 * left untouched. The duration is inserted into a localized template only when all three
 * localization fields are set, and is shown as is otherwise.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class RentalHeroTimerLabelComponent : MonoBehaviour 
{
	public UILabel _label = null;
	public string _heroProtoId = null;
	public string _locPackage = null;
	public string _locKey = null;
	public string _replacementKey = null;
	
	void Start () 
	{
		if (null == _label) 
		{
			return;
		}
		
		if (string.IsNullOrEmpty(_heroProtoId)) 
		{
			return;
		}
		
		ProtoHero heroOfferedThroughQuest = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(_heroProtoId);
		if (null == heroOfferedThroughQuest) 
		{
			return;
		}
		
		int heroHasForSeconds = heroOfferedThroughQuest.limitedTimeDuration.EvaluateOrDefault(0);
		// A negative duration is clamped to 0 before formatting.
		heroHasForSeconds = Math.Max(heroHasForSeconds, 0);
		
		string timeString = SVTime.SecondsAsFormattedString(heroHasForSeconds, 2, "dhm%");
		if (!string.IsNullOrEmpty(_locPackage) && !string.IsNullOrEmpty(_locKey) && !string.IsNullOrEmpty(_replacementKey))			
		{
        	this._label.text = ZLoc.T2(_locPackage, _locKey, new object[] { _replacementKey, timeString });
		}
		else
	    {
			this._label.text = timeString;
	    }
	}
	
}
