/*
 * Defines the callback signature for processing a runnable within a tracked set.
 */
namespace ModelGraph
{
	public delegate void ProcessHandler(object sender, global::CodeDomAdapters.TrackedSet set, global::ModelGraph.IRunnable runnable);
}
