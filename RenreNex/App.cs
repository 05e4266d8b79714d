/*
 * An Avalonia application that adds the Fluent theme and the data grid's Fluent styles, then, on a
 * classic desktop, makes a window showing the project form's root control.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using RenreNex.UI.Projects;

namespace RenreNex
{
    /// <summary>
    /// The application: the Fluent theme, with the data grid's, and the main window, which holds
    /// the project window.
    /// </summary>
    public class App : Application
    {
        public override void Initialize()
        {
            Styles.Add(new FluentTheme());
            // The Fluent theme holds no styles for DataGrid, so they are loaded from the DataGrid
            // assembly.
            Styles.Add(new StyleInclude(new System.Uri("avares://RenreNex/")) { Source = new System.Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") });
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                ProjectForm form = new ProjectForm();
                Window window = new Window { Title = "RenreNex", Width = 1024, Height = 768, Content = form.RootControl };
                // Window events are hooked and files from the command line are opened only once
                // the window has opened; null arguments become an empty array.
                window.Opened += (sender, e) =>
                {
                    form.HookWindowEvents();
                    form.FileManager.OpenFromArgs(desktop.Args ?? new string[0]);
                };
                // The form is disposed when the desktop application exits.
                desktop.Exit += (sender, e) => form.Dispose();
                desktop.MainWindow = window;
                desktop.ShutdownMode = ShutdownMode.OnMainWindowClose;
            }
            base.OnFrameworkInitializationCompleted();
        }
    }
}
