/// <summary>
/// Ends the fill cooldown of the orderboard with id param1. Nothing happens if the manager or board
/// is missing or is not an Orderboard, and the step completes in every case.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class OrderboardForceFillCooldownEnd : PelneVexActionController
{
	public string orderboardId;

	public OrderboardForceFillCooldownEnd(PelneVexAction data) : base(data)
	{
		orderboardId = data.param1;
	}

	public override void Start()
	{
		if (OrderboardManager.Instance != null)
		{
			Orderboard ob = OrderboardManager.Instance.GetOrderboard(orderboardId) as Orderboard;
			if (ob != null)
			{
				ob.EndFillCooldown();
			}
		}

		_isComplete = true;
	}
}
