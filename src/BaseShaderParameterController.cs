using UnityEngine;

/// <summary>
/// Feeds one shader parameter (ParameterValue) to an object's geometry; SetValues writes it where
/// the shader reads it.
/// </summary>
public abstract class BaseShaderParameterController : MonoBehaviour
{
	public float ParameterValue;

	protected abstract void SetValues();
}
