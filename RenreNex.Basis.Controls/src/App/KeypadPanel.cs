/*
 * Builds an on-screen keypad for entering an expression one lexeme at a time, with digits,
 * parentheses, arithmetic, logic and comparison keys laid out in a grid of 6 rows and 7 columns.
 * Each key's Click handler passes a fixed value from Lexemes to PushValue, which raises
 * ExpressionChanged with a LexemeEventArgs. The backspace and clear keys raise BackspaceRequested
 * and ClearRequested instead. The panel keeps no expression of its own, so building, trimming and
 * emptying the text is left to whoever subscribes to these events. The constructor creates the
 * buttons first and then calls LayoutGrid, which only sets grid positions on the button fields, so
 * that order must be kept.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using System;
using RenreNex.UI.Equations;

namespace App
{
    /// <summary>
    /// Represents the panel of lexemes.
    /// </summary>
    public class KeypadPanel : UserControl
    {
        /// <summary>
        /// Initalizes the panel of lexemes.
        /// </summary>
        public KeypadPanel()
        {
            // create buttons
            openParenButton = CreateButton("(");
            // Each key pushes one fixed lexeme through PushValue. If nothing is subscribed to
            // ExpressionChanged, the null-conditional invoke makes the click do nothing.
            openParenButton.Click += OnOpenParenClick;

            closeParenButton = CreateButton(")");
            closeParenButton.Click += OnCloseParenClick;

            // The logic words are placed in cells two columns wide by LayoutGrid, so their longer
            // labels fit.
            notButton = CreateButton("not");
            notButton.Click += OnNotClick;

            andButton = CreateButton("and");
            andButton.Click += OnAndClick;

            orButton = CreateButton("or");
            orButton.Click += OnOrClick;

            barButton = CreateButton("|");
            barButton.Click += OnBarClick;

            sevenButton = CreateButton("7");
            sevenButton.Click += OnSevenClick;

            eightButton = CreateButton("8");
            eightButton.Click += OnEightClick;

            nineButton = CreateButton("9");
            nineButton.Click += OnNineClick;

            fourButton = CreateButton("4");
            fourButton.Click += OnFourClick;

            fiveButton = CreateButton("5");
            fiveButton.Click += OnFiveClick;

            sixButton = CreateButton("6");
            sixButton.Click += OnSixClick;

            oneButton = CreateButton("1");
            oneButton.Click += OnOneClick;

            twoButton = CreateButton("2");
            twoButton.Click += OnTwoClick;

            threeButton = CreateButton("3");
            threeButton.Click += OnThreeClick;

            zeroButton = CreateButton("0");
            zeroButton.Click += OnZeroClick;

            commaButton = CreateButton(",");
            commaButton.Click += OnCommaClick;

            dotButton = CreateButton(".");
            dotButton.Click += OnDotClick;

            // The visible label is the text "<space>", but the key pushes the single Lexemes.Space
            // value, not those seven characters.
            spaceButton = CreateButton("<space>");
            spaceButton.Click += OnSpaceClick;

            // Unlike the other keys, backspace pushes no lexeme. Its handler passes the click's
            // RoutedEventArgs on as BackspaceRequested, so subscribers get the routed args as a
            // plain EventArgs.
            backspaceButton = CreateButton("«");
            backspaceButton.Click += OnBackspaceClick;

            // Clear also pushes no lexeme. It raises ClearRequested with the click's event args,
            // and emptying the expression is left to the subscriber.
            clearButton = CreateButton("C");
            clearButton.Click += OnClearClick;

            // The two-character labels "==", "!=", ">=" and "<=" each push one lexeme, so a
            // subscriber receives a single ExpressionChanged per click, not one per character.
            equalButton = CreateButton("==");
            equalButton.Click += OnEqualClick;

            notEqualButton = CreateButton("!=");
            notEqualButton.Click += OnNotEqualClick;

            greaterButton = CreateButton(">");
            greaterButton.Click += OnGreaterClick;

            greaterOrEqualButton = CreateButton(">=");
            greaterOrEqualButton.Click += OnGreaterOrEqualClick;

            lessButton = CreateButton("<");
            lessButton.Click += OnLessClick;

            lessOrEqualButton = CreateButton("<=");
            lessOrEqualButton.Click += OnLessOrEqualClick;

            divideButton = CreateButton("/");
            divideButton.Click += OnDivideClick;

            multiplyButton = CreateButton("*");
            multiplyButton.Click += OnMultiplyClick;

            minusButton = CreateButton("-");
            minusButton.Click += OnMinusClick;

            plusButton = CreateButton("+");
            plusButton.Click += OnPlusClick;

            powerButton = CreateButton("^");
            powerButton.Click += OnPowerClick;

            // create grid
            grid = new Grid();
            // Six rows, numbered 0 to 5, which is the range every Grid.SetRow call in LayoutGrid
            // uses.
            for (int az = 0; az < 6; az++)
                grid.RowDefinitions.Add(new RowDefinition());
            // Seven columns, numbered 0 to 6. Column 4 never receives a button, so it stays an
            // empty column between the digit-and-operator block in columns 0 to 3 and the
            // logic-and-comparison block in columns 5 and 6.
            for (int az = 0; az < 7; az++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                // Every column gets one star of width, so the available width is shared equally.
                // For example, 350 pixels gives 50 per column, and a key spanning two columns gets
                // 100.
                grid.ColumnDefinitions[az].Width = new GridLength(1, GridUnitType.Star);
                // All seven columns join the same shared size group, "A".
                grid.ColumnDefinitions[az].SharedSizeGroup = "A";
            }
            // Making this grid the shared size scope means group "A" is resolved among this grid's
            // own columns, not together with columns of some ancestor that is also a scope.
            Grid.SetIsSharedSizeScope(grid, true);

            // layout the grid
            LayoutGrid();

            // add buttons
            foreach (Button button in new[] { openParenButton, closeParenButton, backspaceButton, clearButton, powerButton,
                sevenButton, eightButton, nineButton, multiplyButton, fourButton, fiveButton, sixButton, divideButton, oneButton,
                twoButton, threeButton, minusButton, zeroButton, dotButton, plusButton, spaceButton, commaButton, notButton,
                andButton, orButton, equalButton, notEqualButton, lessOrEqualButton, lessButton, greaterOrEqualButton, greaterButton })
                grid.Children.Add(button);

            // set content
            Content = grid;
        }

        /// <summary>
        /// Lays out the grid.
        /// </summary>
        private void LayoutGrid()
        {
            // Row 0 holds the parentheses in columns 0 and 1, then backspace and clear, with "not"
            // at the far right.
            Grid.SetRow(openParenButton, 0);
            Grid.SetColumn(openParenButton, 0);

            Grid.SetRow(closeParenButton, 0);
            Grid.SetColumn(closeParenButton, 1);

            // Clear sits directly above the operator column that starts with the power key at
            // column 3, backspace beside it.
            Grid.SetRow(backspaceButton, 0);
            // Backspace takes column 2, the cell above the 9 key.
            Grid.SetColumn(backspaceButton, 2);

            Grid.SetRow(clearButton, 0);
            Grid.SetColumn(clearButton, 3);

            // "not", "and" and "or" stack in rows 0 to 2, each spanning columns 5 and 6, directly
            // above the three rows of comparison pairs.
            Grid.SetRow(notButton, 0);
            Grid.SetColumn(notButton, 5);
            Grid.SetColumnSpan(notButton, 2);

            Grid.SetRow(andButton, 1);
            Grid.SetColumn(andButton, 5);
            Grid.SetColumnSpan(andButton, 2);

            Grid.SetRow(orButton, 2);
            Grid.SetColumn(orButton, 5);
            Grid.SetColumnSpan(orButton, 2);

            // Digits follow the usual calculator arrangement: 7 8 9 in row 1, 4 5 6 in row 2 and 1
            // 2 3 in row 3, all in columns 0 to 2.
            Grid.SetRow(sevenButton, 1);
            Grid.SetColumn(sevenButton, 0);

            Grid.SetRow(eightButton, 1);
            Grid.SetColumn(eightButton, 1);

            Grid.SetRow(nineButton, 1);
            Grid.SetColumn(nineButton, 2);

            Grid.SetRow(fourButton, 2);
            Grid.SetColumn(fourButton, 0);

            Grid.SetRow(fiveButton, 2);
            Grid.SetColumn(fiveButton, 1);

            Grid.SetRow(sixButton, 2);
            Grid.SetColumn(sixButton, 2);

            Grid.SetRow(oneButton, 3);
            Grid.SetColumn(oneButton, 0);

            Grid.SetRow(twoButton, 3);
            Grid.SetColumn(twoButton, 1);

            Grid.SetRow(threeButton, 3);
            Grid.SetColumn(threeButton, 2);

            // Zero spans columns 0 and 1 of row 4, so together with the dot in column 2 it fills
            // the width of the three digit columns.
            Grid.SetRow(zeroButton, 4);
            Grid.SetColumn(zeroButton, 0);
            Grid.SetColumnSpan(zeroButton, 2);

            Grid.SetRow(dotButton, 4);
            Grid.SetColumn(dotButton, 2);

            // Comma sits in row 5, column 2, under the dot, beside the double-width space key.
            Grid.SetRow(commaButton, 5);
            Grid.SetColumn(commaButton, 2);

            // Space takes the two columns left of the comma, mirroring the zero key one row above.
            Grid.SetRow(spaceButton, 5);
            Grid.SetColumn(spaceButton, 0);
            Grid.SetColumnSpan(spaceButton, 2);

            // The comparisons fill rows 3 to 5 in pairs under the logic words: == and != first,
            // then <= and <, then >= and >, with the "or equal" form always in column 5.
            Grid.SetRow(equalButton, 3);
            Grid.SetColumn(equalButton, 5);

            Grid.SetRow(notEqualButton, 3);
            Grid.SetColumn(notEqualButton, 6);

            Grid.SetRow(lessOrEqualButton, 4);
            Grid.SetColumn(lessOrEqualButton, 5);

            Grid.SetRow(lessButton, 4);
            Grid.SetColumn(lessButton, 6);

            Grid.SetRow(greaterOrEqualButton, 5);
            Grid.SetColumn(greaterOrEqualButton, 5);

            Grid.SetRow(greaterButton, 5);
            Grid.SetColumn(greaterButton, 6);

            // Column 3 holds the arithmetic operators from top to bottom: ^ * / - +. Clear fills
            // the cell above them.
            Grid.SetRow(powerButton, 1);
            Grid.SetColumn(powerButton, 3);

            Grid.SetRow(multiplyButton, 2);
            Grid.SetColumn(multiplyButton, 3);

            Grid.SetRow(divideButton, 3);
            Grid.SetColumn(divideButton, 3);

            Grid.SetRow(minusButton, 4);
            Grid.SetColumn(minusButton, 3);

            // Plus ends column 3 in row 5, the bottom row, next to the comma.
            Grid.SetRow(plusButton, 5);
            Grid.SetColumn(plusButton, 3);
        }

        /// <summary>
        /// Create a button.
        /// </summary>
        private static Button CreateButton(string text)
        {
            // A shared factory that gives every key the same look, so only the label differs
            // between buttons.
            var button = new Button();
            // The label is plain string content, which is also the text the user sees.
            button.Content = text;
            // The label is centered because the button is stretched wider than its text, most
            // visibly on the double-width keys.
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            // Stretching in both directions makes each button fill its whole cell, or its whole
            // span for zero, space and the logic words, instead of shrinking to its label.
            button.HorizontalAlignment = HorizontalAlignment.Stretch;
            button.VerticalAlignment = VerticalAlignment.Stretch;
            // One pixel on every side leaves a 2-pixel gap between neighbouring buttons, since
            // their margins add up.
            button.Margin = new Thickness(1);
            // Padding of 3 keeps the label off the button edge when the cells are narrow.
            button.Padding = new Thickness(3);
            return button;
        }

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnOpenParenClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.OpenParen);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnCloseParenClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.CloseParen);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnZeroClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Zero);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnOneClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.One);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnTwoClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Two);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnThreeClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Three);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnFourClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Four);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnFiveClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Five);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnSixClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Six);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnSevenClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Seven);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnEightClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Eight);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnNineClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Nine);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnCommaClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Comma);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnDotClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Dot);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnSpaceClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Space);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnDivideClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Divide);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnMultiplyClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Multiply);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnMinusClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Minus);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnPlusClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Plus);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnPowerClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Power);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnNotClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Not);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnAndClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.And);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnOrClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Or);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnBarClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Bar);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnEqualClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Equal);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnNotEqualClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.NotEqual);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnGreaterClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Greater);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnGreaterOrEqualClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.GreaterOrEqual);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnLessClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.Less);

        /// <summary>
        /// Insert a lexame.
        /// </summary>
        private void OnLessOrEqualClick(object sender, RoutedEventArgs e) => PushValue(Lexemes.LessOrEqual);

        /// <summary>
        /// Requests removing the last lexeme.
        /// </summary>
        private void OnBackspaceClick(object sender, RoutedEventArgs e) => OnBackspaceRequested(e);

        /// <summary>
        /// Invoke the lexeme clicked event.
        /// </summary>
        public void PushValue(Lexeme value) => OnExpressionChanged(new LexemeEventArgs(value));

        /// <summary>
        /// Invoke the clear event.
        /// </summary>
        private void OnClearClick(object sender, RoutedEventArgs e) => OnClearRequested(e);

        /// <summary>
        /// Occurs when a user clicked a lexeme.
        /// </summary>
        public event LegendChangedHandler ExpressionChanged;

        /// <summary>
        /// Occurs when a user requested removing the last lexeme.
        /// </summary>
        public event EventHandler BackspaceRequested;

        /// <summary>
        /// Occurs when the expression should be cleared.
        /// </summary>
        public event EventHandler ClearRequested;

        /// <summary>
        /// Invokes the ExpressionChanged event.
        /// </summary>
        protected virtual void OnExpressionChanged(LexemeEventArgs e) => ExpressionChanged?.Invoke(this, e);

        /// <summary>
        /// Invokes the BackspaceRequested event.
        /// </summary>
        protected virtual void OnBackspaceRequested(EventArgs e) => BackspaceRequested?.Invoke(this, e);

        /// <summary>
        /// Invokes the ClearRequested event.
        /// </summary>
        protected virtual void OnClearRequested(EventArgs e) => ClearRequested?.Invoke(this, e);

        // Buttons
        private Button openParenButton;
        /// <summary>
        /// All button fields are assigned once in the constructor and then read by LayoutGrid and
        /// by the array of keys added to the grid.
        /// </summary>
        private Button closeParenButton;
        private Button notButton;
        private Button andButton;
        private Button orButton;
        private Button barButton;
        private Button zeroButton;
        private Button oneButton;
        private Button twoButton;
        private Button threeButton;
        private Button fourButton;
        private Button fiveButton;
        private Button sixButton;
        private Button sevenButton;
        private Button eightButton;
        private Button nineButton;
        private Button commaButton;
        private Button dotButton;
        private Button spaceButton;
        /// <summary>
        /// Backspace and clear are kept as fields like the lexeme keys, but their handlers raise
        /// request events rather than pushing lexemes.
        /// </summary>
        private Button backspaceButton;
        private Button clearButton;
        private Button equalButton;
        private Button notEqualButton;
        private Button greaterOrEqualButton;
        private Button greaterButton;
        private Button lessOrEqualButton;
        private Button lessButton;
        private Button divideButton;
        private Button multiplyButton;
        private Button minusButton;
        private Button plusButton;
        private Button powerButton;

        // Grid
        private Grid grid;
    }
}
