namespace Core2
{
	public delegate void ProcessHandler(object sender, global::CodeDomAdapters.TrackedSet set, global::Core2.IRunnable runnable);
}
