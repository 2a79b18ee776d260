using UnityEngine;

/// <summary>
/// A building that is built after it is placed: the market starts its construction when it is
/// placed, and its construction site finishes it.
/// </summary>
public abstract class SVConstructableBuilding : MonoBehaviour
{
	public abstract void StartConstruction(IProtoMultiStageBuilding item);

	public abstract void FinishConstruction();
}
