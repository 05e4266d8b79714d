using System;

namespace Bindings
{
	/// <summary>
	/// A source of a status: its text and the changes of it.
	/// </summary>
	public interface IStatusSource
	{
		string A();

		IObservable<EventArgs> a();
	}
}
