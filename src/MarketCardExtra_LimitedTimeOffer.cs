/*
 * Counts down to an end timestamp. Setup evaluates the game-setting expression named by
 * GameSettingExpression once, and Update redraws the label every frame from that stored value.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class MarketCardExtra_LimitedTimeOffer : MarketCardExtra {
	public UILabel TimerLabel;
	public string TimeLeftLocString = null;
	public string GameSettingExpression = null;
	private long _endTimestamp = 0;
	
	
	public override void Setup(MarketCard marketCard, IProtoMarketItem marketItem) {
		base.Setup(marketCard, marketItem);
		
		ProtoExpression endTimerExpression = (ProtoExpression)PelneVexDatabase.GetSetting(GameSettingExpression);
		_endTimestamp = endTimerExpression.EvaluateOrDefault(0L);
	}
	
	public void Update() {
		if(TimerLabel != null){
			// Clamped at zero so that a passed end time shows 0 rather than a negative duration.
			int secsUntil = Mathf.FloorToInt(Mathf.Max(0.0f, SVTime.SecondsUntil(_endTimestamp)));
			TimerLabel.text = ZLoc.T2("Dialogs",TimeLeftLocString,new object[]{"time",SVTime.SecondsAsFormattedString(secsUntil)});
		}
	}
}
