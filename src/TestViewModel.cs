/*
 * Exposes three inspector fields through read-only properties for binding tests, and calls
 * Initialize with a null parent from Start, so it needs no enclosing view model.
 */
using UnityEngine;


public class TestViewModel : ViewModelBase
{
    public string testString;
    public int testInt;
    public float testFloat;

	void Start()
	{
        Initialize(null);
	}

    //
    // -------------------------------------------------------------------------
    // Properties
    public string getTestString { get { return testString; } }

    public int getTestInt { get { return testInt; } }

    public float getTestFloat { get { return testFloat; } }
}
