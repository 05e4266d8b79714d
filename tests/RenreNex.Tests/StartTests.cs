/*
 * Starts the App on Avalonia's headless platform, which the AvaloniaTestApplication attribute sets
 * up through TestApp.BuildAvaloniaApp, and checks that framework initialization gives the lifetime
 * a main window titled RenreNex.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(RenreNex.Tests.TestApp))]

namespace RenreNex.Tests
{
    public static class TestApp
    {
        public static AppBuilder BuildAvaloniaApp() =>
            AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }

    public class StartTests
    {
        /// <summary>The App, started headless, opens its main window.</summary>
        [AvaloniaFact]
        public void AppOpensMainWindow()
        {
            var lifetime = new ClassicDesktopStyleApplicationLifetime();
            var app = new App { ApplicationLifetime = lifetime };
            // Called by hand after a classic desktop lifetime is attached, so the App has a
            // lifetime on which to set MainWindow.
            app.OnFrameworkInitializationCompleted();
            Assert.NotNull(lifetime.MainWindow);
            lifetime.MainWindow.Show();
            Assert.Equal("RenreNex", lifetime.MainWindow.Title);
        }
    }
}
