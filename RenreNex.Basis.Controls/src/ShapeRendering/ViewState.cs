using System.Collections;
using System.Collections.Generic;

namespace ShapeRendering
{
	/// <summary>
	/// The state of the edits of a view: its values by key and the log of the keys changed since
	/// the state was taken.
	/// </summary>
	public class ViewState
	{
		private readonly Hashtable values = new Hashtable();
		private readonly List<object> changeLog = new List<object>();

		/// <summary>
		/// A state with the same values and an empty log.
		/// </summary>
		public ViewState Clone()
		{
			ViewState copy = new ViewState();
			foreach (DictionaryEntry entry in values)
			{
				copy.values[entry.Key] = entry.Value;
			}
			return copy;
		}

		public object GetValue(object key)
		{
			return values[key];
		}

		/// <summary>
		/// Sets a value; a different value is logged as a change.
		/// </summary>
		public void SetValue(object key, object value)
		{
			if (!values.ContainsKey(key) || !Equals(values[key], value))
			{
				values[key] = value;
				changeLog.Add(key);
			}
		}

		/// <summary>
		/// Whether a value changed since the state was taken, or since the log was cleared.
		/// </summary>
		public bool IsModified()
		{
			return changeLog.Count > 0;
		}

		public IList GetChangeLog()
		{
			return changeLog;
		}
	}
}
