using System;
using System.Resources;
using Core;
using App.Contexts;
using App.Events;

namespace RenreNex.Names.Parameters
{
	/// <summary>
	/// Walks two lists sorted by name in step, after dropping skipped parameters, and checks that
	/// every name appears once in each list with the same Changes reference.
	/// </summary>
	public class ParameterConsistencyCheck
	{
		private static readonly string duplicateName;
		private static readonly string undeclaredName;
		private static readonly string ambiguousName;
		private static readonly string unappliedName;

		/// <summary>
		/// Returns RecordKind.None when the lists agree and another kind on the first difference
		/// found. Both lists must also implement IRecordIndex and be sorted by Owner, or the cast
		/// or the lockstep walk fails.
		/// </summary>
		public static RecordKind Compare(IRecordIndex myNames, IRecordIndex yourNames)
		{
			// i1 and i2 only grow, so each pass either returns or moves both cursors, and the loop
			// ends after at most the length of the longer list.
			int i1 = 0;
			int i2 = 0;

			while (true) {

				// skip the ignored names

				while (i1 < myNames.Count && IsSkipped(myNames.GetIndexed(i1))) {
					i1++;
				}

				while (i2 < yourNames.Count && IsSkipped(yourNames.GetIndexed(i2))) {
					i2++;
				}

				// if all names are applied

				if (i1 == myNames.Count && i2 == yourNames.Count)
					return RecordKind.None;

				// if there is a name that is duplicated

				if (0 < i1 && i1 < myNames.Count && myNames.GetIndexed(i1 - 1).Owner() == myNames.GetIndexed(i1).Owner())
					return RecordKind.none;

				// A duplicate can only be seen after one step past it, because the previous entry
				// is compared with the current one. The first entry is never reported as a
				// duplicate.
				if (0 < i2 && i2 < yourNames.Count && yourNames.GetIndexed(i2 - 1).Owner() == yourNames.GetIndexed(i2).Owner())
					return RecordKind.none;

				// find the difference

				if (i1 >= myNames.Count || i2 >= yourNames.Count)
					return RecordKind.Simple;

				// the names must be the same

				if (myNames.GetIndexed(i1).Owner() != yourNames.GetIndexed(i2).Owner())
					return RecordKind.Simple;

				// the types values must be the same

				if (!ReferenceEquals(myNames.GetIndexed(i1).Changes(), yourNames.GetIndexed(i2).Changes()))
					return RecordKind.simple;

				// Names and Changes matched here, so both lists advance one position together.
				i1++;
				i2++;
			}
		}

		/// <summary>
		/// Same as the two-list Compare, except that every entry in either list named like myName
		/// must share myName's Changes reference. Such entries are consumed in bulk, so repeats of
		/// that name are never reported as duplicates.
		/// </summary>
		public static RecordKind Compare(IRecordNotifier myName, IRecordIndex myNames, IRecordIndex yourNames)
		{
			int i1 = 0;
			int i2 = 0;

			while (true) {

				// skip the ignored names

				while (i1 < myNames.Count && IsSkipped(myNames.GetIndexed(i1))) {
					i1++;
				}

				while (i2 < yourNames.Count && IsSkipped(yourNames.GetIndexed(i2))) {
					i2++;
				}

				// the names equal to the specified one must have its type

				while (i1 < myNames.Count && myNames.GetIndexed(i1).Owner() == myName.Owner()) {
					// The post-increment advances i1 even when this check returns, but the cursor
					// is not used after a return.
					if (!ReferenceEquals(myNames.GetIndexed(i1++).Changes(), myName.Changes()))
						return RecordKind.simple;
				}

				while (i2 < yourNames.Count && yourNames.GetIndexed(i2).Owner() == myName.Owner()) {
					if (!ReferenceEquals(yourNames.GetIndexed(i2++).Changes(), myName.Changes()))
						return RecordKind.simple;
				}

				// if all names are applied

				if (i1 == myNames.Count && i2 == yourNames.Count)
					return RecordKind.None;

				// if there is a name that is duplicated

				if (0 < i1 && i1 < myNames.Count && myNames.GetIndexed(i1 - 1).Owner() == myNames.GetIndexed(i1).Owner())
					return RecordKind.none;

				if (0 < i2 && i2 < yourNames.Count && yourNames.GetIndexed(i2 - 1).Owner() == yourNames.GetIndexed(i2).Owner())
					return RecordKind.none;

				// find the difference

				if (i1 >= myNames.Count || i2 >= yourNames.Count)
					return RecordKind.Simple;

				// the names must be the same

				if (myNames.GetIndexed(i1).Owner() != yourNames.GetIndexed(i2).Owner())
					return RecordKind.Simple;

				// the types values must be the same

				if (!ReferenceEquals(myNames.GetIndexed(i1).Changes(), yourNames.GetIndexed(i2).Changes()))
					return RecordKind.simple;

				i1++;
				i2++;
			}
		}

		/// <summary>
		/// Same walk as Compare, but returns a readable message for the first difference, or null
		/// when the lists agree. Entries that appear only in yourNames are reported as undeclared,
		/// and entries that appear only in myNames as unapplied.
		/// </summary>
		public static string Describe(IRecordIndex myNames, IRecordIndex yourNames)
		{
			int i1 = 0;
			int i2 = 0;

			while (true) {

				// skip the ignored names

				while (i1 < myNames.Count && IsSkipped(myNames.GetIndexed(i1))) {
					i1++;
				}

				while (i2 < yourNames.Count && IsSkipped(yourNames.GetIndexed(i2))) {
					i2++;
				}

				// if all names are applied

				if (i1 == myNames.Count && i2 == yourNames.Count)
					return null;

				// if there is a name that is duplicated

				if (0 < i1 && i1 < myNames.Count && myNames.GetIndexed(i1 - 1).Owner() == myNames.GetIndexed(i1).Owner())
					return GetErrorMessage(duplicateName, myNames.GetIndexed(i1));

				// Duplicates are checked before the end-of-list and ordering tests. Otherwise a
				// repeated name would be reported as undeclared or unapplied.
				if (0 < i2 && i2 < yourNames.Count && yourNames.GetIndexed(i2 - 1).Owner() == yourNames.GetIndexed(i2).Owner())
					return GetErrorMessage(duplicateName, yourNames.GetIndexed(i2));

				// one of the lists is over

				if (i1 == myNames.Count)
					return GetErrorMessage(undeclaredName, yourNames.GetIndexed(i2));

				// Both lists cannot be at their end here, because that case already returned null
				// above.
				if (i2 == yourNames.Count)
					return GetErrorMessage(unappliedName, myNames.GetIndexed(i1));

				// names are not the same

				if (myNames.GetIndexed(i1).Owner() < yourNames.GetIndexed(i2).Owner())
					return GetErrorMessage(unappliedName, myNames.GetIndexed(i1));

				// Because both lists are sorted, the smaller current name is missing from the
				// other list. Only that entry is reported, and its cursor is not advanced.
				if (myNames.GetIndexed(i1).Owner() > yourNames.GetIndexed(i2).Owner())
					return GetErrorMessage(undeclaredName, yourNames.GetIndexed(i2));

				// names are the same, but have different types

				if (!ReferenceEquals(myNames.GetIndexed(i1).Changes(), yourNames.GetIndexed(i2).Changes()))
					return GetErrorMessage(ambiguousName, yourNames.GetIndexed(i2));

				// Names and Changes matched here, so both lists advance one position together.
				i1++;
				i2++;
			}
		}

		/// <summary>
		/// Message-returning variant of the three-argument Compare. A mismatch for the exempt name
		/// is reported as ambiguous and names myName itself, not the list entry.
		/// </summary>
		public static string Describe(IRecordNotifier myName, IRecordIndex myNames, IRecordIndex yourNames)
		{
			int i1 = 0;
			int i2 = 0;

			while (true) {

				// skip the ignored names

				while (i1 < myNames.Count && IsSkipped(myNames.GetIndexed(i1))) {
					i1++;
				}

				while (i2 < yourNames.Count && IsSkipped(yourNames.GetIndexed(i2))) {
					i2++;
				}

				// the names equal to the specified one must have its type

				while (i1 < myNames.Count && myNames.GetIndexed(i1).Owner() == myName.Owner()) {
					if (!ReferenceEquals(myNames.GetIndexed(i1++).Changes(), myName.Changes()))
						return GetErrorMessage(ambiguousName, myName);
				}

				while (i2 < yourNames.Count && yourNames.GetIndexed(i2).Owner() == myName.Owner()) {
					if (!ReferenceEquals(yourNames.GetIndexed(i2++).Changes(), myName.Changes()))
						return GetErrorMessage(ambiguousName, myName);
				}

				// if all names are applied

				if (i1 == myNames.Count && i2 == yourNames.Count)
					return null;

				// if there is a name that is duplicated

				if (0 < i1 && i1 < myNames.Count && myNames.GetIndexed(i1 - 1).Owner() == myNames.GetIndexed(i1).Owner())
					return GetErrorMessage(duplicateName, myNames.GetIndexed(i1));

				// Duplicates are checked before the end-of-list and ordering tests, for the same
				// reason as in the two-list Describe.
				if (0 < i2 && i2 < yourNames.Count && yourNames.GetIndexed(i2 - 1).Owner() == yourNames.GetIndexed(i2).Owner())
					return GetErrorMessage(duplicateName, yourNames.GetIndexed(i2));

				// one of the lists is over

				if (i1 == myNames.Count)
					return GetErrorMessage(undeclaredName, yourNames.GetIndexed(i2));

				if (i2 == yourNames.Count)
					return GetErrorMessage(unappliedName, myNames.GetIndexed(i1));

				// names are not the same

				if (myNames.GetIndexed(i1).Owner() < yourNames.GetIndexed(i2).Owner())
					return GetErrorMessage(unappliedName, myNames.GetIndexed(i1));

				if (myNames.GetIndexed(i1).Owner() > yourNames.GetIndexed(i2).Owner())
					return GetErrorMessage(undeclaredName, yourNames.GetIndexed(i2));

				// names are the same, but have different types

				if (!ReferenceEquals(myNames.GetIndexed(i1).Changes(), yourNames.GetIndexed(i2).Changes()))
					return GetErrorMessage(ambiguousName, yourNames.GetIndexed(i2));

				// Names and Changes matched here, so both lists advance one position together.
				i1++;
				i2++;
			}
		}

		// Tells whether the parameter is skipped by the check.

		private static bool IsSkipped(IRecordNotifier parameter)
		{
			// Only parameters that implement IIndexSource and report IsActive are left out of the
			// comparison.
			return parameter is IIndexSource && ((IIndexSource)parameter).IsActive();
		}

		// Returns a string message.

		private static string GetErrorMessage(string format, IRecordNotifier parameter)
		{
			// Only the literal "{0}" is replaced, so the resource strings may contain other braces
			// without breaking string formatting.
			return format.Replace("{0}", VersionedName.SafeDisplay(parameter.Owner()));
		}

		static ParameterConsistencyCheck()
		{
			// The messages are loaded once per type. A missing resource key leaves the field null,
			// and GetErrorMessage would then throw.
			ResourceManager parameterResources = new ResourceManager(typeof(ParameterConsistencyCheck));

			duplicateName = parameterResources.GetString("duplicateName");
			undeclaredName = parameterResources.GetString("undeclaredName");
			unappliedName = parameterResources.GetString("unappliedName");
			ambiguousName = parameterResources.GetString("ambiguousName");
		}

	}
}
