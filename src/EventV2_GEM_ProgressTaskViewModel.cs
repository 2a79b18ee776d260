/// <summary>
/// One task row of an event's progress tab: the quest task given as the model, its progress
/// against its amount.
/// </summary>
[Unbindable]
public class EventV2_GEM_ProgressTaskViewModel : ViewModelBase
{
	protected ProtoQuestTask _task;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_task = models != null && models.Length > 0 ? models[0] as ProtoQuestTask : null;
	}

	public int getTaskProgress
	{
		get { return _task != null ? _task.runtimeProgress : 0; }
	}

	public int getTaskAmount
	{
		get { return _task != null ? _task.amount : 0; }
	}

	public float getTaskProgressNormalized
	{
		get { return _task != null && _task.amount > 0 ? UnityEngine.Mathf.Clamp01((float)_task.runtimeProgress / _task.amount) : 0f; }
	}

	public bool isTaskComplete
	{
		get { return _task != null && _task.runtimeProgress >= _task.amount; }
	}
}
