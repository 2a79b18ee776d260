using System;
using System.Collections.Generic;

namespace Wellezo.ZAP.Unity
{
	/// <summary>
	/// Implements a map of native NativeHandle objects to managed objects
	/// For caching the managed object for a native object.
	/// </summary>
	/// <typeparam name="AdType">The object type that is native wrapping</typeparam>
	internal class WeakReferenceMap<AdType> where AdType : class
	{
		/// <summary>
		/// Values are held weakly, so an entry does not keep its object alive. Entries whose
		/// objects were collected stay in the dictionary until Remove is called.
		/// </summary>
		private Dictionary<NativeInterface.NativeHandle, WeakReference> dictionary =
			new Dictionary<NativeInterface.NativeHandle, WeakReference>();

		internal void Add(NativeInterface.NativeHandle key, AdType reference) {
			// A Zero handle is never stored. Adding a handle that is already present throws
			// ArgumentException from Dictionary.Add.
			if (key != NativeInterface.NativeHandle.Zero) {
				this.dictionary.Add(key, new WeakReference(reference));
			}
		}

		internal AdType Get(NativeInterface.NativeHandle key) {
			WeakReference weakReference;
			// This returns null both for unknown keys and for objects that have already been
			// collected.
			if (this.dictionary.TryGetValue(key, out weakReference) && weakReference.IsAlive) {
				return weakReference.Target as AdType;
			}
			return null;
		}

		internal void Remove(NativeInterface.NativeHandle key) {
			this.dictionary.Remove(key);
		}

	} // end of class WeakReferenceMap<AdType>

} // end of namespace Wellezo.ZAP.Unity
