// Stands in for the Unity engine's RenderTexture: a drawing target of a given size. Nothing is
// drawn here; it holds its size and format, and which target is active.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		static readonly List<RenderTexture> s_free = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active { get; set; }

		int depth;

		RenderTextureFormat format;

		/// <summary>A target of that size from the pool of released ones, or a new one.</summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			for (int i = 0; i < s_free.Count; i++)
			{
				RenderTexture rt = s_free[i];
				if (rt.width == width && rt.height == height && rt.depth == depthBuffer)
				{
					s_free.RemoveAt(i);
					return rt;
				}
			}
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !s_free.Contains(temp))
			{
				s_free.Add(temp);
			}
		}

		/// <summary>Tells the graphics card the contents are no longer needed: there is none here.</summary>
		public void DiscardContents()
		{
		}

		/// <summary>Frees the graphics card's copy of the target: there is none here.</summary>
		public void Release()
		{
		}
	}
}
