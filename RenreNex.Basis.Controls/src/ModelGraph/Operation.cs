/*
 * Abstract Operation base with four shared singleton instances, which Expression's Option builders
 * pass into BlockWrapper nodes.
 */
using CodeDomAdapters;

namespace ModelGraph
{

public abstract class Operation
{
	public abstract Operation Negate();

	public abstract Expression Evaluate(Marker y, DataUnit v);

	public abstract Direction Result();

	public static readonly Operation Negation = new NegationPolicy();

	public static readonly Operation Absolute = new OutflowPolicy();

	public static readonly Operation Reciprocal = new OverflowPolicy();

	public static readonly Operation Identity2 = new global::CodeDomAdapters.LeakFlow();
}

}
