using UnityEngine;
using System.Collections.Generic;

//DooberMarker class is intended to be used to identify important scene elements
public class DooberMarker : MonoBehaviour
{
	public string markerName;

	//	this gets static markersList
	public static SODictionary < DooberMarker > markersList = new SODictionary< DooberMarker >();

	void Start()
	{
		markersList.Add( markerName , this ); 
	}
	
	void OnDestroy()
	{
		// Removes the entry only if it still refers to this marker, so a newer marker with the
		// same name stays registered.
		if( markersList[markerName] == this)
		{
			markersList.Remove( markerName );
		}
	}
}
