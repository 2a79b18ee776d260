/// <summary>
/// Lazily created singleton gesture listener that reports every gesture as handled by returning
/// true.
/// </summary>
public class ForceMarketBuy : IGestureListener 
{
	protected static ForceMarketBuy _instance = null;
	public static ForceMarketBuy Instance {
		get { return _instance ?? (_instance = new ForceMarketBuy()); }
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{
		return true; //don't let any interaction happen
	}

}
