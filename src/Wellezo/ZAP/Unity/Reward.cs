using System;

namespace Wellezo.ZAP.Unity
{
	/// <summary>
	/// A Reward represents a single piece of information given to each
	/// Rewarded when that Rewarded successfully completes.  This can
	/// represent something like a 3x multiplier, a free-spin, an animal that
	/// the user earns for watching the entire video, or anything that the
	/// advertiser decides.
	/// <para/>
	/// The information presented to the user is always described by an
	/// Reward with two strings, Reward.Type and Reward.Value.  The Value
	/// could be a simple string like "free spin" representing the Type.
	/// Alternatively, the Type might be an image (icon) which the user
	/// recognizes, combined with an amount associated with that icon in
	/// the value.
	/// <para/>
	/// You may choose to use or ignore this, but a simple message like
	/// "You have won a free spin" would only require the single Reward.
	/// </summary>
	/// 
	/// <remarks>
	/// Implementation: A single Reward may turn out to be more flexible
	/// than a string, since there are lots of potential use cases and we've
	/// only just discovered this one.
	/// </remarks>
	/// 
	public class Reward : IDisposable {
		/// <summary>
		/// A Reward built by this constructor keeps a Zero handle, so Type and Value both return
		/// null and Dispose does nothing.
		/// </summary>
		public Reward() {
		}

		/// <summary>
		/// A string containing the type of the Reward.  Depending on the Rewarded
		/// being played, this string may vary in what it displays to the user.
		/// For example, a flat value multiplier like "10x Experience" might be
		/// displayed to the user as free-form text.
		/// <para/>
		/// A more sophisticated Rewarded might display an image like a coin
		/// icon, in which case Type would contain the name of the coin icon
		/// used.
		/// <para/>
		/// In all cases, this simply returns the type provided by the
		/// Rewarded that you play.
		/// </summary>
		public String Type {
			get {
				// A Zero handle means there is no native reward to query, so null is returned
				// without calling into native code.
				return this.Handle == NativeInterface.NativeHandle.Zero ? null : NativeInterface.RewardType(this.Handle);
			}
		}

		/// <summary>
		/// A string containing the value of the Reward.  Depending on the
		/// Reward being played, this string may vary in what it displays to
		/// the user.  For example, a multiplier of 10x might return a Type of
		/// "bonus_experience" and a Value of "10x".  An advertiser who wants
		/// more control over the messaging and presentation to the user could
		/// simply set Value to "+100 experience" and Type to a simple
		/// "message", letting the client-side code do what it wants with that.
		/// <para/>
		/// In all cases, this simply returns the value provided by the Rewarded
		/// that you play.
		/// </summary>
		public String Value {
			get {
				return this.Handle == NativeInterface.NativeHandle.Zero ? null : NativeInterface.RewardValue(this.Handle);
			}
		}

		/// <summary>
		/// Only FindOrCreateReward sets a non-Zero handle. Rewards made any other way stay Zero.
		/// </summary>
		private NativeInterface.NativeHandle Handle =
		NativeInterface.NativeHandle.Zero;

		/// <summary>
		/// A weak-reference map of existing Reward objects.  The surface
		/// C++ implementation uses opaque NativeHandles.
		/// </summary>
		private static WeakReferenceMap<Reward> ExistingRewards =
			new WeakReferenceMap<Reward>();

		/// <summary>
		/// This is the shared instance returned for a Zero handle. Its handle is Zero, so disposing
		/// it never touches native memory.
		/// </summary>
		private static readonly Reward NoReward = new Reward();

		private bool disposed = false;

		/// <summary>
		/// Finalizer which will clean up memory if this object leaks.
		/// </summary>
		~Reward() {
			Dispose(false);
		}

		/// <summary>
		/// Delete the memory used by a Rewarded.  Deleting a Reward object does
		/// *NOT* respect RAII principles because the memory is not controlled by
		/// managed code, ergo, the existence of a C# Reward object does not mean
		/// the Reward object has not been culled.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Shared implementation of IDisposable.
		/// </summary>
		private void Dispose(bool disposing) {
			// Repeat calls return early, so DestroyReward runs at most once per object.
			if (disposed) return;
			if (disposing) {
				// Rewards without a native side have nothing to destroy. They return before
				// disposed is set, so a later call takes the same path.
				if (this.Handle == NativeInterface.NativeHandle.Zero) return;
				NativeInterface.DestroyReward(this.Handle);
				ExistingRewards.Remove(this.Handle);
			}
			disposed = true;
		}

		/// <summary>
		/// The same handle always maps to the same live Reward, so callers share one instance.
		/// Disposing it affects every holder.
		/// </summary>
		internal static Reward FindOrCreateReward(NativeInterface.NativeHandle handle) {
			// Every Zero handle maps to the single NoReward instance.
			if (handle == NativeInterface.NativeHandle.Zero) return Reward.NoReward;
			Reward result = Reward.ExistingRewards.Get(handle);
			if (result == null) {
				result = new Reward();
				result.Handle = handle;
				Reward.ExistingRewards.Add(handle, result);
			}
			return result;
		}

	} // end of class Reward

} // end of namespace Wellezo.ZAP.Unity
