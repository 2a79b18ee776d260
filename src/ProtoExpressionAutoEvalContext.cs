using System.Reflection;

/// <summary>
/// An evaluation context whose variables are the public fields and properties of one object (the
/// entry whose expression is evaluated), after any variables set by name.
/// </summary>
public class ProtoExpressionAutoEvalContext : ProtoExpressionEvalContext
{
	private readonly object _source;

	public ProtoExpressionAutoEvalContext(object source)
	{
		_source = source;
	}

	public override bool TryGetVariable(string name, out object value)
	{
		if (base.TryGetVariable(name, out value))
		{
			return true;
		}
		if (_source != null)
		{
			PropertyInfo property = _source.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
			{
				value = property.GetValue(_source, null);
				return true;
			}
			FieldInfo field = _source.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (field != null)
			{
				value = field.GetValue(_source);
				return true;
			}
		}
		value = null;
		return false;
	}
}
