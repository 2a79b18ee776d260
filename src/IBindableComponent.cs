/// <summary>
/// Component that accepts a single bound property value as an object.
/// </summary>
public interface IBindableComponent
{
	void BindProperty(object propertyValue);
}
