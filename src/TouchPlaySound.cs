//
// TouchPlaySound.cs
// Played at a game object when the user touches it
//
using UnityEngine;

public class TouchPlaySound : SVTouchBehavior
{
    public string _soundName;
    public float _soundDelay;
    public float _soundFadeIn; // Play the sound with a fade-in
    public bool _swallowTouch = false;
    
    public override bool OnTouch(SVGestureEvent gesture) 
    {
        // Only taps play the sound; other gestures are never swallowed.
        if (gesture is SVTapEvent)
        {
            if (_soundDelay > 0f)
            {
                // Play sound after a delay
                SVSoundManager.Instance.QueueSoundEvent(_soundName, _soundDelay, null, _soundFadeIn);
            }
            else
            {
                // Play it immediately
                TormeVexNotifications.RaiseSound(_soundName);
            }
            // Returning true keeps the tap from reaching other handlers.
            return _swallowTouch;
            
        }
        return false;
    }    
}
