/// <summary>
/// Finger motion phase.
/// None - no motion for a certain gesture.
/// Started and Updated should correspond to version 3 of the public Gesture events
/// Ended is made for backwards compatibility with version 3 of the public Gesture events
/// </summary>
public enum ContinuousGesturePhase
{
   /// <summary>
   /// None is 0, so an unset phase reads as no motion.
   /// </summary>
   None,
   Started,
   Updated,
   Ended
}
