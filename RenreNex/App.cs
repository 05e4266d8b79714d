using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;

namespace RenreNex
{
    /// <summary>
    /// The application: the Fluent theme and the main window.
    /// </summary>
    public class App : Application
    {
        public override void Initialize()
        {
            Styles.Add(new FluentTheme());
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.MainWindow = new Window { Title = "RenreNex", Width = 1024, Height = 768 };
            }
            base.OnFrameworkInitializationCompleted();
        }
    }
}
