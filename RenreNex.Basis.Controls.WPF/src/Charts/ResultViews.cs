/*
 * Builds result-display pieces: a factory that wraps name and value arrays in a ResultProbe used
 * as an Eventive handler, and a helper that adds a centered caption and a read-only value box to a
 * results panel.
 */
namespace Charts {
    using System.Windows.Controls;
    using System.Windows;

    internal static class ResultViews {
        internal static Microsoft.FSharp.Core.FSharpFunc<T, Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>> CreateResultHandler<T>(Microsoft.FSharp.Core.FSharpOption<string[]>[] names, Simulation.Qualeto.Results.ResultValue<string>[] values) {
            // The probe is returned as the F# function type, so ResultProbe<T> must convert to
            // that type.
            return new ResultRecording.ResultProbe<T>(names, values);
        }

        internal static void AddLabeledValueRow<T>(ResultsPanel panel, T value, string label) {
            var caption = new TextBlock();
            caption.FontWeight = System.Windows.FontWeights.Medium;
            caption.Text = label;
            caption.HorizontalAlignment = HorizontalAlignment.Center;
            caption.Margin = new System.Windows.Thickness(0, 10, 0, 10);

            var valueBox = new TextBox();
            valueBox.IsReadOnly = true;
            // Width and height come from the panel's br.contents object, so it must be set before
            // any row is added.
            valueBox.Width = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ResultsPanel>(panel.br.contents).b();
            valueBox.Height = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ResultsPanel>(panel.br.contents).cd();

            var target = valueBox;
            var item = value;
            // value must not be null, because ToString is called on it directly.
            target.Text = item.ToString();
            valueBox.Margin = new System.Windows.Thickness(10, 0, 0, 0);
            valueBox.HorizontalAlignment = HorizontalAlignment.Left;
            // The caption is added before the box so it comes first among bq's children; the
            // returned indices are not used.
            int index = panel.bq.Children.Add(caption);

            index = panel.bq.Children.Add(valueBox);
        }
    }
}
