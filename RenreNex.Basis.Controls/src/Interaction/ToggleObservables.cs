/*
 * Ties toggle buttons to a shared SelectionHolder so that checking one makes its EditorWorkspace
 * the selection, and any change raised by selectedEvent unchecks toggles whose workspace no longer
 * matches. BuildToggleGroup calls BuildGroup for each titled group. BuildGroup binds every toggle
 * through BindToggle and lays the toggles out under a bold header. The groups are stacked in a
 * scrollable panel, and every emission of the source observable clears the selection. The returned
 * IDisposable removes every click and change handler and ends the source subscription.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Media;
using Editing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Interaction;

public static class ToggleObservables
{
    /// <summary>
    /// Links one toggle to the selection in both directions and returns a handle that detaches both
    /// handlers.
    /// </summary>
    public static IDisposable BindToggle<T>(EditorWorkspace workspace, ToggleButton toggle, SelectionHolder selection, IObservable<T> source)
    {
        EventHandler<RoutedEventArgs> onClick = (sender, e) =>
        {
            // An unchecked toggle yields null, which F# reads as None, so clicking a checked
            // toggle off clears the selection.
            FSharpOption<EditorWorkspace> value = toggle.IsChecked == true
                ? FSharpOption<EditorWorkspace>.Some(workspace)
                : null;
            selection.Selection = value;
        };
        toggle.Click += onClick;

        var changed = (IDelegateEvent<EventHandler<EventArgs>>)selection.selectedEvent.Publish;
        EventHandler<EventArgs> onChanged = (sender, e) =>
        {
            // The toggle stays checked only when it is checked and the held selection equals Some
            // of its own workspace. Any other change, such as a different workspace being
            // selected, unchecks it.
            if (toggle.IsChecked == true && Equals(selection.selection, FSharpOption<EditorWorkspace>.Some(workspace)))
            {
                return;
            }
            toggle.IsChecked = false;
        };
        changed.AddHandler(onChanged);

        // The click handler is removed first, then the change handler.
        return new PairDisposable(
            () => toggle.Click -= onClick,
            () => changed.RemoveHandler(onChanged));
    }

    /// <summary>
    /// Each group is a pair of a title and a list of label, workspace and toggle entries. The
    /// toggles of all groups share one SelectionHolder.
    /// </summary>
    public static Tuple<Control, IDisposable> BuildToggleGroup<T>(
        FSharpList<Tuple<string, FSharpList<Tuple<string, EditorWorkspace, ToggleButton>>>> groups,
        SelectionHolder selection,
        IObservable<T> source)
    {
        var views = new List<Control>();
        var disposables = new List<IDisposable>();
        foreach (var group in groups)
        {
            Tuple<Control, IDisposable> built = BuildGroup(group, selection, source);
            views.Add(built.Item1);
            disposables.Add(built.Item2);
        }

        var stackPanel = new StackPanel();
        var scrollViewer = new ScrollViewer();
        foreach (var view in views)
        {
            stackPanel.Children.Add(view);
        }
        scrollViewer.Content = stackPanel;

        // Each value from source sets the selection to None; the value itself is ignored.
        IDisposable reset = source.Subscribe(new ActionObserver<T>(_ => selection.Selection = null));
        // The source subscription is disposed before the per-group bindings.
        IDisposable result = new GroupDisposable(disposables, reset);
        return new Tuple<Control, IDisposable>(scrollViewer, result);
    }

    private static Tuple<Control, IDisposable> BuildGroup<T>(
        Tuple<string, FSharpList<Tuple<string, EditorWorkspace, ToggleButton>>> group,
        SelectionHolder selection,
        IObservable<T> source)
    {
        FSharpList<Tuple<string, EditorWorkspace, ToggleButton>> items = group.Item2;
        string title = group.Item1;

        // The labels are collected with their toggles, but only the buttons are placed in the
        // grid.
        var toggles = new List<Tuple<string, ToggleButton>>();
        foreach (var item in items)
        {
            toggles.Add(new Tuple<string, ToggleButton>(item.Item1, item.Item3));
        }

        var disposables = new List<IDisposable>();
        foreach (var item in items)
        {
            disposables.Add(BindToggle(item.Item2, item.Item3, selection, source));
        }

        var header = new TextBlock();
        var panel = new StackPanel();
        header.Text = title;
        header.FontWeight = FontWeight.Bold;
        panel.Children.Add(header);

        // Each toggle gets its own row in a single auto-width column, so three items occupy rows
        // 0, 1 and 2.
        var grid = new Grid();
        for (int i = 0; i < toggles.Count; i++)
        {
            grid.RowDefinitions.Add(new RowDefinition());
        }
        grid.ColumnDefinitions.Add(new ColumnDefinition());
        grid.ColumnDefinitions[0].Width = GridLength.Auto;

        int row = 0;
        foreach (var entry in toggles)
        {
            ToggleButton toggle = entry.Item2;
            Grid.SetRow(toggle, row);
            Grid.SetColumn(toggle, 0);
            grid.Children.Add(toggle);
            row = row + 1;
        }
        panel.Children.Add(grid);

        IDisposable disposable = new DisposableList(disposables);
        return new Tuple<Control, IDisposable>(panel, disposable);
    }

    /// <summary>
    /// Forwards OnNext to the action and ignores errors and completion, so the source ending leaves
    /// the selection untouched.
    /// </summary>
    private sealed class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;

        public ActionObserver(Action<T> onNext)
        {
            this.onNext = onNext;
        }

        public void OnNext(T value)
        {
            onNext(value);
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }

    /// <summary>
    /// Runs the two actions in the order they were given.
    /// </summary>
    private sealed class PairDisposable : IDisposable
    {
        private readonly Action First;
        private readonly Action Second;

        public PairDisposable(Action first, Action second)
        {
            First = first;
            Second = second;
        }

        public void Dispose()
        {
            First();
            Second();
        }
    }

    private sealed class DisposableList : IDisposable
    {
        private readonly List<IDisposable> Disposables;

        public DisposableList(List<IDisposable> disposables)
        {
            Disposables = disposables;
        }

        public void Dispose()
        {
            foreach (var disposable in Disposables)
            {
                disposable.Dispose();
            }
        }
    }

    private sealed class GroupDisposable : IDisposable
    {
        private readonly List<IDisposable> Items;
        private readonly IDisposable Head;

        public GroupDisposable(List<IDisposable> items, IDisposable head)
        {
            Items = items;
            Head = head;
        }

        public void Dispose()
        {
            Head.Dispose();
            foreach (var item in Items)
            {
                item.Dispose();
            }
        }
    }
}
