/*
 * Presents a tab control as an item view and lets one chosen content item stand behind its name
 * and five commands. The presenter keeps mutable cells for a label, five inner commands and the
 * current item. ApplyItem fills these cells from an item, or clears them when there is none, and
 * raises change events only for values that actually changed. Attach subscribes to a content's
 * change stream and command state changes and stores the subscriptions on that content. Detach
 * removes and disposes them, so it depends on a matching earlier Attach.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Controls;
using App.Controls.Items;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Tabs
{
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class TabPresenter : ItemViewBase
  {
    internal TabControl tabHost;
    /// <summary>
    /// Mutable cell holding the label; ApplyItem sets it to the item's source name, or to an empty
    /// string when there is no item.
    /// </summary>
    internal FSharpRef<string> sourceLabel;
    internal FSharpEvent<EventHandler, EventArgs> sourceChanged;
    internal INamedChangeSource source;
    /// <summary>
    /// These five cells hold the commands of the current item, or null when there is none.
    /// </summary>
    internal FSharpRef<ICommand> cloneCommandRef;
    internal FSharpRef<ICommand> closeCommandRef;
    internal FSharpRef<ICommand> saveCommandRef;
    internal FSharpRef<ICommand> renameCommandRef;
    internal FSharpRef<ICommand> pinCommandRef;
    internal FSharpEvent<EventHandler, EventArgs> cloneStateChanged;
    internal FSharpEvent<EventHandler, EventArgs> closeStateChanged;
    internal FSharpEvent<EventHandler, EventArgs> saveStateChanged;
    internal FSharpEvent<EventHandler, EventArgs> renameStateChanged;
    internal FSharpEvent<EventHandler, EventArgs> pinStateChanged;
    /// <summary>
    /// The public command properties below return these fields, not the contents of the cells.
    /// </summary>
    internal ICommand cloneCommand;
    internal ICommand closeCommand;
    internal ICommand saveCommand;
    internal ICommand renameCommand;
    internal ICommand pinCommand;
    internal FSharpRef<FSharpOption<IViewContent>> currentItemRef;
    /// <summary>
    /// Key under which Attach stores a content's subscription bundle in its Entities and Detach
    /// finds it again.
    /// </summary>
    internal object subscriptionKey;

    public TabControl GetTabHost => this.tabHost;

    public override UIElement Element => tabHost;

    public override INamedChangeSource Source => this.source;

    public override ICommand EditCommand => this.cloneCommand;

    public override ICommand DeleteCommand => this.closeCommand;

    public override ICommand MoveUpCommand => this.saveCommand;

    public override ICommand MoveDownCommand => this.renameCommand;

    public override ICommand SelectCommand => this.pinCommand;

    internal ICommand CreateCommandBinding(
      FSharpRef<ICommand> commandRef,
      FSharpEvent<EventHandler, EventArgs> stateChanged)
    {
      // Wraps a command cell and its state-changed event in a single command object.
      return new ItemCollectionHost.CommandBinding(commandRef, stateChanged);
    }

    /// <summary>
    /// Command state is always queried with a null parameter.
    /// </summary>
    internal bool CanExecute(ICommand command) => command.CanExecute(null);

    internal void ApplyItem(FSharpOption<IViewContent> item)
    {
      // Captures the name and all five CanExecute results before the swap, so they can be compared
      // with the values afterwards.
      string oldName = this.source.Name;
      bool canClone = this.CanExecute(this.cloneCommand);
      bool canClose = this.CanExecute(this.closeCommand);
      bool canSave = this.CanExecute(this.saveCommand);
      bool canRename = this.CanExecute(this.renameCommand);
      bool canPin = this.CanExecute(this.pinCommand);
      this.currentItemRef.contents = item;
      // An F# None option is represented as null, so this branch runs only for Some.
      if (item != null)
      {
        IViewContent viewContent = item.Value;
        // Each value is read from the item through an ItemViewBase cast, so an item of another
        // type fails here.
        this.sourceLabel.contents = ((ItemViewBase) viewContent).Source.Name;
        this.cloneCommandRef.contents = ((ItemViewBase) viewContent).EditCommand;
        this.closeCommandRef.contents = ((ItemViewBase) viewContent).DeleteCommand;
        this.saveCommandRef.contents = ((ItemViewBase) viewContent).MoveUpCommand;
        this.renameCommandRef.contents = ((ItemViewBase) viewContent).MoveDownCommand;
        this.pinCommandRef.contents = ((ItemViewBase) viewContent).SelectCommand;
      }
      else
      {
        // With no item, the label becomes empty and every command cell is cleared.
        this.sourceLabel.contents = "";
        this.cloneCommandRef.contents = null;
        this.closeCommandRef.contents = null;
        this.saveCommandRef.contents = null;
        this.renameCommandRef.contents = null;
        this.pinCommandRef.contents = null;
      }
      EventArgs empty = EventArgs.Empty;
      // The name and each command state are read again after the swap. For example, if saveCommand
      // reported false before and true after, saveStateChanged fires once with saveCommand as
      // sender. Values that did not change fire nothing.
      if (!string.Equals(oldName, this.source.Name))
        this.sourceChanged.Trigger(source, empty);
      if (canClone != this.CanExecute(this.cloneCommand))
        this.cloneStateChanged.Trigger(cloneCommand, empty);
      if (canClose != this.CanExecute(this.closeCommand))
        this.closeStateChanged.Trigger(closeCommand, empty);
      if (canSave != this.CanExecute(this.saveCommand))
        this.saveStateChanged.Trigger(saveCommand, empty);
      if (canRename != this.CanExecute(this.renameCommand))
        this.renameStateChanged.Trigger(renameCommand, empty);
      if (canPin != this.CanExecute(this.pinCommand))
        this.pinStateChanged.Trigger(pinCommand, empty);
    }

    internal void Attach(IViewContent ic)
    {
      // The first subscription watches the content's source changes. The other five wrap each
      // command's CanExecuteChanged add and remove handlers as an F# event and subscribe an
      // observer that holds this presenter and the content.
      IDisposable disposable1 = CommonExtensions.SubscribeToObservable<EventArgs>(((ItemViewBase) ic).Source.Changes, new ItemCollectionHost.CloneStateObserver(this, ic));
      ICommand command = ((ItemViewBase) ic).EditCommand;
      IEvent<EventHandler, EventArgs> canExecuteChanged = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new ItemCollectionHost.CloneAddHandler(command), new ItemCollectionHost.CloneRemoveHandler(command), ItemCollectionHost.CloneEventFactory.Default);
      IDisposable disposable2 = CommonExtensions.SubscribeToObservable<EventArgs>(canExecuteChanged, new ItemCollectionHost.CloseStateObserver(this, ic));
      // The command variable is reused for each command in turn, so every event built below is
      // tied to the command assigned just before it.
      command = ((ItemViewBase) ic).DeleteCommand;
      canExecuteChanged = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new ItemCollectionHost.CloseAddHandler(command), new ItemCollectionHost.CloseRemoveHandler(command), ItemCollectionHost.CloseEventFactory.Default);
      IDisposable disposable3 = CommonExtensions.SubscribeToObservable<EventArgs>(canExecuteChanged, new ItemCollectionHost.SaveStateObserver(this, ic));
      command = ((ItemViewBase) ic).MoveUpCommand;
      canExecuteChanged = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new ItemCollectionHost.SaveAddHandler(command), new ItemCollectionHost.SaveRemoveHandler(command), ItemCollectionHost.SaveEventFactory.Default);
      IDisposable disposable4 = CommonExtensions.SubscribeToObservable<EventArgs>(canExecuteChanged, new ItemCollectionHost.RenameStateObserver(this, ic));
      command = ((ItemViewBase) ic).MoveDownCommand;
      canExecuteChanged = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new ItemCollectionHost.RenameAddHandler(command), new ItemCollectionHost.RenameRemoveHandler(command), ItemCollectionHost.RenameEventFactory.Default);
      IDisposable disposable5 = CommonExtensions.SubscribeToObservable<EventArgs>(canExecuteChanged, new ItemCollectionHost.PinStateObserver(this, ic));
      command = ((ItemViewBase) ic).SelectCommand;
      canExecuteChanged = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new ItemCollectionHost.PinAddHandler(command), new ItemCollectionHost.PinRemoveHandler(command), ItemCollectionHost.PinEventFactory.Default);
      IDisposable disposable6 = CommonExtensions.SubscribeToObservable<EventArgs>(canExecuteChanged, new ItemCollectionHost.SubscriptionObserver(this, ic));
      // All six subscriptions are bundled under subscriptionKey so Detach can release them
      // together.
      ic.Entities.Add(this.subscriptionKey, new ItemCollectionHost.SubscriptionBag(disposable1, disposable2, disposable3, disposable4, disposable5, disposable6));
    }

    internal void Detach(IViewContent content)
    {
      // Relies on the entry that Attach added for this same content.
      IDisposable subscriptions = (IDisposable) content.Entities[this.subscriptionKey];
      // The entry is removed before disposal, so the content no longer refers to the bundle once
      // its subscriptions are ended.
      content.Entities.Remove(this.subscriptionKey);
      subscriptions.Dispose();
    }
  }
}
