namespace App.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using GroupItem = App.Controls.Items.GroupItem;

/// <summary>Provides convenient methods to create selection controls based on WPF.</summary>
/// <remarks>
/// <p>Toggle buttons created with these functions share one selection model, so that
/// the selections are subject to the mutual exclusion logic: checking one toggle button
/// selects its item and unchecks every other toggle button whose item is not selected.</p>
/// <p>The functions return not simply a widget. They also return an additional object
/// 'System.IDisposable' whose Dispose() method deactivates all subscriptions
/// employed by the selection component. The widget intended to be a root UI element
/// also resets the selection every time the source produces a value.</p>
/// </remarks>
[CompilationRepresentation (CompilationRepresentationFlags.ModuleSuffix)]
[RequireQualifiedAccess]
public static class ToggleGroupUi
{
  /// <summary>Binds the toggle button to the shared selection model.</summary>
  /// <typeparam name="T">The type of values produced by the source.</typeparam>
  /// <param name="item">The item that is selected when the toggle button is checked.</param>
  /// <param name="toggle">The toggle button that is mutually excluded with the other ones.</param>
  /// <param name="group">The selection model shared by the mutually exclusive toggle buttons.</param>
  /// <param name="source">The source of values.</param>
  public static global::System.IDisposable SubscribeSelection<T>(GroupItem item, ToggleButton toggle, SelectionModel group, IObservable<T> source) {
    global::System.IDisposable clickSubscription;
    IEvent<RoutedEventHandler, RoutedEventArgs> clickEvent = RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(
      FSharpFunc<RoutedEventHandler, Unit>.FromConverter(handler => { toggle.Click += handler; return null; }),
      FSharpFunc<RoutedEventHandler, Unit>.FromConverter(handler => { toggle.Click -= handler; return null; }),
      FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>.FromConverter(
        callback => new RoutedEventHandler((sender, args) => FSharpFunc<object, RoutedEventArgs>.InvokeFast(callback, sender, args))));
    // The click subscription is created before the change subscription, and both are disposed
    // together by the returned object.
    clickSubscription = CommonExtensions.SubscribeToObservable<RoutedEventArgs>(clickEvent, FSharpFunc<RoutedEventArgs, Unit>.FromConverter(args => {
      // Click fires after WPF has already flipped IsChecked. Checking selects this item, and
      // unchecking a checked button clears the selection to None rather than leaving a stale item.
      group.Select(toggle.IsChecked == true ? FSharpOption<GroupItem>.Some(item) : null);
      return null;
    }));
    IDisposable changeSubscription;
    // Wraps the model's SelectionChanged event as an F# event so it can be observed and later
    // detached by disposing the subscription.
    IEvent<global::System.EventHandler<global::System.EventArgs>, global::System.EventArgs> changeEvent = RuntimeHelpers.CreateEvent<global::System.EventHandler<global::System.EventArgs>, global::System.EventArgs>(
      FSharpFunc<global::System.EventHandler<global::System.EventArgs>, Unit>.FromConverter(handler => { group.SelectionChanged.Publish.AddHandler(handler); return null; }),
      FSharpFunc<global::System.EventHandler<global::System.EventArgs>, Unit>.FromConverter(handler => { group.SelectionChanged.Publish.RemoveHandler(handler); return null; }),
      FSharpFunc<FSharpFunc<object, FSharpFunc<global::System.EventArgs, Unit>>, global::System.EventHandler<global::System.EventArgs>>.FromConverter(
        callback => new global::System.EventHandler<global::System.EventArgs>((sender, args) => FSharpFunc<object, global::System.EventArgs>.InvokeFast(callback, sender, args))));
    changeSubscription = CommonExtensions.SubscribeToObservable<global::System.EventArgs>(changeEvent, FSharpFunc<global::System.EventArgs, Unit>.FromConverter(args => {
      // Runs for every bound button on any selection change, including the one just clicked. A
      // button stays checked only if it is checked and the shared selection equals Some of its own
      // item; otherwise it is forced off. Option equality is structural, so a None selection
      // (null) unchecks every button.
      if (!(toggle.IsChecked == true && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<GroupItem>>(group.Selection, FSharpOption<GroupItem>.Some(item)))) {
        toggle.IsChecked = false;
      }
      return null;
    }));
    // Dispose detaches the click handler first, then the selection-change handler.
    return new DualDisposable(clickSubscription, changeSubscription);
  }

  /// <summary>
  /// Creates an UI element describing several groups of selection options
  /// subject to the mutual exclusion logic.
  /// </summary>
  /// <typeparam name="T">The type of values produced by the source.</typeparam>
  /// <param name="groups">Defines the groups where each group is represented as a pair composed of
  /// the header string and the list of descriptors, each holding a name, an item and its toggle button.</param>
  /// <param name="group">The selection model shared by all toggle buttons.</param>
  /// <param name="source">The source of values that resets the selection every time it produces a value.</param>
  /// <remarks>
  /// A returned widget intended to be a root UI element is responsible for resetting the selection.
  /// </remarks>
  public static global::System.Tuple<FrameworkElement, global::System.IDisposable> BuildGroups<T>(FSharpList<global::System.Tuple<string, FSharpList<global::System.Tuple<string, GroupItem, ToggleButton>>>> groups, SelectionModel group, IObservable<T> source) {
    // Each group becomes a row element plus the disposable that owns that group's button
    // subscriptions.
    FSharpFunc<global::System.Tuple<string, FSharpList<global::System.Tuple<string, GroupItem, ToggleButton>>>, global::System.Tuple<UIElement, global::System.IDisposable>> mapping =
      FSharpFunc<global::System.Tuple<string, FSharpList<global::System.Tuple<string, GroupItem, ToggleButton>>>, global::System.Tuple<UIElement, global::System.IDisposable>>.FromConverter(entry => BuildGroupRow<T>(entry, group, source));
    // Unzip keeps the rows and disposables in the same order as the input groups.
    global::System.Tuple<FSharpList<UIElement>, FSharpList<global::System.IDisposable>> tuple = ListModule.Unzip<UIElement, global::System.IDisposable>(ListModule.Map<global::System.Tuple<string, FSharpList<global::System.Tuple<string, GroupItem, ToggleButton>>>, global::System.Tuple<UIElement, global::System.IDisposable>>(mapping, groups));
    FSharpList<UIElement> rows = tuple.Item1;
    FSharpList<global::System.IDisposable> disposables = tuple.Item2;
    StackPanel panel = new StackPanel();
    ScrollViewer scrollViewer = new ScrollViewer();
    FSharpList<UIElement> node = rows;
    // An F# list node with a null tail is the empty terminator, so this adds every row in order.
    // An empty group list yields an empty panel.
    while (node.TailOrNull != null) {
      panel.Children.Add(node.HeadOrDefault);
      node = node.TailOrNull;
    }
    scrollViewer.Content = panel;
    // A single reset subscription for the whole layout: every value from the source clears the
    // selection. The resulting change event then unchecks all buttons.
    global::System.IDisposable resetSubscription = CommonExtensions.SubscribeToObservable<T>(source, FSharpFunc<T, Unit>.FromConverter(value => {
      group.Select(null);
      return null;
    }));
    // Disposing the result releases the reset subscription and every group's button subscriptions.
    global::System.IDisposable subscriptions = new GroupDisposable(disposables, resetSubscription);
    return new global::System.Tuple<FrameworkElement, global::System.IDisposable>(scrollViewer, subscriptions);
  }

  /// <summary>
  /// Builds one group as a bold header above a single-column grid with one row per button, listed
  /// in descriptor order.
  /// </summary>
  private static global::System.Tuple<UIElement, global::System.IDisposable> BuildGroupRow<T>(global::System.Tuple<string, FSharpList<global::System.Tuple<string, GroupItem, ToggleButton>>> entry, SelectionModel group, IObservable<T> source) {
    FSharpList<global::System.Tuple<string, GroupItem, ToggleButton>> items = entry.Item2;
    string header = entry.Item1;
    FSharpList<global::System.Tuple<string, ToggleButton>> toggles = ListModule.Map<global::System.Tuple<string, GroupItem, ToggleButton>, global::System.Tuple<string, ToggleButton>>(
      FSharpFunc<global::System.Tuple<string, GroupItem, ToggleButton>, global::System.Tuple<string, ToggleButton>>.FromConverter(descriptor => new global::System.Tuple<string, ToggleButton>(descriptor.Item1, descriptor.Item3)), items);
    // Binding happens while the row is built, so buttons react to the shared model even before the
    // row is shown.
    FSharpList<global::System.IDisposable> subscriptions = ListModule.Map<global::System.Tuple<string, GroupItem, ToggleButton>, global::System.IDisposable>(
      FSharpFunc<global::System.Tuple<string, GroupItem, ToggleButton>, global::System.IDisposable>.FromConverter(descriptor => SubscribeSelection<T>(descriptor.Item2, descriptor.Item3, group, source)), items);
    TextBlock headerText = new TextBlock();
    StackPanel panel = new StackPanel();
    headerText.Text = header;
    headerText.FontWeight = FontWeights.Bold;
    panel.Children.Add(headerText);
    Grid grid = new Grid();
    // One row definition per button, so each button index below has a row of its own.
    for (int i = 0; i < toggles.Length; i++) {
      grid.RowDefinitions.Add(new RowDefinition());
    }
    grid.ColumnDefinitions.Add(new ColumnDefinition());
    // With Auto width, the column sizes to its widest button instead of stretching.
    grid.ColumnDefinitions[0].Width = GridLength.Auto;
    int row = 0;
    foreach (global::System.Tuple<string, ToggleButton> toggle in toggles) {
      ToggleButton button = toggle.Item2;
      Grid.SetRow(button, row);
      Grid.SetColumn(button, 0);
      // A button already parented elsewhere cannot be added here, because WPF allows one logical
      // parent per element. Each descriptor needs its own button.
      grid.Children.Add(button);
      row = row + 1;
    }
    panel.Children.Add(grid);
    return new global::System.Tuple<UIElement, global::System.IDisposable>(panel, new ListDisposer(subscriptions));
  }

  /// <summary>
  /// Disposes exactly two subscriptions, first then second.
  /// </summary>
  private sealed class DualDisposable : global::System.IDisposable
  {
    private readonly global::System.IDisposable First;
    private readonly global::System.IDisposable Second;

    internal DualDisposable(global::System.IDisposable first, global::System.IDisposable second) {
      First = first;
      Second = second;
    }

    public void Dispose() {
      First.Dispose();
      Second.Dispose();
    }
  }

  /// <summary>
  /// Disposes every subscription of one group in list order. An empty list does nothing.
  /// </summary>
  private sealed class ListDisposer : global::System.IDisposable
  {
    private readonly FSharpList<global::System.IDisposable> Disposables;

    internal ListDisposer(FSharpList<global::System.IDisposable> disposables) {
      Disposables = disposables;
    }

    public void Dispose() {
      foreach (global::System.IDisposable disposable in Disposables) {
        disposable.Dispose();
      }
    }
  }

  /// <summary>
  /// Disposes the source subscription before the per-group disposables, so no reset from the source
  /// runs while buttons are being detached.
  /// </summary>
  private sealed class GroupDisposable : global::System.IDisposable
  {
    private readonly FSharpList<global::System.IDisposable> Disposables;
    private readonly global::System.IDisposable Subscription;

    internal GroupDisposable(FSharpList<global::System.IDisposable> disposables, global::System.IDisposable subscription) {
      Disposables = disposables;
      Subscription = subscription;
    }

    public void Dispose() {
      Subscription.Dispose();
      foreach (global::System.IDisposable disposable in Disposables) {
        disposable.Dispose();
      }
    }
  }
}
