using System;

namespace Solid.State
{
	/// <summary>
    /// Represents a single State of the Solid Framework.
    /// </summary>
	public interface ISolidState
	{
		/// <summary>
		/// Notifies the state that it is being entered from stored data.
		/// </summary>
		/// <param name="context">
		/// The contextual information for the transition.
		/// </param>
		void EnteringFromStorage(object context);

		/// <summary>
		/// Notifies the state that a transition is about to occur. 
		/// </summary>
		/// <param name="context"> 
		/// The contextual information for the transition.
		/// </param>
		void Entering(object context);

		/// <summary>
		/// Notifies the state a transition is occurring.
		/// </summary>
		/// <param name="context">
		/// The contextual information for the transition. 
		/// </param>
		void Exiting(object context);
	}

	/// <summary>
	/// Resolver that maps between state interfaces and their implementations.
	/// </summary>
	public interface IStateResolver
	{
		/// <summary>
		/// Returns the instance for the provided type.
		/// </summary>
		/// <param name="stateType">
		/// The type to return the instance of.
		///  </param>
		/// <returns> The instance for the provided type. </returns>
		ISolidState ResolveState(Type stateType);
	}

	/// <summary>
	/// Handler for the transition event. The TransitionedEventArgs argument carries the details of
	/// the transition.
	/// </summary>
	public delegate void TransitionedEventHandler(object sender, TransitionedEventArgs e);
}
