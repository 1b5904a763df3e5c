namespace BRIREVAN.Events
{
	/// <summary>
	/// Base class for an event. We'll inherit from this class each time we need a new event.
	/// TIP : To make your code cleaner, an idea is to put all the different event classes into one script.
	/// </summary>
	public class Event
	{
	}
}
