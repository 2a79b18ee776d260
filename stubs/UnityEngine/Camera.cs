// Stands in for the Unity engine's Camera. Nothing is drawn here; a camera holds its projection
// settings, and maps points between the world, the viewport (0..1) and the screen (pixels) for
// real, from its transform's position and rotation, its field of view or orthographic size, and
// the screen (or its target texture) size.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Camera()
		{
			fieldOfView = 60f;
			orthographicSize = 5f;
			nearClipPlane = 0.3f;
			farClipPlane = 1000f;
		}

		/// <summary>The enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (!camera.isActiveAndEnabled)
					{
						continue;
					}
					if (camera.CompareTag("MainCamera"))
					{
						return camera;
					}
					if (first == null)
					{
						first = camera;
					}
				}
				return first;
			}
		}

		public float fieldOfView { get; set; }

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; }

		public float nearClipPlane { get; set; }

		internal float farClipPlane { get; set; }

		public RenderTexture targetTexture { get; set; }

		public DepthTextureMode depthTextureMode { get; set; }

		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, pixelWidth, pixelHeight); }
		}

		float aspect
		{
			get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
		}

		/// <summary>Draws the view into the target: nothing is drawn here.</summary>
		public void Render()
		{
		}

		/// <summary>Draws with another shader from now on: nothing is drawn here.</summary>
		public void SetReplacementShader(Shader shader, string replacementTag)
		{
		}

		/// <summary>Half the view's height at the given depth in front of the camera.</summary>
		float HalfHeightAt(float depth)
		{
			if (orthographic)
			{
				return orthographicSize;
			}
			return depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeightAt(local.z);
			if (halfHeight == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(0.5f + local.x / (2f * halfHeight * aspect), 0.5f + local.y / (2f * halfHeight), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeightAt(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			Rect rect = pixelRect;
			return new Vector3(rect.x + viewport.x * rect.width, rect.y + viewport.y * rect.height, viewport.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect rect = pixelRect;
			return ViewportToWorldPoint(new Vector3((position.x - rect.x) / rect.width, (position.y - rect.y) / rect.height, position.z));
		}

		/// <summary>The ray from the near plane through a screen point: along the view direction
		/// for an orthographic camera, away from the camera for a perspective one.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : (origin - transform.position).normalized;
			return new Ray(origin, direction);
		}

		/// <summary>From world space to the camera's space (which looks down its negative z).</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 flip = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		/// <summary>From the camera's space to clip space.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic)
				{
					float halfWidth = orthographicSize * aspect;
					return Matrix4x4.Ortho(-halfWidth, halfWidth, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}
	}
}
