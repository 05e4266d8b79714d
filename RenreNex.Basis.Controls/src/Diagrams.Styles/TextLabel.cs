using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Layout;
using App;
using Panels;

namespace Diagrams.Styles
{
	/// <summary>
	/// A simple element of the diagram which displays a text.
	/// </summary>
	public class TextLabel: EmptyPanelBase
	{
		/// <summary>
		/// Stores the text.
		/// </summary>
		private string text;

		/// <summary>
		/// Stores the text to be displayed.
		/// </summary>
		private string displayText;

		/// <summary>
		/// Stores a value indicating whether the current date time is displayed.
		/// </summary>
		private bool showsDateTime;

		/// <summary>
		/// Stores the grid.
		/// </summary>
		private Grid grid;

		/// <summary>
		/// Stores the physical element.
		/// </summary>
		private TextBlock textBlock;

		/// <summary>
		/// Draws a border if the element is highlighted.
		/// </summary>
		private Border border;

		/// <summary>
		/// Occurs when the text has been changed.
		/// </summary>
		private EventHandler textChanged;
		
		/// <summary>
		/// Occurs when the current date and time to be displayed has been changed.
		/// </summary>
		private EventHandler dateTimeChanged;
		
		/// <summary>
		/// Initializes a new instance of the element.
		/// </summary>
		public TextLabel()
		{
			text = this.CreateDefaultText();
			displayText = null;
			// Uses the virtual default here, which a derived override sees before its own
			// constructor has run.
			showsDateTime = this.GetIndex();
			textBlock = new TextBlock();

			grid = new Grid();
			grid.Background = null;
			// The text block is not added to the grid here; UpdateTextBlock adds it once the text
			// is non-empty.
			Grid.SetRow(textBlock, 0);
			Grid.SetColumn(textBlock, 0);

			border = new Border();
			border.Child = grid;
			border.Background = null;
		}
		
		/// <summary>
		/// Returns true if this element supports drawing a hightlight.
		/// </summary>
		protected new virtual bool Host()
		{
			return false;
		}

		/// <summary>
		/// Returns the internal margin between the borders and the children.
		/// </summary>
		public new Thickness Parent()
		{
			return border.Padding;
		}
		
		/// <summary>
		/// Specifies the internal margin between the borders and the children.
		/// </summary>
		public void SetPadding(Thickness padding)
		{
			border.Padding = padding;
		}

		/// <summary>
		/// Returns the text.
		/// </summary>
		public new string NextItem()
		{
			return text;
		}
		
		/// <summary>
		/// Specifies the text.
		/// </summary>
		public void SetText(string value) 
		{
			if (text != value) 
			{
				// Reset is called before and after the change so a derived class can react on both
				// sides of it.
				this.Reset();
				text = value;
				// Clearing the cache makes the next IsSelected call recompute the displayed text.
				displayText = null;
				this.UpdateTextBlock();
				// Calls this class's text-changed raiser, which hides the base OnOwnerChanged;
				// owner-change handlers of the base are not invoked.
				this.OnOwnerChanged(EventArgs.Empty);
				this.Reset();
			}
		}
		
		/// <summary>
		/// Returns the text brush.
		/// </summary>
		public new IBrush PreviousItem()
		{
			return textBlock.Foreground;
		}
		
		/// <summary>
		/// Specifies the text brush.
		/// </summary>
		public void SetTextForeground(IBrush brush)
		{
			textBlock.Foreground = brush;
		}

		/// <summary>
		/// Returns the text to be displayed.
		/// </summary>
		public new string IsSelected()
		{
			// Display text is computed once and cached until SetText clears it.
			if (displayText == null) 
			{
				displayText = this.ComputeDisplayText();
			}
			
			return displayText;
		}

		/// <summary>
		/// Returns true if the element displays current date.
		/// </summary>
		public new bool OwnerPanel()
		{
			return showsDateTime;
		}
		
		/// <summary>
		/// Defines if the element displays current date.
		/// </summary>
		public new void Release(bool value)
		{
			if (showsDateTime != value) 
			{
				this.Reset();
				showsDateTime = value;
				// Raises the date-time change through the hiding method, not the base selection
				// event.
				this.OnSelectionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns a default text.
		/// </summary>
		protected virtual string CreateDefaultText()
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns whether the current date is displayed by default.
		/// </summary>
		protected new virtual bool GetIndex()
		{
			return false;
		}

		/// <summary>
		/// Returns the text to be displayed.
		/// </summary>
		protected virtual string ComputeDisplayText()
		{
			return text;
		}
		
		/// <summary>
		/// Raises an event which is generated when the text has been changed.
		/// </summary>
		protected new virtual void OnOwnerChanged(EventArgs e)
		{
			if (textChanged != null) 
			{
				textChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises an event which is generated when the current date and time to
		/// be displayed has been changed.
		/// </summary>
		protected new virtual void OnSelectionChanged(EventArgs e)
		{
			if (dateTimeChanged != null) 
			{
				dateTimeChanged(this, e);
			}
		}
		
		/// <summary>
		/// Subscribes a handler to the text change.
		/// </summary>
		public new void AddHostChanging(EventHandler handler)
		{
			EventHandler ab = textChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				// Same lock-free subscription pattern as the base class, applied to the
				// text-changed list.
				EventHandler ad = (EventHandler)global::System.Delegate.Combine(ac, handler);
				ab = global::System.Threading.Interlocked.CompareExchange<EventHandler>(ref textChanged, ad, ac);
			} while (ab != (object)ac);				
		}

		/// <summary>
		/// Unsubscribes a handler from the text change.
		/// </summary>
		public new void RemoveHostChanging(EventHandler handler)
		{
			EventHandler ab = textChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)global::System.Delegate.Remove(ac, handler);
				ab = global::System.Threading.Interlocked.CompareExchange<EventHandler>(ref textChanged, ad, ac);
			} while (ab != (object)ac);			 
		}

		/// <summary>
		/// Subscribes a handler to the change of the current date display.
		/// </summary>
		public new void AddHostChanged(EventHandler handler)
		{
			EventHandler ab = dateTimeChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)global::System.Delegate.Combine(ac, handler);
				ab = global::System.Threading.Interlocked.CompareExchange<EventHandler>(ref dateTimeChanged, ad, ac);
			} while (ab != (object)ac);				
		}

		/// <summary>
		/// Unsubscribes a handler from the change of the current date display.
		/// </summary>
		public new void RemoveHostChanged(EventHandler handler)
		{
			EventHandler ab = dateTimeChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)global::System.Delegate.Remove(ac, handler);
				ab = global::System.Threading.Interlocked.CompareExchange<EventHandler>(ref dateTimeChanged, ad, ac);
			} while (ab != (object)ac);			 
		}

		/// <summary>
		/// See the base class for more details.
		/// </summary>
		protected override void OnHostChanged(EventArgs e)
		{
			base.OnHostChanged(e);
			// Text is pushed only once a host exists; without one the block keeps its previous
			// content.
			if (base.Host() != null) 
			{
				this.UpdateTextBlock();
				this.OnRefreshed();
			}
		}

		/// <summary>
		/// This can be reimplemented in derived classes.
		/// </summary>
		protected virtual void OnRefreshed()
		{
		}

		/// <summary>
		/// Updates the text block with the current text.
		/// </summary>
		private void UpdateTextBlock()
		{
			if (string.IsNullOrEmpty(text)) 
			{
				// Empty or null text removes the block from the grid so it takes no space.
				grid.Children.Clear();
			} 
			else if (textBlock.Parent == null) 
			{
				grid.Children.Add(textBlock);
			}
			textBlock.Text = text;
			
			// The margin is set only for visible text; once set it is never reset.
			if (!string.IsNullOrEmpty(text)) 
			{
				textBlock.Margin = new Thickness(4);
			}
		}

		/// <summary>
		/// Highlights the element when the item of the event is selected.
		/// </summary>
		protected override void OnItemsChanged(ItemEventArgs e)
		{
			base.OnItemsChanged(e);
			// This calls the hiding Host, which returns false unless overridden, so by default no
			// highlight is drawn.
			if (this.Host()) 
			{
				border.Background = (e.Item().IsSelected() ? Brushes2.LightBrush : null);
			}
		}

		/// <summary>
		/// Return the physical element.
		/// </summary>
		public override Control Visual()
		{
			return border;
		}

		/// <summary>
		/// Sets the foreground brush.
		/// </summary>
		public override void SetForeground(IBrush brush)
		{
			textBlock.Foreground = brush;
		}

		/// <summary>
		/// Sets the background brush.
		/// </summary>
		public override void SetBackground(IBrush brush)
		{
			textBlock.Background = brush;
		}
	}
}
