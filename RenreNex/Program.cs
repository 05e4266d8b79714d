/*
 * Starts the Avalonia desktop app, configuring App with detected platform backends and running it
 * with the command-line arguments under the classic desktop lifetime.
 */
using System;
using Avalonia;

namespace RenreNex
{
    /// <summary>
    /// The program's start.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }

        public static AppBuilder BuildAvaloniaApp()
        {
            return AppBuilder.Configure<App>().UsePlatformDetect();
        }
    }
}
