/*
 * Binds values by key; GetValidBindKeys lists the keys it accepts.
 */
using System.Collections.Generic;

public interface IMultiBindableComponent
{
	void BindProperty(string key, object propertyValue);
	IList<string> GetValidBindKeys();
}
