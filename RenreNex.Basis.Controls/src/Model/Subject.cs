namespace Model
{
	/// <summary>
	/// It represents the subject of the recording and selection commands.
	/// </summary>
	public abstract class Subject
	{
		/// <summary>
		/// Execute the subject.
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// Indicates whether the specified subject matches the current one.
		/// </summary>
		/// <param name="other">The subject to compare.</param>
		/// <returns>True if the subjects match, otherwise false.</returns>
		public abstract bool Matches(Subject other);

		/// <summary>
		/// Apply the specified subject to the current one.
		/// </summary>
		/// <param name="other">The subject to apply.</param>
		public abstract void Apply(Subject other);
	}
}
