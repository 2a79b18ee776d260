using UnityEngine;

/// <summary>
/// Ties a world entity to its game data: the id of its proto (ProtoInstanceName) and that proto,
/// looked up when first asked for and again after the id changes. Version is the blob version the
/// entity's prefab came with; VisitData marks an entity of a visited neighbour's farm.
/// </summary>
public class SVDataScript : MonoBehaviour
{
	[SerializeField]
	private string _protoInstanceName;

	public int Version;
	public bool VisitData;

	private ProtoData _data;

	public string ProtoInstanceName
	{
		get { return _protoInstanceName; }
		set
		{
			if (_protoInstanceName != value)
			{
				_protoInstanceName = value;
				_data = null;
			}
		}
	}

	/// <summary>
	/// The entity's proto, or null when the id names none.
	/// </summary>
	public ProtoData Data
	{
		get
		{
			if (_data == null && !string.IsNullOrEmpty(_protoInstanceName))
			{
				_data = PelneVexDatabase.GetDataByID(_protoInstanceName);
			}
			return _data;
		}
	}
}
