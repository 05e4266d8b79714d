using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using RenreNex.UI.Utils;
using Xunit;

namespace RenreNex.Tests
{
    public class UiResourcesTests
    {
        /// <summary>A message popup opens with its button caption read from the library's strings, and OK confirms it.</summary>
        [AvaloniaFact]
        public void MessageControlOpensWithItsStrings()
        {
            var control = new MessageControl("The model is empty.");
            var window = new Window { Content = control };
            window.Show();
            bool confirmed = false;
            control.Confirmed += (s, e) => confirmed = true;
            Assert.Equal("OK", control.OkButton.Content);
            control.OkButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.True(confirmed);
        }
    }
}
