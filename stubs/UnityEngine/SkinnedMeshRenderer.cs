// Stands in for the Unity engine's SkinnedMeshRenderer: the renderer of a skinned mesh (draws
// nothing; holds its mesh).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		internal override Mesh DrawnMesh
		{
			get { return sharedMesh; }
		}
	}
}
