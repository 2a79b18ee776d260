/// <summary>
/// All gestures that only last for a single update and are performed instantly or over a very short period of time are DiscreteGestures. 
/// The main difference between a DiscreteGesture and a ContinuousGesture is that a DiscreteGesture is instant and therefore does not have a notion of StartTime,
/// EndTime, ElapsedTime or StartPosition. It only has a FingerCount and a Position.
/// 
/// Examples of DiscreteGestures are taps and long presses as opposed to swipes which are ContinuousGestures.
/// </summary>
public class DiscreteGesture : Gesture
{

}
