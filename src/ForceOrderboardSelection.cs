/// <summary>
/// Selects an order slot on an orderboard's view. The scene object named by param1 is looked up,
/// and its OrderboardViewModel is given the index from param2. A negative index, a missing object
/// or a missing view model is logged, and the step completes anyway. ForceComplete applies the
/// selection only if _hasStarted is false.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class ForceOrderboardSelection : PelneVexActionController
{	
    public string orderboardObjectName;
    public int orderIndex;

    private const string SCHEMA_ID = "Forced_Order";

	public ForceOrderboardSelection(PelneVexAction data) : base(data)
	{
		orderboardObjectName = data.param1;
        orderIndex = GetInt(data.param2); 
	}

    private void ForceIndex()
    {
        // The lookup runs before the index is checked, so it happens even when the index is then
        // rejected.
        UnityEngine.GameObject orderboardObject = GameActionUtils.FindObjectByName(orderboardObjectName);
        if (orderIndex >= 0)
        {
			if (orderboardObject != null)
			{
                OrderboardViewModel vm = orderboardObject.GetComponent<OrderboardViewModel>();
                if(vm != null)
                {
                    vm.SetSelectedIndex(orderIndex);
                }
                else
                {
				GameProtoActions.LogError("Could not find OrderboardViewModel on object " + orderboardObjectName);
                }
			}
			else
			{
				GameProtoActions.LogError("Could not find orderboard object " + orderboardObjectName);
			}
        }
        else
        {
            GameProtoActions.LogError("Index can not be less than 0!! Index: " + orderIndex);
        }
    }

    public override void Start()
    {
        ForceIndex();
        _isComplete = true;
    }

	public override void ForceComplete()
	{
		base.ForceComplete();

		if (!_hasStarted)
		{
			ForceIndex();
		}
	}
}
