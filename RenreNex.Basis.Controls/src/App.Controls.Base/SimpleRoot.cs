/*
 * Abstract layer over LinkedRoot that only forwards its binding source.
 */
using global::Wrappers;

namespace App.Controls.Base;

public abstract class SimpleRoot : LinkedRoot
{
	protected SimpleRoot(IBindingSource source)
		: base(source)
	{
	}
}
