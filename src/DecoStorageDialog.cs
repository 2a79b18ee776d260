/*
 * A ViewModelBase subclass whose Start and Update methods are empty.
 */
using UnityEngine;

public class DecoStorageDialog : ViewModelBase
{
	void Start ()
	{
	}
	
	void Update ()
	{
		
	}
	
}
