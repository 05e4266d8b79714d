/*
 * Declares an activatable control with IsActive, Activate and Deactivate, plus Started, Stopped,
 * Paused, Resumed and Closed notifications that are subscribed through Add/Remove pairs taking a
 * plain EventHandler.
 */
using System;

namespace App.Tree
{
	/// <summary>
	/// A control that can be activated and notifies about its run state.
	/// </summary>
	public interface IPlotControl
	{
		bool IsActive();

		void Activate();

		void Deactivate();

		void AddStarted(EventHandler handler);

		void RemoveStarted(EventHandler handler);

		void AddStopped(EventHandler handler);

		void RemoveStopped(EventHandler handler);

		void AddPaused(EventHandler handler);

		void RemovePaused(EventHandler handler);

		void AddResumed(EventHandler handler);

		void RemoveResumed(EventHandler handler);

		void AddClosed(EventHandler handler);

		void RemoveClosed(EventHandler handler);

		/// <summary>
		/// These Raise methods let callers outside the implementation fire Started, Stopped, Paused
		/// and Resumed; Closed has an Add/Remove pair but no Raise method in this contract.
		/// </summary>
		void RaiseStarted(EventArgs e);

		void RaiseStopped(EventArgs e);

		void RaisePaused(EventArgs e);

		void RaiseResumed(EventArgs e);
	}
}
