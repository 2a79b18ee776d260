// Stands in for the Unity engine: the player loop. The host and the tests drive it frame by frame
// with a fixed frame time (Step, Run, RunUntil); Reset destroys every object so a test starts clean.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Seconds of game time a frame lasts (Time.deltaTime at timeScale 1).</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Every exception a script threw inside the loop (also logged, as the engine does).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Set by Quit: Run stops.</summary>
		public static bool QuitRequested { get; private set; }

		/// <summary>Application.persistentDataPath (PlayerPrefs live there); when null the GAME_DATA_PATH
		/// environment variable names it, else a folder under the temp folder.</summary>
		public static string DataPath;

		/// <summary>The folder Resources.Load reads; when null, Resources/ beside the assembly.</summary>
		public static string ResourcesPath;

		/// <summary>What Application.internetReachability answers.</summary>
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		internal static bool s_buildingTemplate;
		internal static int s_frameCount;
		internal static double s_time;
		internal static double s_unscaledTime;
		internal static double s_fixedTime;
		internal static float s_timeScale = 1f;
		internal static double s_levelLoadTime;
		internal static bool s_inFrame;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Object> s_loose = new List<Object>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_delayedDestroy = new List<KeyValuePair<Object, double>>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<Task> s_pendingTasks = new List<Task>();
		static readonly List<Action> s_resetHooks = new List<Action>();

		sealed class InvokeEntry
		{
			public MonoBehaviour target;
			public string name;
			public double due;
			public float repeat;
		}

		// ---- driving ----

		/// <summary>Runs one frame: scene loads, FixedUpdate, Start, Update, Invoke and coroutines, LateUpdate, end of frame, Destroy.</summary>
		public static void Step()
		{
			s_inFrame = true;
			try
			{
				s_frameCount++;
				s_unscaledTime += FrameTime;
				s_time += FrameTime * s_timeScale;
				s_fixedTime = s_time;
				SceneManagement.SceneManager.ProcessPending();

				// FixedUpdate runs exactly once per frame here, at the frame's own time, while
				// Unity runs it zero or more times per frame on its separate fixed step.
				CallAll(mb => mb.m_fixedUpdate);
				ResumeCoroutines(Coroutine.Wait.FixedUpdate);

				// Start runs after FixedUpdate here, so a script started this frame gets its first
				// FixedUpdate only next frame; Unity runs Start ahead of the first FixedUpdate.
				RunStarts();
				CallAll(mb => mb.m_update);

				WaitForTasks();
				RunInvokes();
				ResumeCoroutines(Coroutine.Wait.NextFrame);

				CallAll(mb => mb.m_lateUpdate);
				ResumeCoroutines(Coroutine.Wait.EndOfFrame);

				ProcessDestroys();
			}
			finally
			{
				s_inFrame = false;
			}
		}

		/// <summary>Runs the given number of frames.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				Step();
			}
		}

		/// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames passed first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Step();
			}
			return condition();
		}

		/// <summary>Runs frames for this many seconds of game time.</summary>
		public static void RunSeconds(float seconds)
		{
			double end = s_time + seconds - 1E-06;
			while (s_time < end && !QuitRequested)
			{
				Step();
			}
		}

		/// <summary>The application goes to the background (true) or comes back (false): every live script
		/// gets OnApplicationPause(paused), then OnApplicationFocus(!paused).</summary>
		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
			Broadcast("OnApplicationFocus", !paused);
		}

		/// <summary>The application ends: every live script gets OnApplicationQuit, and Run stops.</summary>
		public static void Quit()
		{
			// Only the message is sent here; Unity goes on to disable and destroy every object
			// when quitting, but here the objects stay live until Reset.
			Broadcast("OnApplicationQuit", null);
			QuitRequested = true;
		}

		static void Broadcast(string message, object value)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || !go.m_activeSeen)
				{
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.m_destroyed)
					{
						Messages.Call(mb, message, value, value != null);
					}
				}
			}
		}

		/// <summary>Destroys every object (OnDisable/OnDestroy run), drops every coroutine, Invoke, loaded scene
		/// and cached resource, and sets the clock back to zero. Scene registrations stay.</summary>
		public static void Reset()
		{
			Input.s_pointer = null;
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null)
				{
					DestroyNow(go);
				}
			}
			foreach (Object o in s_loose.ToArray())
			{
				DestroyNow(o);
			}
			s_objects.Clear();
			s_loose.Clear();
			s_pendingStart.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_delayedDestroy.Clear();
			s_destroyQueue.Clear();
			s_pendingTasks.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			s_frameCount = 0;
			s_time = 0f;
			s_unscaledTime = 0f;
			s_fixedTime = 0f;
			s_timeScale = 1f;
			s_levelLoadTime = 0f;
			foreach (Action hook in s_resetHooks)
			{
				hook();
			}
		}

		/// <summary>A stand-in part that keeps its own statics asks to be cleared by Reset.</summary>
		internal static void OnReset(Action hook)
		{
			s_resetHooks.Add(hook);
		}

		/// <summary>The exception a script threw: logged and kept in Exceptions; the loop goes on.</summary>
		internal static void Report(Exception e, Object context)
		{
			Exceptions.Add(e);
			Debug.LogException(e, context);
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static void RegisterLoose(Object o)
		{
			s_loose.Add(o);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && !go.m_building)
				{
					yield return go;
				}
			}
		}

		internal static List<GameObject> Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in s_objects)
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null)
				{
					roots.Add(go);
				}
			}
			return roots;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in LiveObjects())
			{
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			foreach (Object o in s_loose)
			{
				if (!o.m_destroyed && type.IsInstanceOfType(o))
				{
					found.Add(o);
				}
			}
			return found;
		}

		static readonly Dictionary<string, Type> s_typeCache = new Dictionary<string, Type>();

		/// <summary>A class by full name, else by simple name (a component class first; the global namespace,
		/// then the engine's, then any other).</summary>
		internal static Type FindType(string name)
		{
			Type found;
			if (s_typeCache.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = a.GetType(name, false);
				if (found != null)
				{
					break;
				}
			}
			if (found == null)
			{
				int best = int.MaxValue;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = a.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t == null || t.Name != name)
						{
							continue;
						}
						int rank = (typeof(Component).IsAssignableFrom(t) ? 0 : 3) + (t.Namespace == null ? 0 : t.Namespace == "UnityEngine" ? 1 : 2);
						if (rank < best)
						{
							best = rank;
							found = t;
						}
					}
				}
			}
			s_typeCache[name] = found;
			return found;
		}

		// ---- components and the life cycle ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component that can be added");
				return null;
			}
			if (type == typeof(Transform))
			{
				return go.m_transform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && needed != type && go.GetComponent(needed) == null)
					{
						AddComponent(go, needed);
					}
				}
			}
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.m_gameObject = go;
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try
			{
				ctor?.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e, go);
			}
			go.m_components.Add(c);
			c.OnAttached();
			if (c is MonoBehaviour mb && go.Live)
			{
				Activate(mb);
			}
			return c;
		}

		static void Bind(MonoBehaviour mb)
		{
			if (mb.m_hooksBound)
			{
				return;
			}
			mb.m_hooksBound = true;
			mb.m_update = Messages.Bind(mb, "Update");
			mb.m_lateUpdate = Messages.Bind(mb, "LateUpdate");
			mb.m_fixedUpdate = Messages.Bind(mb, "FixedUpdate");
		}

		/// <summary>The object became live: Awake once, then OnEnable if enabled; Start waits for the next frame.</summary>
		internal static void Activate(MonoBehaviour mb)
		{
			Bind(mb);
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Call(mb, "Awake", null, false);
			}
			if (mb.m_destroyed || !mb.m_gameObject.Live)
			{
				return;
			}
			if (mb.m_enabled && !mb.m_enabledSeen)
			{
				mb.m_enabledSeen = true;
				Messages.Call(mb, "OnEnable", null, false);
				QueueStart(mb);
			}
		}

		static void QueueStart(MonoBehaviour mb)
		{
			if (!mb.m_started && !mb.m_startQueued)
			{
				mb.m_startQueued = true;
				s_pendingStart.Add(mb);
			}
		}

		/// <summary>The object stopped being live: OnDisable, and its coroutines end.</summary>
		internal static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.m_enabledSeen)
			{
				mb.m_enabledSeen = false;
				Messages.Call(mb, "OnDisable", null, false);
			}
			if (stopCoroutines)
			{
				StopCoroutines(mb, c => true);
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_destroyed || mb.m_gameObject == null || !mb.m_gameObject.Live || !mb.m_awoken)
			{
				return;
			}
			if (mb.m_enabled)
			{
				Activate(mb);
			}
			else
			{
				Deactivate(mb, false);
			}
		}

		/// <summary>Brings the life cycle of the object and all below it in line with whether each is live now.</summary>
		internal static void RefreshActivation(GameObject root)
		{
			foreach (Transform t in root.m_transform.AllInTree())
			{
				GameObject go = t.m_gameObject;
				bool live = go.Live;
				if (live == go.m_activeSeen)
				{
					continue;
				}
				go.m_activeSeen = live;
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.m_destroyed)
					{
						if (live)
						{
							Activate(mb);
						}
						else
						{
							Deactivate(mb, true);
						}
					}
				}
			}
		}

		/// <summary>A template put under a live object becomes part of the scene.</summary>
		internal static void MakeLive(GameObject go)
		{
			foreach (Transform t in go.m_transform.AllInTree())
			{
				if (t.m_gameObject.m_template)
				{
					t.m_gameObject.m_template = false;
					Register(t.m_gameObject);
				}
			}
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 100 && s_pendingStart.Count > 0; guard++)
			{
				MonoBehaviour[] batch = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				bool any = false;
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.m_destroyed || mb.m_started)
					{
						mb.m_startQueued = false;
						continue;
					}
					if (!mb.m_enabled || !mb.m_gameObject.Live)
					{
						s_pendingStart.Add(mb);
						continue;
					}
					mb.m_startQueued = false;
					mb.m_started = true;
					any = true;
					Messages.Call(mb, "Start", null, false);
				}
				if (!any)
				{
					break;
				}
			}
		}

		static void CallAll(Func<MonoBehaviour, Action> pick)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || !go.m_activeSeen)
				{
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is MonoBehaviour mb && mb.m_started && mb.m_enabled && mb.m_enabledSeen && !mb.m_destroyed)
					{
						Action a = pick(mb);
						if (a != null)
						{
							try
							{
								a();
							}
							catch (Exception e)
							{
								Report(e, mb);
							}
						}
					}
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.m_gameObject != null ? owner.m_gameObject.name : "") + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			c.m_methodName = methodName;
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner == (object)owner && which(c))
				{
					Finish(c);
				}
			}
		}

		static void Finish(Coroutine c)
		{
			if (c.m_done)
			{
				return;
			}
			c.m_done = true;
			c.m_stack.Clear();
			s_coroutines.Remove(c);
			foreach (Coroutine waiting in s_coroutines.ToArray())
			{
				if (waiting.m_wait == Coroutine.Wait.Coroutine && waiting.m_waitOn == c && !waiting.m_done)
				{
					waiting.m_waitOn = null;
					Advance(waiting);
				}
			}
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				if (c.m_stack.Count == 0)
				{
					Finish(c);
					return;
				}
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e, c.m_owner);
					Finish(c);
					return;
				}
				if (c.m_done)
				{
					return;
				}
				if (!more)
				{
					c.m_stack.Pop();
					continue;
				}
				object y = top.Current;
				c.m_frame = s_frameCount;
				if (y == null)
				{
					c.m_wait = Coroutine.Wait.NextFrame;
					return;
				}
				if (y is WaitForSeconds w)
				{
					c.m_wait = Coroutine.Wait.Seconds;
					c.m_until = s_time + w.m_Seconds - 1E-06;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					c.m_wait = Coroutine.Wait.EndOfFrame;
					return;
				}
				if (y is WaitForFixedUpdate)
				{
					c.m_wait = Coroutine.Wait.FixedUpdate;
					return;
				}
				if (y is Coroutine other)
				{
					if (other.m_done)
					{
						continue;
					}
					c.m_wait = Coroutine.Wait.Coroutine;
					c.m_waitOn = other;
					return;
				}
				if (y is AsyncOperation op)
				{
					c.m_wait = Coroutine.Wait.Operation;
					c.m_operation = op;
					return;
				}
				if (y is IEnumerator nested)
				{
					c.m_stack.Push(nested);
					continue;
				}
				c.m_wait = Coroutine.Wait.NextFrame;
				return;
			}
		}

		static void ResumeCoroutines(Coroutine.Wait phase)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done)
				{
					continue;
				}
				bool ready;
				switch (c.m_wait)
				{
					case Coroutine.Wait.NextFrame:
						ready = phase == Coroutine.Wait.NextFrame && c.m_frame < s_frameCount;
						break;
					case Coroutine.Wait.Seconds:
						ready = phase == Coroutine.Wait.NextFrame && s_time >= c.m_until && c.m_frame < s_frameCount;
						break;
					case Coroutine.Wait.Operation:
						ready = phase == Coroutine.Wait.NextFrame && c.m_operation.isDone;
						break;
					case Coroutine.Wait.EndOfFrame:
						ready = phase == Coroutine.Wait.EndOfFrame;
						break;
					case Coroutine.Wait.FixedUpdate:
						ready = phase == Coroutine.Wait.FixedUpdate && c.m_frame < s_frameCount;
						break;
					default:
						ready = false;
						break;
				}
				if (ready)
				{
					Advance(c);
				}
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string name, float time, float repeat)
		{
			s_invokes.Add(new InvokeEntry { target = target, name = name, due = s_time + time - 1E-06, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string name)
		{
			s_invokes.RemoveAll(e => e.target == (object)target && (name == null || e.name == name));
		}

		internal static bool IsInvoking(MonoBehaviour target, string name)
		{
			return s_invokes.Exists(e => e.target == (object)target && (name == null || e.name == name));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e))
				{
					continue;
				}
				if (e.target.m_destroyed)
				{
					s_invokes.Remove(e);
					continue;
				}
				if (s_time < e.due)
				{
					continue;
				}
				if (e.repeat > 0f)
				{
					e.due += e.repeat;
				}
				else
				{
					s_invokes.Remove(e);
				}
				Messages.Call(e.target, e.name, null, false);
			}
		}

		// ---- outside work (HTTP) finishing through the loop ----

		/// <summary>Work (a web request) that the next frame waits for, so that it finishes within the frame loop.</summary>
		internal static void AddPending(Task task)
		{
			lock (s_pendingTasks)
			{
				s_pendingTasks.Add(task);
			}
		}

		static void WaitForTasks()
		{
			Task[] tasks;
			lock (s_pendingTasks)
			{
				tasks = s_pendingTasks.ToArray();
				s_pendingTasks.Clear();
			}
			foreach (Task t in tasks)
			{
				try
				{
					t.Wait(TimeSpan.FromSeconds(120));
				}
				catch (Exception)
				{
					// The request keeps its own error.
				}
			}
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f)
			{
				s_delayedDestroy.Add(new KeyValuePair<Object, double>(obj, s_time + t - 1E-06));
			}
			else if (!s_destroyQueue.Contains(obj))
			{
				s_destroyQueue.Add(obj);
			}
		}

		static void ProcessDestroys()
		{
			for (int i = s_delayedDestroy.Count - 1; i >= 0; i--)
			{
				if (s_time >= s_delayedDestroy[i].Value)
				{
					ScheduleDestroy(s_delayedDestroy[i].Key, 0f);
					s_delayedDestroy.RemoveAt(i);
				}
			}
			for (int guard = 0; guard < 100 && s_destroyQueue.Count > 0; guard++)
			{
				Object[] batch = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				List<Transform> tree = go.m_transform.AllInTree();
				foreach (Transform t in tree)
				{
					foreach (Component c in t.m_gameObject.m_components.ToArray())
					{
						if (c is MonoBehaviour mb && !mb.m_destroyed)
						{
							Deactivate(mb, true);
						}
					}
					t.m_gameObject.m_activeSeen = false;
				}
				for (int i = tree.Count - 1; i >= 0; i--)
				{
					GameObject g = tree[i].m_gameObject;
					foreach (Component c in g.m_components.ToArray())
					{
						DestroyComponent(c);
					}
					g.DestroyInternal();
					s_objects.Remove(g);
				}
				if (go.m_transform.m_parent != null)
				{
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
				}
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
				return;
			}
			if (obj is Component comp)
			{
				DestroyComponent(comp);
				if (comp.m_gameObject != null)
				{
					comp.m_gameObject.m_components.Remove(comp);
				}
				return;
			}
			if (obj is ScriptableObject so)
			{
				Messages.Call(so, "OnDisable", null, false);
				Messages.Call(so, "OnDestroy", null, false);
			}
			obj.DestroyInternal();
			s_loose.Remove(obj);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			if (c is MonoBehaviour mb)
			{
				Deactivate(mb, true);
				CancelInvoke(mb, null);
				if (mb.m_awoken)
				{
					Messages.Call(mb, "OnDestroy", null, false);
				}
			}
			c.DestroyInternal();
		}
	}
}
