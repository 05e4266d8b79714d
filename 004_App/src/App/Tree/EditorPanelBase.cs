namespace App.Tree;

/// <summary>
/// The base class for an editor panel.
/// </summary>
public abstract class EditorPanelBase
{
	/// <summary>
	/// Creates a new panel.
	/// </summary>
	protected EditorPanelBase()
	{
	}

	/// <summary>
	/// Returns or sets whether the panel is the first one.
	/// </summary>
	public abstract bool IsFirst { get; set; }

	/// <summary>
	/// Returns or sets whether the panel is the last one.
	/// </summary>
	public abstract bool IsLast { get; set; }

	/// <summary>
	/// Returns or sets whether the panel is active.
	/// </summary>
	public abstract bool IsActive { get; set; }

	/// <summary>
	/// Resets the panel.
	/// </summary>
	public abstract void Reset();

	/// <summary>
	/// Commits the panel.
	/// </summary>
	public abstract void Commit();
}
