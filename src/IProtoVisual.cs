/// <summary>
/// Visual and UI visual names, plus alternate names and an altVisualExpression.
/// </summary>
public interface IProtoVisual
{
	string visual
	{
		get;
		set;
	}
	
	string visualUI
	{
		get;
		set;
	}
	
	string altVisual
	{
		get;
		set;
	}
	
	string altVisualUI
	{
		get;
		set;
	}
	
	ProtoExpression altVisualExpression
	{
		get;
		set;
	}
}
