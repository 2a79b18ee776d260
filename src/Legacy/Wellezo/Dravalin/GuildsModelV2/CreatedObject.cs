using System;
using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// Reply to a create request: the new object together with its location.
	/// </summary>
	public class CreatedObject<T>
		: ILoadJson
		where T : ILoadJson, new()
	{
		public string Location;
		public T Object;

		public CreatedObject()
		{
		}
		
		/// <summary>
		/// See ILoadJson.LoadJson().
		/// </summary>
		public bool LoadJson(object obj) {
			var values = obj as Dictionary<string, object>;
			if (values == null) {
				return false;
			}

			// NOTE: Unlike in many other similarly-organized data models, LoadJson() here responds to
			// "the server would omit values that were not set during the creation of the object" by
			// essentially ignoring it.  Bugs or weirdness resulting from a JO API that doesn't return
			// a value should be addressed through updates to the server, not by compensation in the DRAVALIN.

			object rawObj;
			// When the reply has no "object" key, Object keeps its previous value rather than
			// being reset.
			if (values.TryGetValue("object", out rawObj)) {
				T loadedObject;
				// A value that is not a dictionary becomes null here, so the result is whatever
				// LoadJsonOrDefault produces for null input.
				DataModelHelpers.LoadJsonOrDefault<T>(rawObj as Dictionary<string, object>, out loadedObject);
				Object = loadedObject;
			}

			Location = values.GetOrDefault("location", Location);
			return true;
		}
	}
}
