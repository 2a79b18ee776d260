/*
 * Shows a colored box with current and peak memory usage. Awake disables the component, so nothing
 * draws until UpdateDrawLabel enables it under CurrentDisplayOption; OnGUI then renders
 * mMemoryUsage and mMaxMemoryUsage, which this class only reads.
 */
using UnityEngine;

public class SVMemoryUsageLabel : MonoBehaviour
{
	public enum DisplayOptions
	{
	    Always,
	    WhenOverThreshold,
	    Never,
	}	
	
	public const int kMemoryThreshold = 230;
	const float kSmoothingFactor = 0.01f;
	const float kScreenAreaFactor = 0.95f;
	const float kLabelWidth = 100;
	const float kLabelHeight = 80;
	protected float mAverageUpdateDelta = 0;
	float GreenMem = 175.0f;
	float RedMem = 225.0f;
	
	public float mMemoryUsage = 0f;
	public float mMaxMemoryUsage = 0f;
	
	public DisplayOptions CurrentDisplayOption = DisplayOptions.WhenOverThreshold;
	/// <summary>
	/// (-1,-1) marks an unchosen position; UpdateDrawLabel fills in the default only then, keeping
	/// any position set earlier.
	/// </summary>
	static Vector2 UNINITIALIZED_POSITION = new Vector2(-1,-1);
	Vector2 _position = UNINITIALIZED_POSITION;
	
	public static SVMemoryUsageLabel Instance = null;
	
	public bool enableCorner = true;
	
	public DisplayOptions DrawLabel
	{
		get { return CurrentDisplayOption; }
		set { }
	}
	public Vector2 Position
	{
		get { return _position; }
		set { _position = value; }
	}
	
	public float ScreenRight
	{
	    get { return (Screen.width - kLabelWidth);}
	}
	
	public float ScreenCenter
	{
	    get { return (Screen.width - kLabelWidth) * 0.5f;}
	}
	
	public float ScreenLeft
	{
	    get { return 0; }
	}
	
	public float ScreenTop
	{
	    get { return 0; }
	}	
	
	
	public float ScreenMiddle
	{
	    get { return (Screen.height - kLabelHeight) * 0.5f;}
	}
	
	public float ScreenBottom
	{
	    get { return Screen.height - kLabelHeight;}
	}

	private void Awake()
	{
		enabled = false;
		Instance = this;
	}
	
	public Vector2 GetDefaultPosition()
	{
		// ScreenRight already subtracts one label width, so on a 1024-pixel screen x is 824, at
		// the top.
		return new Vector2(ScreenRight - kLabelWidth, ScreenTop);
	}
	
	/// <summary>
	/// With Never, or WhenOverThreshold and overThreshold false, the component stays disabled and
	/// OnGUI is not called.
	/// </summary>
	public void UpdateDrawLabel(bool overThreshold = false) 
	{
		switch(CurrentDisplayOption)
		{
			case DisplayOptions.Always:
				enabled = true;
				break;
			case DisplayOptions.WhenOverThreshold:
				if (overThreshold)
				{
					enabled = true;
				}
				else
				{
					enabled = false;
				}
				break;			
			case DisplayOptions.Never:
				enabled = false;
				break;
		}
		
		if (enabled && _position == UNINITIALIZED_POSITION)
		{
			_position = GetDefaultPosition();
		}
	}

	void OnGUI( )
	{
		GUIStyle sty = new GUIStyle(GUI.skin.box);
		sty.fontSize = 30;
		

		// Below 175 is green, 225 or above red, otherwise yellow; for example 200 gives yellow.
		if (mMemoryUsage < GreenMem)
		{
			sty.normal.textColor = Color.green;	
		}
		else if (mMemoryUsage >= RedMem)
		{
				sty.normal.textColor = Color.red;

		}
		else
		{
			sty.normal.textColor = Color.yellow;
		}

		// Current usage is on the first line and peak on the second, one decimal each.
		GUI.Box(new Rect(_position.x,_position.y, kLabelWidth,kLabelHeight),string.Format("{0:0.0}\n{1:0.0}",mMemoryUsage,mMaxMemoryUsage),sty);
	}
}
