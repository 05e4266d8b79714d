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
	public virtual bool IsFirst { get; set; }

	/// <summary>
	/// Returns or sets whether the panel is the last one.
	/// </summary>
	public virtual bool IsLast { get; set; }

	/// <summary>
	/// Returns or sets whether the panel is active.
	/// </summary>
	public virtual bool IsActive { get; set; }

	/// <summary>
	/// Resets the panel.
	/// </summary>
	public abstract void Reset();

	/// <summary>
	/// Commits the panel.
	/// </summary>
	public virtual void Commit()
	{
	}

	/// <summary>
	/// Returns whether the equation editor is open.
	/// </summary>
	public abstract bool IsEquationEditorOpen();

	/// <summary>
	/// Opens or closes the equation editor.
	/// </summary>
	public abstract void SetEquationEditorOpen(bool value);

	/// <summary>
	/// Returns whether the plot editor is open.
	/// </summary>
	public abstract bool IsPlotEditorOpen();

	/// <summary>
	/// Opens or closes the plot editor.
	/// </summary>
	public abstract void SetPlotEditorOpen(bool value);

	/// <summary>
	/// Returns whether the subdomain editor is open.
	/// </summary>
	public abstract bool IsSubdomainEditorOpen();

	/// <summary>
	/// Opens or closes the subdomain editor.
	/// </summary>
	public abstract void SetSubdomainEditorOpen(bool value);

	/// <summary>
	/// Releases the panel.
	/// </summary>
	public abstract void Release();
}
