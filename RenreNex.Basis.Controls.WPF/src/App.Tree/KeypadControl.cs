/*
 * Builds an on-screen keypad for entering equation tokens and turns each button press into an
 * event. The constructor creates the buttons with CreateButton, attaches a click handler to each,
 * places them on a six-row, seven-column star grid through LayoutButtons, and shows that grid as
 * the control's content. Most click handlers pass a fixed Lexemes value to SelectToken, which
 * wraps it in LexemeEventArgs and raises the token event through OnTokenSelected. The backspace
 * button raises its own event instead. Subscribers attach through paired Add and Remove methods,
 * which update each delegate field with a compare-and-swap loop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Tree;

public class KeypadControl : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The button fields are declared nullable, but the constructor assigns every one of them
    /// before it returns, so later code can use them as non-null.
    /// </summary>
    private System.Windows.Controls.Button? openParenButton;

    private System.Windows.Controls.Button? closeParenButton;

    private System.Windows.Controls.Button? notButton;

    private System.Windows.Controls.Button? andButton;

    private System.Windows.Controls.Button? orButton;

    private System.Windows.Controls.Button? verticalBarButton;

    private System.Windows.Controls.Button? digit0Button;

    private System.Windows.Controls.Button? digit1Button;

    private System.Windows.Controls.Button? digit2Button;

    private System.Windows.Controls.Button? digit3Button;

    private System.Windows.Controls.Button? digit4Button;

    private System.Windows.Controls.Button? digit5Button;

    private System.Windows.Controls.Button? digit6Button;

    private System.Windows.Controls.Button? digit7Button;

    private System.Windows.Controls.Button? digit8Button;

    private System.Windows.Controls.Button? digit9Button;

    private System.Windows.Controls.Button? commaButton;

    private System.Windows.Controls.Button? dotButton;

    private System.Windows.Controls.Button? spaceButton;

    private System.Windows.Controls.Button? backspaceButton;

    private System.Windows.Controls.Button? equalButton;

    private System.Windows.Controls.Button? notEqualButton;

    private System.Windows.Controls.Button? greaterThanOrEqualButton;

    private System.Windows.Controls.Button? greaterThanButton;

    private System.Windows.Controls.Button? lessThanOrEqualButton;

    private System.Windows.Controls.Button? lessThanButton;

    private System.Windows.Controls.Button? divideButton;

    private System.Windows.Controls.Button? multiplyButton;

    private System.Windows.Controls.Button? minusButton;

    private System.Windows.Controls.Button? plusButton;

    private System.Windows.Controls.Button? exponentButton;

    /// <summary>
    /// The grid is built once in the constructor and becomes the control's Content, so it holds
    /// every button that is visible on the keypad.
    /// </summary>
    private System.Windows.Controls.Grid? grid;

    /// <summary>
    /// Holds the multicast list of token subscribers. It is changed only through AddTokenSelected
    /// and RemoveTokenSelected, and it is invoked with this control as sender and a
    /// LexemeEventArgs.
    /// </summary>
    private SeriesAddedHandler? tokenSelected;

    /// <summary>
    /// Holds the backspace subscribers, which are changed only by AddBackspaceRequested and
    /// RemoveBackspaceRequested. It stays null until the first handler is added.
    /// </summary>
    private System.EventHandler? backspaceRequested;

    /// <summary>
    /// Holds the clear subscribers, which are changed only by AddClearRequested and
    /// RemoveClearRequested. OnClearRequested raises it.
    /// </summary>
    private System.EventHandler? clearRequested;

    public KeypadControl()
    {
        // The order in which buttons are created here has no effect on where they appear. Grid
        // positions come from LayoutButtons, and child order comes from the array built below.
        openParenButton = CreateButton("(");
        openParenButton.Click += OnOpenParenClick;
        closeParenButton = CreateButton(")");
        closeParenButton.Click += OnCloseParenClick;
        notButton = CreateButton("not");
        notButton.Click += OnNotClick;
        andButton = CreateButton("and");
        andButton.Click += OnAndClick;
        orButton = CreateButton("or");
        orButton.Click += OnOrClick;
        verticalBarButton = CreateButton("|");
        verticalBarButton.Click += OnVerticalBarClick;
        digit7Button = CreateButton("7");
        digit7Button.Click += OnDigit7Click;
        digit8Button = CreateButton("8");
        digit8Button.Click += OnDigit8Click;
        digit9Button = CreateButton("9");
        digit9Button.Click += OnDigit9Click;
        digit4Button = CreateButton("4");
        digit4Button.Click += OnDigit4Click;
        digit5Button = CreateButton("5");
        digit5Button.Click += OnDigit5Click;
        digit6Button = CreateButton("6");
        digit6Button.Click += OnDigit6Click;
        digit1Button = CreateButton("1");
        digit1Button.Click += OnDigit1Click;
        digit2Button = CreateButton("2");
        digit2Button.Click += OnDigit2Click;
        digit3Button = CreateButton("3");
        digit3Button.Click += OnDigit3Click;
        digit0Button = CreateButton("0");
        digit0Button.Click += OnDigit0Click;
        commaButton = CreateButton(",");
        commaButton.Click += OnCommaClick;
        dotButton = CreateButton(".");
        dotButton.Click += OnDotClick;
        spaceButton = CreateButton("");
        spaceButton.Click += OnSpaceClick;
        backspaceButton = CreateButton("«");
        backspaceButton.Click += OnBackspaceClick;
        equalButton = CreateButton("==");
        equalButton.Click += OnEqualClick;
        notEqualButton = CreateButton("!=");
        notEqualButton.Click += OnNotEqualClick;
        greaterThanButton = CreateButton(">");
        greaterThanButton.Click += OnGreaterThanClick;
        greaterThanOrEqualButton = CreateButton(">=");
        greaterThanOrEqualButton.Click += OnGreaterThanOrEqualClick;
        lessThanButton = CreateButton("<");
        lessThanButton.Click += OnLessThanClick;
        lessThanOrEqualButton = CreateButton("<=");
        lessThanOrEqualButton.Click += OnLessThanOrEqualClick;
        divideButton = CreateButton("/");
        divideButton.Click += OnDivideClick;
        multiplyButton = CreateButton("*");
        multiplyButton.Click += OnMultiplyClick;
        minusButton = CreateButton("-");
        minusButton.Click += OnMinusClick;
        plusButton = CreateButton("+");
        plusButton.Click += OnPlusClick;
        exponentButton = CreateButton("^");
        exponentButton.Click += OnExponentClick;
        grid = new System.Windows.Controls.Grid();
        // A new RowDefinition has a default height of one star, so the six rows share the height
        // equally. For example, a control 300 units tall gives each row 50.
        for (int i = 0; i < 6; i++)
        {
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
        }

        // With seven columns of one star each, a control 350 units wide gives each column 50
        // units. A button that spans two columns therefore gets 100 units, less its margins.
        for (int j = 0; j < 7; j++)
        {
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            grid.ColumnDefinitions[j].Width = new System.Windows.GridLength(1.0, System.Windows.GridUnitType.Star);
            // Equal star widths already keep the columns equal when the control is stretched, so
            // no size group is set; a shared group would make star columns act as auto.
            grid.ColumnDefinitions[j].SharedSizeGroup = null;
        }

        System.Windows.Controls.Grid.SetIsSharedSizeScope(grid, true);
        // LayoutButtons has to run after every button has been created, because Grid.SetRow and
        // Grid.SetColumn throw when they are given a null element.
        LayoutButtons();
        // The grid's children are added in this array's order, and keyboard Tab navigation follows
        // that child order rather than the row and column positions. The array lists 30 buttons.
        System.Windows.Controls.Button[] buttons = new System.Windows.Controls.Button[]
        {
            openParenButton, closeParenButton, backspaceButton, exponentButton, digit7Button, digit8Button, digit9Button, multiplyButton, digit4Button, digit5Button,
            digit6Button, divideButton, digit1Button, digit2Button, digit3Button, minusButton, digit0Button, dotButton, plusButton, spaceButton,
            commaButton, notButton, andButton, orButton, equalButton, notEqualButton, lessThanOrEqualButton, lessThanButton, greaterThanOrEqualButton, greaterThanButton
        };
        // Row and column numbers were attached before these buttons are added. The Grid reads
        // those attached properties at layout time, so the order of these two steps does not
        // matter.
        foreach (System.Windows.Controls.Button button in buttons)
        {
            grid.Children.Add(button);
        }

        // Setting Content hands the grid to the UserControl. Until this line runs, none of the
        // buttons is shown.
        Content = grid;
    }

    /// <summary>
    /// Places the buttons in four areas. Columns 0 to 2 hold the digits in a calculator pattern,
    /// with 7-8-9 in row 1 down to 0 and the dot in row 4. Column 3 holds the arithmetic operators
    /// in rows 1 to 5. Columns 5 and 6 hold the logic and comparison keys. No button is placed in
    /// column 4, so that star column stays empty between the blocks.
    /// </summary>
    private void LayoutButtons()
    {
        System.Windows.Controls.Grid.SetRow(openParenButton, 0);
        System.Windows.Controls.Grid.SetColumn(openParenButton, 0);
        System.Windows.Controls.Grid.SetRow(closeParenButton, 0);
        System.Windows.Controls.Grid.SetColumn(closeParenButton, 1);
        System.Windows.Controls.Grid.SetRow(backspaceButton, 0);
        System.Windows.Controls.Grid.SetColumn(backspaceButton, 2);
        // Backspace covers columns 2 and 3 of row 0, which puts it directly above the exponent key
        // in column 3.
        System.Windows.Controls.Grid.SetColumnSpan(backspaceButton, 2);
        System.Windows.Controls.Grid.SetRow(notButton, 0);
        System.Windows.Controls.Grid.SetColumn(notButton, 5);
        // The not, and and or keys each span columns 5 and 6, and they are stacked in rows 0, 1
        // and 2.
        System.Windows.Controls.Grid.SetColumnSpan(notButton, 2);
        System.Windows.Controls.Grid.SetRow(andButton, 1);
        System.Windows.Controls.Grid.SetColumn(andButton, 5);
        System.Windows.Controls.Grid.SetColumnSpan(andButton, 2);
        System.Windows.Controls.Grid.SetRow(orButton, 2);
        System.Windows.Controls.Grid.SetColumn(orButton, 5);
        System.Windows.Controls.Grid.SetColumnSpan(orButton, 2);
        System.Windows.Controls.Grid.SetRow(digit7Button, 1);
        System.Windows.Controls.Grid.SetColumn(digit7Button, 0);
        System.Windows.Controls.Grid.SetRow(digit8Button, 1);
        System.Windows.Controls.Grid.SetColumn(digit8Button, 1);
        System.Windows.Controls.Grid.SetRow(digit9Button, 1);
        System.Windows.Controls.Grid.SetColumn(digit9Button, 2);
        System.Windows.Controls.Grid.SetRow(digit4Button, 2);
        System.Windows.Controls.Grid.SetColumn(digit4Button, 0);
        System.Windows.Controls.Grid.SetRow(digit5Button, 2);
        System.Windows.Controls.Grid.SetColumn(digit5Button, 1);
        System.Windows.Controls.Grid.SetRow(digit6Button, 2);
        System.Windows.Controls.Grid.SetColumn(digit6Button, 2);
        System.Windows.Controls.Grid.SetRow(digit1Button, 3);
        System.Windows.Controls.Grid.SetColumn(digit1Button, 0);
        System.Windows.Controls.Grid.SetRow(digit2Button, 3);
        System.Windows.Controls.Grid.SetColumn(digit2Button, 1);
        System.Windows.Controls.Grid.SetRow(digit3Button, 3);
        System.Windows.Controls.Grid.SetColumn(digit3Button, 2);
        System.Windows.Controls.Grid.SetRow(digit0Button, 4);
        System.Windows.Controls.Grid.SetColumn(digit0Button, 0);
        // The zero key spans columns 0 and 1 of row 4, so the dot key beside it sits in column 2,
        // below the 3 key.
        System.Windows.Controls.Grid.SetColumnSpan(digit0Button, 2);
        System.Windows.Controls.Grid.SetRow(dotButton, 4);
        System.Windows.Controls.Grid.SetColumn(dotButton, 2);
        System.Windows.Controls.Grid.SetRow(commaButton, 5);
        System.Windows.Controls.Grid.SetColumn(commaButton, 2);
        System.Windows.Controls.Grid.SetRow(spaceButton, 5);
        System.Windows.Controls.Grid.SetColumn(spaceButton, 0);
        // Space spans columns 0 and 1 of row 5, mirroring the zero key above it, and the comma
        // takes column 2.
        System.Windows.Controls.Grid.SetColumnSpan(spaceButton, 2);
        // Rows 3 to 5 of columns 5 and 6 hold the comparison keys in pairs: == and != in row 3, <=
        // and < in row 4, >= and > in row 5.
        System.Windows.Controls.Grid.SetRow(equalButton, 3);
        System.Windows.Controls.Grid.SetColumn(equalButton, 5);
        System.Windows.Controls.Grid.SetRow(notEqualButton, 3);
        System.Windows.Controls.Grid.SetColumn(notEqualButton, 6);
        System.Windows.Controls.Grid.SetRow(lessThanOrEqualButton, 4);
        System.Windows.Controls.Grid.SetColumn(lessThanOrEqualButton, 5);
        System.Windows.Controls.Grid.SetRow(lessThanButton, 4);
        System.Windows.Controls.Grid.SetColumn(lessThanButton, 6);
        System.Windows.Controls.Grid.SetRow(greaterThanOrEqualButton, 5);
        System.Windows.Controls.Grid.SetColumn(greaterThanOrEqualButton, 5);
        System.Windows.Controls.Grid.SetRow(greaterThanButton, 5);
        System.Windows.Controls.Grid.SetColumn(greaterThanButton, 6);
        // Column 3 lists the operators from top to bottom as ^, *, /, - and +, in rows 1 through
        // 5.
        System.Windows.Controls.Grid.SetRow(exponentButton, 1);
        System.Windows.Controls.Grid.SetColumn(exponentButton, 3);
        System.Windows.Controls.Grid.SetRow(multiplyButton, 2);
        System.Windows.Controls.Grid.SetColumn(multiplyButton, 3);
        System.Windows.Controls.Grid.SetRow(divideButton, 3);
        System.Windows.Controls.Grid.SetColumn(divideButton, 3);
        System.Windows.Controls.Grid.SetRow(minusButton, 4);
        System.Windows.Controls.Grid.SetColumn(minusButton, 3);
        System.Windows.Controls.Grid.SetRow(plusButton, 5);
        System.Windows.Controls.Grid.SetColumn(plusButton, 3);
    }

    /// <summary>
    /// Makes one keypad button with the given label. Stretch alignment on both axes makes the
    /// button fill its grid cell. The label is centered horizontally inside the button.
    /// </summary>
    private static System.Windows.Controls.Button CreateButton(string text)
    {
        System.Windows.Controls.Button button = new System.Windows.Controls.Button();
        button.Content = text;
        button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
        button.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        button.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
        // A margin of 1 on every side leaves a 2-unit gap between neighbouring buttons, and a
        // 1-unit gap at the grid's outer edge.
        button.Margin = new System.Windows.Thickness(1.0);
        return button;
    }

    /// <summary>
    /// Each of these token handlers ignores the sender and the routed arguments. It forwards one
    /// fixed Lexemes member to SelectToken, so a click and a direct SelectToken call with the same
    /// lexeme look the same to subscribers.
    /// </summary>
    private void OnOpenParenClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.OpenParen);
    }

    private void OnCloseParenClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.CloseParen);
    }

    private void OnDigit0Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit0);
    }

    private void OnDigit1Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit1);
    }

    private void OnDigit2Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit2);
    }

    private void OnDigit3Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit3);
    }

    private void OnDigit4Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit4);
    }

    private void OnDigit5Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit5);
    }

    private void OnDigit6Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit6);
    }

    private void OnDigit7Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit7);
    }

    private void OnDigit8Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit8);
    }

    private void OnDigit9Click(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Digit9);
    }

    private void OnCommaClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Comma);
    }

    private void OnDotClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Dot);
    }

    private void OnSpaceClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Space);
    }

    private void OnDivideClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Divide);
    }

    private void OnMultiplyClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Multiply);
    }

    private void OnMinusClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Minus);
    }

    private void OnPlusClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Plus);
    }

    private void OnExponentClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.ExponentOperator);
    }

    private void OnNotClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Not);
    }

    private void OnAndClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.And);
    }

    private void OnOrClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Or);
    }

    private void OnVerticalBarClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.VerticalBar);
    }

    private void OnEqualClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.Equal);
    }

    private void OnNotEqualClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.NotEqual);
    }

    private void OnGreaterThanClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.GreaterThan);
    }

    private void OnGreaterThanOrEqualClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.GreaterThanOrEqual);
    }

    private void OnLessThanClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.LessThan);
    }

    private void OnLessThanOrEqualClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectToken(RenreNex.UI.Equations.Lexemes.LessThanOrEqual);
    }

    /// <summary>
    /// The click's RoutedEventArgs is passed to backspace subscribers as their EventArgs, so a
    /// subscriber can cast it back to read routing details such as the source.
    /// </summary>
    private void OnBackspaceClick(object sender, System.Windows.RoutedEventArgs e)
    {
        OnBackspaceRequested(e);
    }

    /// <summary>
    /// Public, so other code can raise the token event just as a button press would. Each call
    /// creates a new LexemeEventArgs around the given lexeme and raises it through the virtual
    /// OnTokenSelected.
    /// </summary>
    public void SelectToken(Lexeme lexeme)
    {
        OnTokenSelected(new LexemeEventArgs(lexeme));
    }

    /// <summary>
    /// Follows the same pattern as OnBackspaceClick: the click's arguments are passed unchanged to
    /// OnClearRequested.
    /// </summary>
    private void OnClearClick(object sender, System.Windows.RoutedEventArgs e)
    {
        OnClearRequested(e);
    }

    /// <summary>
    /// Adds a handler without a lock. The loop builds a combined delegate from a snapshot, and
    /// CompareExchange stores it only if the field still holds that snapshot. If another thread
    /// changed the field in between, CompareExchange returns the newer value and the loop retries
    /// with it. Delegates are immutable, so a failed attempt leaves nothing behind. Adding the same
    /// handler twice appends it twice, and it then runs twice on each raise.
    /// </summary>
    public void AddTokenSelected(SeriesAddedHandler handler)
    {
        SeriesAddedHandler? current = tokenSelected;
        SeriesAddedHandler? previous;
        do
        {
            previous = current;
            SeriesAddedHandler? combined = (SeriesAddedHandler?)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref tokenSelected, combined, previous);
        }
        while ((object?)current != previous);
    }

    /// <summary>
    /// Uses the same retry loop as AddTokenSelected, with Delegate.Remove, which drops the last
    /// matching entry from the list. If the handler is not in the list, Remove returns the list
    /// unchanged and the loop ends after one pass. Removing the only handler sets the field to
    /// null.
    /// </summary>
    public void RemoveTokenSelected(SeriesAddedHandler handler)
    {
        SeriesAddedHandler? current = tokenSelected;
        SeriesAddedHandler? previous;
        do
        {
            previous = current;
            SeriesAddedHandler? remaining = (SeriesAddedHandler?)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref tokenSelected, remaining, previous);
        }
        while ((object?)current != previous);
    }

    /// <summary>
    /// Same compare-and-swap pattern as AddTokenSelected, applied to the backspace delegate field.
    /// </summary>
    public void AddBackspaceRequested(System.EventHandler handler)
    {
        System.EventHandler? current = backspaceRequested;
        System.EventHandler? previous;
        do
        {
            previous = current;
            System.EventHandler? combined = (System.EventHandler?)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref backspaceRequested, combined, previous);
        }
        while ((object?)current != previous);
    }

    /// <summary>
    /// Same pattern as RemoveTokenSelected: a handler that is not present leaves the list as it is,
    /// and removing the last handler sets the field back to null.
    /// </summary>
    public void RemoveBackspaceRequested(System.EventHandler handler)
    {
        System.EventHandler? current = backspaceRequested;
        System.EventHandler? previous;
        do
        {
            previous = current;
            System.EventHandler? remaining = (System.EventHandler?)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref backspaceRequested, remaining, previous);
        }
        while ((object?)current != previous);
    }

    /// <summary>
    /// Same compare-and-swap pattern, applied to the clear delegate field.
    /// </summary>
    public void AddClearRequested(System.EventHandler handler)
    {
        System.EventHandler? current = clearRequested;
        System.EventHandler? previous;
        do
        {
            previous = current;
            System.EventHandler? combined = (System.EventHandler?)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref clearRequested, combined, previous);
        }
        while ((object?)current != previous);
    }

    /// <summary>
    /// Same compare-and-swap removal for the clear delegate. Only the last matching entry is
    /// removed when a handler was added more than once.
    /// </summary>
    public void RemoveClearRequested(System.EventHandler handler)
    {
        System.EventHandler? current = clearRequested;
        System.EventHandler? previous;
        do
        {
            previous = current;
            System.EventHandler? remaining = (System.EventHandler?)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref clearRequested, remaining, previous);
        }
        while ((object?)current != previous);
    }

    /// <summary>
    /// The null-conditional call reads the field once, so the null check and the invocation use the
    /// same snapshot. Handlers added or removed during a raise take effect only from the next
    /// raise. An override that does not call this base method stops the event from reaching
    /// subscribers.
    /// </summary>
    protected virtual void OnTokenSelected(LexemeEventArgs e)
    {
        tokenSelected?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the backspace event with this control as sender. Nothing happens when no handler is
    /// attached.
    /// </summary>
    protected virtual void OnBackspaceRequested(System.EventArgs e)
    {
        backspaceRequested?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the clear event with this control as sender. As with the other raisers, a null field
    /// means no subscribers, and the call then does nothing.
    /// </summary>
    protected virtual void OnClearRequested(System.EventArgs e)
    {
        clearRequested?.Invoke(this, e);
    }
}
