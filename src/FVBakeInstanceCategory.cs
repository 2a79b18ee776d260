/// <summary>
/// Used to classify geometry as which "category" it should be drawn in during render-pass time
/// </summary>
public enum FVBakeInstanceCategory
{
	OpaqueYRot = 0,	// Back to front, YRot sorting is accurate.                    
	Transparent,	// Back to front, sorted by distance from camera.              
	OpaqueNoYRot,	// Front to back. Things that really shouldn't need sorting.   
	Water,			// Back to front, sorted by 'depthOrder'.                      
	Shadow,			// Immortal shadows will have this tag.
	/// <summary>
	/// kCount must stay last so its value, 5, equals the number of categories above it.
	/// </summary>
	kCount,		
}
