//
// TouchDelightEvent.cs
// Played at a game object when the user touches it. Expects
// a "Value" key to specify the name of a delight state value. 
//
using UnityEngine;

public class TouchDelightEvent : EntityEvent
{
    // Event names
    public const string TOUCH_DELIGHT = "TapReactionEvent_TapDelight";

    /// <summary>
    /// Creates an instance of the TouchDelightEvent with the given value
    /// </summary>
    /// <param name="value">delightStateValue name</param>
    public static TouchDelightEvent CreateEvent(string value)
    {
        // Named TOUCH_DELIGHT, carrying the delight state value name.
        return new TouchDelightEvent()
        {
            Name = TOUCH_DELIGHT,
            Value = value
        };
    }
}
