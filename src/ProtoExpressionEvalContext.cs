using System.Collections.Generic;

/// <summary>
/// What an expression sees while it is evaluated: named variables, and whether the evaluation
/// runs in the data editor (where the game's managers do not exist).
/// </summary>
public class ProtoExpressionEvalContext
{
	/// <summary>
	/// Values for names in the expression; a name found here is pushed as its value.
	/// </summary>
	public Dictionary<string, object> Variables { get; set; }

	public bool IsEditor { get; set; }

	public ProtoExpressionEvalContext()
	{
	}

	public ProtoExpressionEvalContext(bool isEditor, Dictionary<string, object> variables)
	{
		IsEditor = isEditor;
		Variables = variables;
	}

	/// <summary>
	/// Looks a name up among the variables; false when there is no such variable.
	/// </summary>
	public virtual bool TryGetVariable(string name, out object value)
	{
		if (Variables != null && Variables.TryGetValue(name, out value))
		{
			return true;
		}
		value = null;
		return false;
	}
}
