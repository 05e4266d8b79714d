/*
 * Drives the project form's subdomain editor through its UI on the headless platform. Menu items
 * are found by header in the logical tree, buttons by caption, and clicks are raised as routed
 * events. The editor is reached through the form's private editSubdomainForm field after it is
 * opened from the menu, so the helpers depend on that field name and on the menu headers. The
 * tests check validation messages, the model's subdomain list, the menu check of the simulated
 * subdomain, save, undo and reopen, and that closing the project window closes the editor.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using RenreNex.UI.Domains;
using RenreNex.UI.Projects;
using Xunit;

namespace RenreNex.Tests
{
    public class SubdomainEditorTests
    {
        private static MenuItem SimulationItem(ProjectForm form, string header)
        {
            // Closing and reopening the "Sub_domain specs" menu rebuilds its submenu from the
            // current subdomains before the item is looked up; Single and First throw if nothing
            // matches.
            MenuItem specs = form.RootControl.GetLogicalDescendants().OfType<MenuItem>().Single(m => (string)m.Header == "Sub_domain specs");
            specs.Close();
            specs.Open();
            return specs.Items.OfType<MenuItem>().First(m => (string)m.Header == header);
        }

        private static SubdomainEditor OpenEditor(ProjectForm form)
        {
            SimulationItem(form, "Edit subdomain...").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            // Lets work posted by the click run before the private field is read.
            Dispatcher.UIThread.RunJobs();
            // Reflection on the private field; a renamed field makes GetField return null and this
            // line throw.
            var window = (SubdomainForm)typeof(ProjectForm).GetField("editSubdomainForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            return window.DiagramEditor;
        }

        private static void Press(SubdomainEditor editor, string text)
        {
            // Single throws unless exactly one button has this caption.
            editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == text).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>Simulation > Subdomain specs > Edit subdomain... adds subdomains with their names and titles; an empty or repeated name is refused; OK gives them to the project, which lists them in the menu, saves them and undoes them.</summary>
        [AvaloniaFact]
        public void SubdomainsAreEditedListedAndSaved()
        {
            var form = new ProjectForm();
            var window = new Window { Content = form.RootControl };
            window.Show();
            form.HookWindowEvents();
            form.FileManager.OpenFromArgs(new string[0]);

            SubdomainEditor editor = OpenEditor(form);
            Press(editor, "Add");
            Press(editor, "Add");
            // The editor shows the name box, then the title box, of the selected subdomain; the
            // name Subdomain1 clashes with the other added subdomain, which keeps that name in the
            // final list.
            TextBox[] boxes = editor.GetLogicalDescendants().OfType<TextBox>().ToArray();
            boxes[0].Text = "Subdomain1";
            // The last TextBlock is the message line that OK and Apply fill.
            TextBlock message = editor.GetLogicalDescendants().OfType<TextBlock>().Last();
            Press(editor, "OK");
            Assert.Equal("The name Subdomain1 is used by another subdomain.", message.Text);
            boxes[0].Text = "";
            Press(editor, "Apply");
            Assert.Equal("The name of a subdomain cannot be empty.", message.Text);
            // A refused OK or Apply leaves the model with no subdomains.
            Assert.Equal(0, form.Model.Model().Subdomains().Count);

            boxes[0].Text = "Tank";
            boxes[1].Text = "The tank alone";
            Press(editor, "OK");
            var subdomains = form.Model.Model().Subdomains();
            Assert.Equal(new[] { "Subdomain1", "Tank" }, subdomains.Cast<Model.Subdomain>().Select(s => s.GetName()));
            Assert.Equal("The tank alone", subdomains.GetSubdomain(1).GetCaption().GetText());
            // The change is recorded as a modification, which the Undo below reverses.
            Assert.True(form.Simulation.HasAnyModification());

            // Each subdomain gets a menu item under its name; clicking it makes that subdomain the
            // simulated one, and the reopened menu shows it checked.
            SimulationItem(form, "Tank").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Assert.Same(subdomains.GetSubdomain(1), form.Model.Model().SimulatedSubdomain());
            Assert.True(SimulationItem(form, "Tank").IsChecked);

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                // Writing the private filePath field sets the save target, so Save goes to a fresh
                // temporary file.
                typeof(ProjectFile).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.FileManager, path);
                form.FileManager.Save();
                // Undo empties the same list object held in subdomains, which the reopened file
                // fills again.
                form.Simulation.Undo();
                Assert.Equal(0, subdomains.Count);
                form.FileManager.OpenFile(path);
                Assert.Equal("The tank alone", subdomains.GetSubdomain(1).GetCaption().GetText());
                Assert.Equal("Subdomain1", OpenEditor(form).GetLogicalDescendants().OfType<ListBox>().Single().Items[0]);
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(path);
            }
        }

        /// <summary>The subdomain editor opens on the first subdomain with its name and title, Apply off, and applies the name typed there.</summary>
        [AvaloniaFact]
        public void EditorShowsAndAppliesTheFirstSubdomain()
        {
            var form = new ProjectForm();
            new Window { Content = form.RootControl }.Show();
            form.FileManager.OpenFromArgs(new string[0]);
            SubdomainEditor editor = OpenEditor(form);
            Press(editor, "Add");
            // The last TextBox is the title box of the new subdomain.
            editor.GetLogicalDescendants().OfType<TextBox>().Last().Text = "The lake";
            Press(editor, "OK");

            editor = OpenEditor(form);
            // Lets the reopened editor settle before Apply is checked as off.
            Dispatcher.UIThread.RunJobs();
            Button apply = editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "Apply");
            Assert.False(apply.IsEnabled);
            TextBox[] boxes = editor.GetLogicalDescendants().OfType<TextBox>().ToArray();
            Assert.Equal(("Subdomain1", "The lake"), (boxes[0].Text, boxes[1].Text));
            boxes[0].Text = "Lake";
            // Processes the text change, which turns Apply on.
            Dispatcher.UIThread.RunJobs();
            Assert.True(apply.IsEnabled);
            Press(editor, "Apply");
            Assert.Equal("Lake", form.Model.Model().Subdomains().GetSubdomain(0).GetName());
        }

        /// <summary>Closing the project window closes the subdomain editor's window with it.</summary>
        [AvaloniaFact]
        public void ClosingTheWindowClosesTheEditor()
        {
            var form = new ProjectForm();
            var window = new Window { Content = form.RootControl };
            window.Show();
            // Ties the form to the host window's events, through which the close at the end
            // reaches the editor.
            form.HookWindowEvents();
            form.FileManager.OpenFromArgs(new string[0]);
            var editorWindow = TopLevel.GetTopLevel(OpenEditor(form));
            Assert.True(editorWindow.IsVisible);

            window.Close();
            // The queued close of the editor's window runs before its visibility is checked.
            Dispatcher.UIThread.RunJobs();
            Assert.False(editorWindow.IsVisible);
        }
    }
}
