/*
 * Links XML operation parsing to undo handling. ElementTable keeps a process-wide dictionary from
 * reader name to IOperationReader, filled by Register and returned by GetTable only once InitState
 * has reached 1. OperationReader builds the parser for an op element. ChangeArgs carries an edit
 * and two flags to event handlers. ChangeSnapshot wraps one IPatchStep as an IUndoable that
 * replays or reverses it under a marker chosen by its flags, and it never merges with other
 * entries.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Unit = Microsoft.FSharp.Core.Unit;
using NetClass = System.Object;
namespace App.Contracts
{
	[Serializable()]
	public class ElementTable
	{
		/// <summary>
		/// Static and shared by all callers, keyed by IOperationReader.Name(), with one reader per
		/// name.
		/// </summary>
		internal static Dictionary<string, IOperationReader> Table;
		internal static int InitState;
		public static Dictionary<string, IOperationReader> GetTable()
		{
			// The volatile read sees a value published by another thread. While InitState is below
			// 1, FailStaticInit raises an error instead of returning the table.
			if (System.Threading.Volatile.Read(ref InitState) < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
			}
			return Table;
		}
		/// <summary>
		/// Makes the reader known under its name, so an op element naming it is read by it.
		/// </summary>
		public static void Register(IOperationReader reader)
		{
			// Indexer assignment replaces any reader already held under the same name, so the last
			// registration wins.
			Table[reader.Name()] = reader;
		}
		static ElementTable()
		{
			// Accessing a static field of ConfigReaders makes the runtime run that type's
			// initialization first.
			global::XmlParsing.ConfigReaders.InitGuard = 0;
			int i = global::XmlParsing.ConfigReaders.InitGuard;
		}
	}
	[Serializable()]
	public class OperationReader
	{
		public static FSharpFunc<XmlReader, ParseResult<IOperationWriter>> CreateReader()
		{
			// Matches an element named op and reads its content through
			// NameElementReader.Instance, wrapped by XmlDefaults.Default.Delay.
			return global::XmlParsing.XmlParser.Element<IOperationWriter>("op", global::XmlParsing.XmlDefaults.Default.Delay<IOperationWriter>(XmlParsing.ConfigReaders.NameElementReader.Instance));
		}
	}
	[Serializable()]
	public class ChangeArgs : EventArgs
	{
		internal bool succeeded;
		internal IOperationSource action;
		internal bool cancelled;
		/// <summary>
		/// The edit, whether it opens the outermost compound edit and whether it closes it.
		/// </summary>
		public ChangeArgs(IOperationSource action, bool first, bool last)
		{
			this.action = action;
			// The first flag goes into succeeded and the last flag into cancelled. GetSucceeded
			// therefore reports whether the edit opens the compound edit, and GetCancelled reports
			// whether it closes it.
			this.succeeded = first;
			this.cancelled = last;
		}
		public IOperationSource Source
		{
			get
			{
				return action;
			}
		}
		public IOperationSource GetAction()
		{
			return action;
		}
		public bool GetSucceeded()
		{
			return succeeded;
		}
		public bool GetCancelled()
		{
			return cancelled;
		}
	}
	[Serializable()]
	public class ChangeSnapshot : IDisposable, IUndoable
	{
		internal bool HasUndo;
		internal IPatchStep Stack;
		internal bool HasRedo;
		/// <summary>
		/// The step of an edit, and whether it was recorded outside any scope (redone and undone
		/// with the primary marker) or outside the default scope (with the secondary marker).
		/// </summary>
		public ChangeSnapshot(IPatchStep stack, bool ready, bool complete)
		{
			this.Stack = stack;
			this.HasRedo = ready;
			this.HasUndo = complete;
		}
		public IPatchStep GetStack()
		{
			return Stack;
		}
		public bool IsUndoable()
		{
			return true;
		}
		public bool IsRedoable()
		{
			return true;
		}
		/// <summary>
		/// HasRedo is tested first, so when both flags are set the primary marker wins; with
		/// neither set, nothing runs. Undo calls the step's Execute, and Redo calls the step's
		/// Undo, both with ElementMode.Positive.
		/// </summary>
		public void Undo()
		{
			if (this.HasRedo)
			{
				Stack.Execute(Marker.Primary, ElementMode.Positive);
				return;
			}
			if (this.HasUndo)
			{
				Stack.Execute(Marker.Secondary, ElementMode.Positive);
				return;
			}
		}
		public void Redo()
		{
			if (this.HasRedo)
			{
				Stack.Undo(Marker.Primary, ElementMode.Positive);
				return;
			}
			if (this.HasUndo)
			{
				Stack.Undo(Marker.Secondary, ElementMode.Positive);
				return;
			}
		}
		/// <summary>
		/// Always false, so this entry is never combined with a neighbour. The UnsupportedUndo and
		/// UnsupportedRedo methods and the With members fail with "Not Supported Operation".
		/// </summary>
		public bool CanUndoWith(IUndoable other)
		{
			return false;
		}
		public bool CanRedoWith(IUndoable other)
		{
			return false;
		}
		public TResult UnsupportedUndo<TResult>(IUndoable other)
		{
			return PrintfModule.PrintFormatToStringThenFail<TResult, TResult>(new Microsoft.FSharp.Core.PrintfFormat<TResult, Unit, string, TResult, Unit>("Not Supported Operation"));
		}
		public TResult UnsupportedRedo<TResult>(IUndoable other)
		{
			return PrintfModule.PrintFormatToStringThenFail<TResult, TResult>(new Microsoft.FSharp.Core.PrintfFormat<TResult, Unit, string, TResult, Unit>("Not Supported Operation"));
		}
		/// <summary>
		/// These answers come straight from the wrapped step's IsEmpty, IsActive and IsCompound.
		/// </summary>
		public bool GetCanUndo()
		{
			return Stack.IsEmpty;
		}
		public bool CanUndoStack()
		{
			return Stack.IsActive;
		}
		public bool CanRedoStack()
		{
			return Stack.IsCompound;
		}
		public string Description()
		{
			return "The Undoable Operation";
		}
		public int GetSize()
		{
			return Stack.Weight;
		}
		/// <summary>
		/// Discard and IDisposable.Dispose both dispose the wrapped step.
		/// </summary>
		public void Discard()
		{
			Stack.Dispose();
		}
		public override string ToString()
		{
			return "OperationAction { " + Stack.ToString() + " }";
		}
		bool IUndoable.IsUndoable()
		{
			return true;
		}
		bool IUndoable.IsRedoable()
		{
			return true;
		}
		void IUndoable.Undo()
		{
			this.Undo();
		}
		void IUndoable.Redo()
		{
			this.Redo();
		}
		bool IUndoable.CanUndoWith(IUndoable other)
		{
			return false;
		}
		bool IUndoable.CanRedoWith(IUndoable other)
		{
			return false;
		}
		void IUndoable.UndoWith(IUndoable other)
		{
			PrintfModule.PrintFormatToStringThenFail<Unit, Unit>(new Microsoft.FSharp.Core.PrintfFormat<Unit, Unit, string, Unit, Unit>("Not Supported Operation"));
		}
		void IUndoable.RedoWith(IUndoable other)
		{
			PrintfModule.PrintFormatToStringThenFail<Unit, Unit>(new Microsoft.FSharp.Core.PrintfFormat<Unit, Unit, string, Unit, Unit>("Not Supported Operation"));
		}
		bool IUndoable.GetCanUndo()
		{
			return Stack.IsEmpty;
		}
		bool IUndoable.CanUndoStack()
		{
			return Stack.IsActive;
		}
		bool IUndoable.CanRedoStack()
		{
			return Stack.IsCompound;
		}
		string IUndoable.Description()
		{
			return "The Undoable Operation";
		}
		void IDisposable.Dispose()
		{
			Stack.Dispose();
		}
	}
}
