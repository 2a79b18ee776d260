// Stands in for the Unity engine: assets loaded by path from the Resources/ folder beside the assembly
// (or EngineLoop.ResourcesPath). The path has no extension; what the file's extension says decides the
// asset: ".prefab" a prefab (see PrefabReader), images a Texture2D, sounds an AudioClip, anything else a
// TextAsset (its text and bytes). The same path gives back the same object until EngineLoop.Reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp" };
		static readonly string[] s_sounds = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

		static Resources()
		{
			EngineLoop.OnReset(() => s_cache.Clear());
		}

		internal static string Root
		{
			get { return EngineLoop.ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			foreach (string file in Candidates(path))
			{
				Object asset = FromFile(file, systemTypeInstance);
				if (asset != null)
				{
					return asset;
				}
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		/// <summary>The files whose name without its last extension is the path's last part; prefabs first.</summary>
		static List<string> Candidates(string path)
		{
			List<string> found = new List<string>();
			string norm = path.Replace('\\', '/').Trim('/');
			int slash = norm.LastIndexOf('/');
			string dir = Path.Combine(Root, slash >= 0 ? norm.Substring(0, slash) : "");
			string name = slash >= 0 ? norm.Substring(slash + 1) : norm;
			if (!Directory.Exists(dir))
			{
				return found;
			}
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			{
				foreach (string file in files)
				{
					if (string.Equals(Path.GetFileNameWithoutExtension(file), name, cmp) && !found.Contains(file))
					{
						found.Add(file);
					}
				}
				if (found.Count > 0)
				{
					break;
				}
			}
			found.Sort((a, b) => (Path.GetExtension(b) == ".prefab").CompareTo(Path.GetExtension(a) == ".prefab"));
			return found;
		}

		static bool IsOneOf(string ext, string[] list)
		{
			return Array.IndexOf(list, ext.ToLowerInvariant()) >= 0;
		}

		/// <summary>The asset the file holds, as the type asked for; null when it is not of that type.</summary>
		static Object FromFile(string file, Type type)
		{
			Object asset;
			if (!s_cache.TryGetValue(file, out asset) || asset == null)
			{
				asset = Read(file);
				if (asset == null)
				{
					return null;
				}
				s_cache[file] = asset;
			}
			if (type.IsInstanceOfType(asset))
			{
				return asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return null;
		}

		static Object Read(string file)
		{
			string ext = Path.GetExtension(file);
			string name = Path.GetFileNameWithoutExtension(file);
			if (ext == ".meta")
			{
				return null;
			}
			if (ext == ".prefab")
			{
				return PrefabReader.Read(file);
			}
			if (IsOneOf(ext, s_images))
			{
				int w;
				int h;
				ImageSize(File.ReadAllBytes(file), out w, out h);
				Texture2D t = new Texture2D(w, h);
				t.name = name;
				return t;
			}
			if (IsOneOf(ext, s_sounds))
			{
				AudioClip clip = new AudioClip();
				clip.name = name;
				return clip;
			}
			return new TextAsset(name, File.ReadAllBytes(file));
		}

		/// <summary>Width and height from a PNG, GIF or JPEG header; 8 x 8 when they can't be read.</summary>
		internal static void ImageSize(byte[] data, out int width, out int height)
		{
			width = 8;
			height = 8;
			if (data == null)
			{
				return;
			}
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				return;
			}
			if (data.Length >= 10 && data[0] == (byte)'G' && data[1] == (byte)'I' && data[2] == (byte)'F')
			{
				width = data[6] | data[7] << 8;
				height = data[8] | data[9] << 8;
				return;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = data[i + 1];
					int len = data[i + 2] << 8 | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = data[i + 5] << 8 | data[i + 6];
						width = data[i + 7] << 8 | data[i + 8];
						return;
					}
					i += 2 + len;
				}
			}
		}
	}
}
