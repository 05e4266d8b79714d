/*
 * Exposes a control's panel settings and run state, and a large set of lifecycle, selection,
 * focus, refresh, scroll, resize and layout notifications. Getters and setters forward to whatever
 * PanelSettings() or Execution() returns on each call. Every notification has an Add/Remove pair
 * that edits a multicast EventHandler field with a lock-free compare-and-swap loop, plus a
 * protected virtual On* method that invokes that field with this as sender. The base class's
 * phase, state, binding, data-source and layout callbacks come in through the overrides, which
 * call the base first and then turn each callback into one or more On* raises. Whether
 * runningOption and idleOption differ decides if focus changes also raise refresh and scroll
 * notifications, and a layout change wraps the stored field update in hiding and hidden
 * notifications.
 */
using System;
namespace Nodes{public abstract partial class DelegatingControl:Core.ControlBase,B.IBoundControl{public DelegatingControl(string o):base(o){}
/// <summary>
/// These accessors keep no state of their own. Each call fetches PanelSettings() anew and forwards
/// the value, so reads and writes go to whatever object that returns at that moment.
/// </summary>
public bool IsVisible()=>PanelSettings().IsVisible();
/// <summary>
/// Setters pass the argument through unchanged and do no range check here, so a negative depth or
/// any rank value reaches the settings object exactly as given.
/// </summary>
public void SetVisible(bool o)=>PanelSettings().SetVisible(o);public bool IsEnabled()=>PanelSettings().IsEnabled();public void SetEnabled(bool o)=>PanelSettings().SetEnabled(o);public int Depth()=>PanelSettings().Depth();
public void SetDepth(int o)=>PanelSettings().SetDepth(o);public int Rank()=>PanelSettings().Rank();public void SetRank(int o)=>PanelSettings().SetRank(o);public bool IsActive()=>PanelSettings().IsActive();
/// <summary>
/// Active and locked are separate flags at this level, and nothing in this class makes locking
/// change activity or enablement.
/// </summary>
public void SetActive(bool o)=>PanelSettings().SetActive(o);public bool IsLocked()=>PanelSettings().IsLocked();public void SetLocked(bool o)=>PanelSettings().SetLocked(o);public B.PanelState Primary()=>PanelSettings().Primary();
/// <summary>
/// Primary and Secondary each carry a B.PanelState read and written through PanelSettings().
/// Setting one leaves the other untouched here.
/// </summary>
public void SetPrimary(B.PanelState o)=>PanelSettings().SetPrimary(o);public B.PanelState Secondary()=>PanelSettings().Secondary();public void SetSecondary(B.PanelState o)=>PanelSettings().SetSecondary(o);
/// <summary>
/// Lock-free add: read the current list, build a new combined delegate, and publish it only if the
/// field still holds the value that was read. For example, thread A reads null while thread B
/// installs h1. A's CompareExchange then finds h1 instead of null, returns h1 and A retries,
/// combining h1 with its own handler so neither is lost. The casts to object force a reference
/// comparison, because delegate == compares invocation lists by content and could miss a swap to an
/// equal-looking list. Adding the same handler twice makes it run twice.
/// </summary>
public void AddStartedHandler(EventHandler o){EventHandler r=startedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref startedHandlers,az,s);}while((object)r!=(object)s);}
/// <summary>
/// Delegate.Remove drops the last occurrence of the handler. If the handler is absent or null, the
/// list comes back unchanged and the loop ends after one successful exchange. Removing the only
/// handler leaves the field null, which is the state the On* raisers test for.
/// </summary>
public void RemoveStartedHandler(EventHandler o){EventHandler r=startedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref startedHandlers,az,s);}while((object)r!=(object)s);}
/// <summary>
/// Every Add/Remove pair in this class repeats this same loop and differs only in the field it
/// swaps.
/// </summary>
public void AddStoppedHandler(EventHandler o){EventHandler r=stoppedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref stoppedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveStoppedHandler(EventHandler o){EventHandler r=stoppedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref stoppedHandlers,az,s);}while((object)r!=(object)s);}
public void AddPausedHandler(EventHandler o){EventHandler r=pausedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref pausedHandlers,az,s);}while((object)r!=(object)s);}
public void RemovePausedHandler(EventHandler o){EventHandler r=pausedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref pausedHandlers,az,s);}while((object)r!=(object)s);}
public void AddResumedHandler(EventHandler o){EventHandler r=resumedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref resumedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveResumedHandler(EventHandler o){EventHandler r=resumedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref resumedHandlers,az,s);}while((object)r!=(object)s);}
public void AddAbortedHandler(EventHandler o){EventHandler r=abortedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref abortedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveAbortedHandler(EventHandler o){EventHandler r=abortedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref abortedHandlers,az,s);}while((object)r!=(object)s);}
public void AddFailedHandler(EventHandler o){EventHandler r=failedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref failedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveFailedHandler(EventHandler o){EventHandler r=failedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref failedHandlers,az,s);}while((object)r!=(object)s);}
public void AddClosingHandler(EventHandler o){EventHandler r=closingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref closingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveClosingHandler(EventHandler o){EventHandler r=closingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref closingHandlers,az,s);}while((object)r!=(object)s);}
public void AddClosedHandler(EventHandler o){EventHandler r=closedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref closedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveClosedHandler(EventHandler o){EventHandler r=closedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref closedHandlers,az,s);}while((object)r!=(object)s);}
public void AddOpenedHandler(EventHandler o){EventHandler r=openedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref openedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveOpenedHandler(EventHandler o){EventHandler r=openedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref openedHandlers,az,s);}while((object)r!=(object)s);}
public void AddLoadingHandler(EventHandler o){EventHandler r=loadingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref loadingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveLoadingHandler(EventHandler o){EventHandler r=loadingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref loadingHandlers,az,s);}while((object)r!=(object)s);}
public void AddLoadedHandler(EventHandler o){EventHandler r=loadedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref loadedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveLoadedHandler(EventHandler o){EventHandler r=loadedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref loadedHandlers,az,s);}while((object)r!=(object)s);}
public void AddSavingHandler(EventHandler o){EventHandler r=savingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref savingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveSavingHandler(EventHandler o){EventHandler r=savingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref savingHandlers,az,s);}while((object)r!=(object)s);}
public void AddSavedHandler(EventHandler o){EventHandler r=savedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref savedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveSavedHandler(EventHandler o){EventHandler r=savedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref savedHandlers,az,s);}while((object)r!=(object)s);}
public void AddValidatingHandler(EventHandler o){EventHandler r=validatingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref validatingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveValidatingHandler(EventHandler o){EventHandler r=validatingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref validatingHandlers,az,s);}while((object)r!=(object)s);}
public void AddValidatedHandler(EventHandler o){EventHandler r=validatedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref validatedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveValidatedHandler(EventHandler o){EventHandler r=validatedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref validatedHandlers,az,s);}while((object)r!=(object)s);}
public void AddDirtyHandler(EventHandler o){EventHandler r=dirtyHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref dirtyHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveDirtyHandler(EventHandler o){EventHandler r=dirtyHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref dirtyHandlers,az,s);}while((object)r!=(object)s);}
/// <summary>
/// Each raiser invokes its field only when at least one handler is registered, passing this as
/// sender. Handlers run synchronously in registration order, and an exception from one skips the
/// rest and propagates to whoever triggered the raise. An override should call the base, or
/// subscribers to that notification stop hearing it.
/// </summary>
protected virtual void OnStarted(EventArgs o){if(startedHandlers!=null)startedHandlers(this,o);}protected virtual void OnStopped(EventArgs o){if(stoppedHandlers!=null)stoppedHandlers(this,o);}
protected virtual void OnPaused(EventArgs o){if(pausedHandlers!=null)pausedHandlers(this,o);}protected virtual void OnResumed(EventArgs o){if(resumedHandlers!=null)resumedHandlers(this,o);}
protected virtual void OnAborted(EventArgs o){if(abortedHandlers!=null)abortedHandlers(this,o);}protected virtual void OnFailed(EventArgs o){if(failedHandlers!=null)failedHandlers(this,o);}
protected virtual void OnClosing(EventArgs o){if(closingHandlers!=null)closingHandlers(this,o);}protected virtual void OnClosed(EventArgs o){if(closedHandlers!=null)closedHandlers(this,o);}
protected virtual void OnOpened(EventArgs o){if(openedHandlers!=null)openedHandlers(this,o);}protected virtual void OnLoading(EventArgs o){if(loadingHandlers!=null)loadingHandlers(this,o);}
protected virtual void OnLoaded(EventArgs o){if(loadedHandlers!=null)loadedHandlers(this,o);}protected virtual void OnSaving(EventArgs o){if(savingHandlers!=null)savingHandlers(this,o);}
protected virtual void OnSaved(EventArgs o){if(savedHandlers!=null)savedHandlers(this,o);}protected virtual void OnValidating(EventArgs o){if(validatingHandlers!=null)validatingHandlers(this,o);}
protected virtual void OnValidated(EventArgs o){if(validatedHandlers!=null)validatedHandlers(this,o);}protected virtual void OnDirty(EventArgs o){if(dirtyHandlers!=null)dirtyHandlers(this,o);}
/// <summary>
/// After the base reacts, a raised phase maps to one notification: Start to Started, Pause to
/// Paused, Abort to Aborted, Close to Closing, Open to Opened, Load to Loaded, Save to Saved,
/// Validate to Validated. Any other StatusEvent takes the default branch and raises nothing. The
/// StatusSource argument is only handed to the base.
/// </summary>
protected override void OnPhaseRaised(B.StatusSource o,B.StatusEvent r){base.OnPhaseRaised(o,r);switch(r){
default:return;case B.StatusEvent.Start:OnStarted(EventArgs.Empty);return;case B.StatusEvent.Pause:OnPaused(EventArgs.Empty);return;case B.StatusEvent.Abort:OnAborted(EventArgs.Empty);return;case B.StatusEvent.Close:OnClosing(EventArgs.Empty);
return;case B.StatusEvent.Open:OnOpened(EventArgs.Empty);return;case B.StatusEvent.Load:OnLoaded(EventArgs.Empty);return;case B.StatusEvent.Save:OnSaved(EventArgs.Empty);return;case B.StatusEvent.Validate:OnValidated(EventArgs.Empty);
// A committed phase maps to a different notification than the raised one: Start gives Stopped,
// Pause Resumed, Abort Failed, Close Closed, Open Loading, Load Saving, Save Validating, Validate
// Dirty. So if Close is raised and later committed, subscribers see Closing then Closed. Unlisted
// values raise nothing.
return;}}protected override void OnPhaseCommitted(B.StatusSource o,B.StatusEvent r){base.OnPhaseCommitted(o,r);switch(r){default:return;case B.StatusEvent.Start:OnStopped(EventArgs.Empty);return;case B.StatusEvent.Pause:OnResumed(EventArgs.Empty);
return;case B.StatusEvent.Abort:OnFailed(EventArgs.Empty);return;case B.StatusEvent.Close:OnClosed(EventArgs.Empty);return;case B.StatusEvent.Open:OnLoading(EventArgs.Empty);return;case B.StatusEvent.Load:OnSaving(EventArgs.Empty);
// Only the Selection and Focus flags get extra handling; any other flag reaches the base alone.
// Selection raises Selecting and returns at once, so it never falls into the focus branch.
return;case B.StatusEvent.Save:OnValidating(EventArgs.Empty);return;case B.StatusEvent.Validate:OnDirty(EventArgs.Empty);return;}}protected override void OnStateChanged(F.StatusSnapshot o,B.StateFlag r){base.OnStateChanged(o,r);if(r==B.StateFlag.Selection){
// For Focus, Refreshing then Scrolling are raised before Focusing, but only when runningOption and
// idleOption compare unequal by !=. When they compare equal, Focusing is the only raise.
OnSelecting(EventArgs.Empty);return;}if(r==B.StateFlag.Focus){if(runningOption!=idleOption){OnRefreshing(EventArgs.Empty);OnScrolling(EventArgs.Empty);}OnFocusing(EventArgs.Empty);}}protected override void OnStateCommitted(F.StatusSnapshot o,B.StateFlag r){
// The commit side runs in reverse nesting: Focused first, then Scrolled and Refreshed when the
// options differ. A full focus change followed by its commit, with differing options, therefore
// yields Refreshing, Scrolling, Focusing, Focused, Scrolled, Refreshed. A Selection commit raises
// Selected only.
base.OnStateCommitted(o,r);if(r==B.StateFlag.Selection){OnSelected(EventArgs.Empty);return;}if(r==B.StateFlag.Focus){OnFocused(EventArgs.Empty);if(runningOption!=idleOption){OnScrolled(EventArgs.Empty);OnRefreshed(EventArgs.Empty);}}}
/// <summary>
/// These helpers pick one raiser by flag: true gives Refreshing, Refreshed or Resizing, false gives
/// Scrolling, Scrolled or Resized. The ActiveOption and InactiveOption accessors that follow ask
/// Execution().IsRunning() on every call: while running, active is runningOption and inactive is
/// idleOption, otherwise the two swap. They always return opposite members of that pair.
/// </summary>
void RaiseRefreshingOrScrolling(EventArgs o,bool r){if(r)OnRefreshing(o);else OnScrolling(o);}void RaiseRefreshedOrScrolled(EventArgs o,bool r){if(r)OnRefreshed(o);else OnScrolled(o);}void RaiseResizingOrResized(EventArgs o,bool r){if(r)OnResizing(o);else OnResized(o);
}public B.OptionItem ActiveOption()=>Execution().IsRunning()?runningOption:idleOption;public B.OptionItem InactiveOption()=>Execution().IsRunning()?idleOption:runningOption;
/// <summary>
/// Refresh and scroll subscribers are fed from the focus branches above whenever the two options
/// differ, as well as by anything that calls their raisers directly.
/// </summary>
public void AddRefreshingHandler(EventHandler o){EventHandler r=refreshingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref refreshingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveRefreshingHandler(EventHandler o){EventHandler r=refreshingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref refreshingHandlers,az,s);}while((object)r!=(object)s);}
public void AddRefreshedHandler(EventHandler o){EventHandler r=refreshedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref refreshedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveRefreshedHandler(EventHandler o){EventHandler r=refreshedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref refreshedHandlers,az,s);}while((object)r!=(object)s);}
public void AddScrollingHandler(EventHandler o){EventHandler r=scrollingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref scrollingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveScrollingHandler(EventHandler o){EventHandler r=scrollingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref scrollingHandlers,az,s);}while((object)r!=(object)s);}
public void AddScrolledHandler(EventHandler o){EventHandler r=scrolledHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref scrolledHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveScrolledHandler(EventHandler o){EventHandler r=scrolledHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref scrolledHandlers,az,s);}while((object)r!=(object)s);}
/// <summary>
/// Resize handlers are reached through OnResizing and OnResized, which in this class are called
/// from the resize helper.
/// </summary>
public void AddResizingHandler(EventHandler o){EventHandler r=resizingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref resizingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveResizingHandler(EventHandler o){EventHandler r=resizingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref resizingHandlers,az,s);}while((object)r!=(object)s);}
public void AddResizedHandler(EventHandler o){EventHandler r=resizedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref resizedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveResizedHandler(EventHandler o){EventHandler r=resizedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref resizedHandlers,az,s);}while((object)r!=(object)s);}
/// <summary>
/// The state handlers call these virtuals rather than the fields, so overriding OnRefreshing or
/// OnScrolling also changes what a focus change does.
/// </summary>
protected virtual void OnRefreshing(EventArgs o){if(refreshingHandlers!=null)refreshingHandlers(this,o);}protected virtual void OnRefreshed(EventArgs o){if(refreshedHandlers!=null)refreshedHandlers(this,o);}
protected virtual void OnScrolling(EventArgs o){if(scrollingHandlers!=null)scrollingHandlers(this,o);}protected virtual void OnScrolled(EventArgs o){if(scrolledHandlers!=null)scrolledHandlers(this,o);}
protected virtual void OnResizing(EventArgs o){if(resizingHandlers!=null)resizingHandlers(this,o);}protected virtual void OnResized(EventArgs o){if(resizedHandlers!=null)resizedHandlers(this,o);}
/// <summary>
/// The new binding context is cast with as, so a value that is not a B.OptionItem, or a null one,
/// reaches ApplyBindingOption as null. The data-source override that follows works the same way,
/// passing DataSource() to ApplyDataSourceOption. The busy and running accessors beside it forward
/// to Execution() on each call.
/// </summary>
protected override void OnBindingContextChanged(EventArgs o){base.OnBindingContextChanged(o);ApplyBindingOption(BindingContext()as B.OptionItem);
}protected override void OnDataSourceChanged(EventArgs o){base.OnDataSourceChanged(o);ApplyDataSourceOption(DataSource()as B.OptionItem);}public bool IsBusy()=>Execution().IsBusy();public void SetBusy(bool o)=>Execution().SetBusy(o);public bool IsRunning()=>Execution().IsRunning();
/// <summary>
/// ActiveOption and InactiveOption read their choice through Execution().IsRunning(), the same call
/// chain this setter writes through. Changing the running flag can therefore swap which option each
/// returns.
/// </summary>
public void SetRunning(bool o)=>Execution().SetRunning(o);
/// <summary>
/// Selection and focus subscribers are fed from the state-change and state-commit overrides, not
/// from the phase handlers.
/// </summary>
public void AddSelectingHandler(EventHandler o){EventHandler r=selectingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref selectingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveSelectingHandler(EventHandler o){EventHandler r=selectingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref selectingHandlers,az,s);}while((object)r!=(object)s);}
public void AddSelectedHandler(EventHandler o){EventHandler r=selectedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref selectedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveSelectedHandler(EventHandler o){EventHandler r=selectedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref selectedHandlers,az,s);}while((object)r!=(object)s);}
public void AddFocusingHandler(EventHandler o){EventHandler r=focusingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref focusingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveFocusingHandler(EventHandler o){EventHandler r=focusingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref focusingHandlers,az,s);}while((object)r!=(object)s);}
public void AddFocusedHandler(EventHandler o){EventHandler r=focusedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref focusedHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveFocusedHandler(EventHandler o){EventHandler r=focusedHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref focusedHandlers,az,s);}while((object)r!=(object)s);}
/// <summary>
/// Like the other raisers, these fire only when a handler is registered. Overriding them changes
/// what the state overrides deliver for Selection and Focus flags.
/// </summary>
protected virtual void OnSelecting(EventArgs o){if(selectingHandlers!=null)selectingHandlers(this,o);}protected virtual void OnSelected(EventArgs o){if(selectedHandlers!=null)selectedHandlers(this,o);}
protected virtual void OnFocusing(EventArgs o){if(focusingHandlers!=null)focusingHandlers(this,o);}protected virtual void OnFocused(EventArgs o){if(focusedHandlers!=null)focusedHandlers(this,o);}
/// <summary>
/// The stored layout changes only when the new value compares unequal to the current one by !=, so
/// repeating the same layout raises nothing. Hiding runs before the assignment and Hidden after it,
/// so Hiding handlers still see the old layout through CurrentLayout() and Hidden handlers see the
/// new one.
/// </summary>
public B.LayoutModel CurrentLayout()=>currentLayout;void SetLayout(B.LayoutModel o){if(currentLayout!=o){OnHiding(EventArgs.Empty);currentLayout=o;OnHidden(EventArgs.Empty);}}
/// <summary>
/// Hiding and Hidden subscribers are registered with the same swap loop and are raised only around
/// an actual layout change.
/// </summary>
public void AddHidingHandler(EventHandler o){EventHandler r=hidingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref hidingHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveHidingHandler(EventHandler o){EventHandler r=hidingHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref hidingHandlers,az,s);}while((object)r!=(object)s);}
public void AddHiddenHandler(EventHandler o){EventHandler r=hiddenHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Combine(s,o);r=System.Threading.Interlocked.CompareExchange(ref hiddenHandlers,az,s);}while((object)r!=(object)s);}
public void RemoveHiddenHandler(EventHandler o){EventHandler r=hiddenHandlers,s;do{s=r;EventHandler az=(EventHandler)(object)Delegate.Remove(s,o);r=System.Threading.Interlocked.CompareExchange(ref hiddenHandlers,az,s);}while((object)r!=(object)s);}
/// <summary>
/// An override of OnHiding can act while CurrentLayout() still returns the outgoing layout.
/// OnHidden runs after the new one is stored.
/// </summary>
protected virtual void OnHiding(EventArgs o){if(hidingHandlers!=null)hidingHandlers(this,o);}protected virtual void OnHidden(EventArgs o){if(hiddenHandlers!=null)hiddenHandlers(this,o);}
/// <summary>
/// LayoutSource() is cast with as, so a value that is not a B.LayoutModel becomes null. If a layout
/// is currently stored, that null counts as a change and raises Hiding and Hidden.
/// </summary>
protected override void OnLayoutUpdated(EventArgs o){base.OnLayoutUpdated(o);SetLayout(LayoutSource()as B.LayoutModel);}}}
