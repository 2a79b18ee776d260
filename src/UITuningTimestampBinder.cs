/*
 * Writes a tuning timestamp on bind, under an ID built from a prefix plus an optional property
 * value.
 */
using UnityEngine;

public class UITuningTimestampBinder : UIBinderBase
{
	public string timestampIdPrefix;
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string timestampProperty;
	public int timestampIndex;
	public int timestampOffset = 0;
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string timestampOffsetProperty;
	public int timestampOffsetIndex;

	protected override void OnBind ()
	{	
		string timestampId = timestampIdPrefix;
		if(timestampProperty.IsNotNullOrEmpty())
		{
			timestampId += GetPropertyValue<string>(timestampProperty, timestampIndex);
		}
		
		// An empty ID writes nothing.
		if(timestampId.IsNotNullOrEmpty())
		{
			// The time is the current Unix time plus the fixed offset plus an optional int
			// property; for example, 1000 + 60 + 30 gives 1090.
			long timestamp = SVTime.CurrentUnix() + timestampOffset;
			if(timestampOffsetProperty.IsNotNullOrEmpty())
			{
				timestamp += GetPropertyValue<int>(timestampOffsetProperty, timestampOffsetIndex);
			}
			
			TuningManager.Instance.SetTuningTimestamp(timestampId, timestamp);
		}
	}
}
