using System.Collections.Generic;
using System;

namespace BRIREVAN.Events
{
	/// <summary>
	/// Event manager based on c# delegates. 
	/// </summary>
	public class EventManager
	{
		/// <summary>
		/// The event delegate : each event will have its list of listeners added to this delegate.
		/// </summary>
		/// <param name="evt">The event.</param>
		private delegate void EventDelegate(Event evt);

		//Encapsulate a 'T' inside an EventDelegate.
		//A delegate instance is an Object of the Delegate class or one of its derived class. 
		//Only EventDelegate can be used inside the delegates variable, hence the name of the 
		//'encapsulating' delegate.
		//We do that so that we can use 'custom delegates' inside our framework transparently for the user.
		//(e.g. user can call a function with signature void (YesOrNoEvent) as a listener)
		//This is where the 'conversion' happens.
		/// <summary>
		/// The 'generic' delegate type. The user has to provide a delegate wth this type 
		/// in order to register a new listener.
		/// It turns out that this EventDelegate<T> is a wrapper for the EventDelegate.
		/// </summary>
		/// <param name="evt">The event.</param>
		/// <typeparam name="T">The 1st type parameter. Will be an Event.</typeparam>
		public delegate void EventDelegate<T> (T evt) where T : Event;

		/// <summary>
		/// Dictionnary between an event type and the delegates used to reference its listeners.
		/// </summary>
		private Dictionary<Type, EventDelegate> delegates = new Dictionary<Type, EventDelegate>();

		/// <summary>
		/// Used to be able to retrieve the 'wrapper' (useful when removing a listener).
		/// </summary>
		private Dictionary<System.Delegate, EventDelegate> delegateLookup = new Dictionary<System.Delegate, EventDelegate>();

		/// <summary>
		/// Make sure there is a Singleton.
		/// </summary>
		private static EventManager instance = null;

		//---------------------------------

		// PROPERTIES


		/// <summary>
		/// Singleton approach.
		/// </summary>
		/// <value>The instance.</value>
		public static EventManager Instance
		{
			get 
			{
				if(instance == null)
				{
					// Created on first use and never reset, so listeners outlive scene changes
					// unless they are removed.
					instance = new EventManager ();
				}
				return instance;
			}
		}

		//--------------------------------

		// GENERIC "PUBLIC" METHODS

		/// <summary>
		/// Adds the listener.
		/// </summary>
		/// <param name="del">Del.</param>
		/// <typeparam name="T">The 1st type parameter. (a specific event type).</typeparam>
		public void AddListener<T>(EventDelegate<T> del) where T : Event
		{
			// Early-out if we've already registered this delegate
			// If not, we will add it.
			if (delegateLookup.ContainsKey(del))
				return;

			// Create a new non-generic delegate which calls our generic one.
			// This is the delegate we actually invoke (nb : EventDelegate is the type of the delegate).
			// This is the kind of trick that needs to be used to uncouple user code from the internal delegates 
			// used inside the event manager.    
			// This is in fact the (delegate) conversion that was talked about previously. 
			EventDelegate internalDelegate = (e) => del((T)e); 
			// Keyed by the user delegate. Delegates compare by target and method, so the same
			// method on the same object is registered only once, across all event types.
			delegateLookup[del] = internalDelegate;

			EventDelegate tempDel;
			// If we already have it, just put it in the multi-cast delegate.
			if (delegates.TryGetValue(typeof(T), out tempDel)) // nb : T is a type.
			{
				// += builds a new multicast delegate, so the result has to be stored back in the
				// dictionary.
				delegates[typeof(T)] = tempDel += internalDelegate;
			}
			else
			{
				// Otherwise put it in the dictionnary.
				delegates[typeof(T)] = internalDelegate;
			}
		}


		/// <summary>
		/// Removes the listener.
		/// </summary>
		/// <param name="del">The delegate to remove.</param>
		/// <typeparam name="T">The 1st type parameter. (a specific event type).</typeparam>
		public void RemoveListener<T>(EventDelegate<T> del) where T : Event
		{
			// Removing a delegate that was never added does nothing.
			EventDelegate internalDelegate;
			// Retrieve the internal delegate.
			if (delegateLookup.TryGetValue(del, out internalDelegate))
			{
				EventDelegate tempDel;
				// If I have it remove it from  the multicast delegate.
				if (delegates.TryGetValue(typeof(T), out tempDel))
				{
					// -= yields null once the last listener is gone, and the check below relies on
					// that.
					tempDel -= internalDelegate;
					// If the multicast delegate is empty, 
					// remove it from the dictionnay to avoid further (useless) call to Raise function.
					if (tempDel == null)
					{
						delegates.Remove(typeof(T));
					}
					else
					{
						// Delegates are immutable, so the reduced delegate has to be written back.
						delegates[typeof(T)] = tempDel;
					}
				}
				// In any case, remove it from the dictionnary whch maps userDelegates and internal ones.
				delegateLookup.Remove(del);
			}
		}

		//delegate Lookup count
		/// <summary>
		/// Gets the delegate lookup count. Useful for debugging purpose.
		/// </summary>
		/// <value>The delegate lookup count.</value>
		public int DelegateLookupCount
		{
			get { return delegateLookup.Count;  }
		}

		/// <summary>
		/// Dispatch uses the exact runtime type, so listeners of a base event type are not called
		/// for subclasses. An event with no listeners is dropped.
		/// </summary>
		public void Raise(Event e)
		{
			EventDelegate del;
			if (delegates.TryGetValue(e.GetType(), out del))
			{
				// Listeners run synchronously in the order they were added, and an exception in
				// one skips the rest. Adding or removing listeners during dispatch only affects
				// the next Raise.
				del.Invoke(e);
			}
		}
	}
}
