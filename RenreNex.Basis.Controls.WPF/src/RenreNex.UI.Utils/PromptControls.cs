namespace RenreNex.UI.Utils
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    
    /// <summary>
    ///  Represents a web prompt page control.
    /// </summary>
    public class WebPromptControl : UserControl
    {
        // Contains a title
        private static readonly string titleText;

        // The text of the user TextBlock
        private static readonly string userText;

        // The text of the password TextBlock
        private static readonly string passwordText;

        // The login button text
        private static readonly string loginText;

        // The demo mode button text
        private static readonly string demoText;

        /// <summary>
        /// Resource strings are read once per type, before the first instance is built. A missing
        /// key leaves its field null, so the matching TextBlock or button shows no text.
        /// </summary>
        static WebPromptControl()
        {
            // The resource set is looked up by this type's full name, so a renamed or moved class
            // loses its localized texts.
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(WebPromptControl));
            titleText = manager.GetString("titleText");
            userText = manager.GetString("userText");
            passwordText = manager.GetString("passwordText");
            loginText = manager.GetString("loginText");
            demoText = manager.GetString("demoText");
        }

        // Contains a title
        private TextBlock titlePanel;

        // A user name TextBlock
        private TextBlock userTextPanel;

        // A user name TextBox
        private TextBox userPanel;

        // A password TextBlock
        private TextBlock passwordTextPanel;

        // A password box
        private PasswordBox passwordPanel;

        // The login button
        private Button loginPanel;
        
        // The demo mode button
        private Button demoPanel;

        // The handlers invoked when the login button is clicked
        private event EventHandler loginHandlers;

        // The handlers invoked when the demo button is clicked
        private event EventHandler demoHandlers;

        /// <summary>
        ///  Initializes a new instance of the WebPromptControl class with the default values.
        /// </summary>
        public WebPromptControl() : this(null, null, true)
        {
        }
        
        /// <summary>
        ///  Initializes a new instance of the WebPromptControl class with the specified parameters.
        /// </summary>
        /// <param name="user">The user name to initialize from.</param>
        /// <param name="password">The password to initialize from.</param>
        /// <param name="isDemoEnabled">It indicates whether the demo mode is enabled.</param>
        public WebPromptControl(string user, string password, bool isDemoEnabled)
        {
            this.titlePanel = new TextBlock();
            this.titlePanel.Text = titleText;
            this.titlePanel.HorizontalAlignment = HorizontalAlignment.Center;
            this.titlePanel.Margin = new Thickness(10);

            this.userTextPanel = new TextBlock();
            this.userTextPanel.Text = userText;
            this.userTextPanel.HorizontalAlignment = HorizontalAlignment.Left;
            this.userTextPanel.Margin = new Thickness(3);

            this.userPanel = new TextBox();
            // A null user name becomes an empty box, so Select in FocusUserName can always take
            // Text.Length.
            this.userPanel.Text = user ?? "";
            this.userPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.userPanel.VerticalAlignment = VerticalAlignment.Stretch;
            this.userPanel.Margin = new Thickness(0, 0, 0, 10);
            
            this.passwordTextPanel = new TextBlock();
            this.passwordTextPanel.Text = passwordText;
            this.passwordTextPanel.HorizontalAlignment = HorizontalAlignment.Left;
            this.passwordTextPanel.Margin = new Thickness(3);
            
            this.passwordPanel = new PasswordBox();
            this.passwordPanel.PasswordChar = '*';
            // PasswordBox does not take a null password, hence the fallback to an empty string.
            this.passwordPanel.Password = password ?? "";
            this.passwordPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.passwordPanel.VerticalAlignment = VerticalAlignment.Stretch;
            
            // Title, user label, user box, password label and password box are stacked top to
            // bottom in this order.
            StackPanel panel1 = new StackPanel();
            panel1.Children.Add(this.titlePanel);
            panel1.Children.Add(this.userTextPanel);
            panel1.Children.Add(this.userPanel);
            panel1.Children.Add(this.passwordTextPanel);
            panel1.Children.Add(this.passwordPanel);
            // The outer margin of 15 frames the inputs inside the border. The buttons below sit
            // outside this margin.
            panel1.Margin = new Thickness(15);
            
            this.loginPanel = new Button();
            this.loginPanel.Content = loginText;
            // The click is routed through OnLogin, so subclasses can intercept it by overriding
            // that method.
            this.loginPanel.Click += new RoutedEventHandler(LoginButtonClicked);
            this.loginPanel.Margin = new Thickness(5);
            
            this.demoPanel = new Button();
            this.demoPanel.Content = demoText;
            this.demoPanel.Click += new RoutedEventHandler(DemoButtonClicked);
            this.demoPanel.Margin = new Thickness(5);
            // With demo disabled the button stays visible but cannot be clicked, so demo handlers
            // do not fire from the UI.
            this.demoPanel.IsEnabled = isDemoEnabled;
            
            StackPanel panel2 = new StackPanel();
            panel2.Orientation = Orientation.Horizontal;
            panel2.HorizontalAlignment = HorizontalAlignment.Center;
            panel2.Children.Add(this.loginPanel);
            panel2.Children.Add(this.demoPanel);

            // Inputs go above the centred button row. Both sit inside one border, which becomes
            // the whole control content.
            StackPanel panel3 = new StackPanel();
            panel3.Children.Add(panel1);
            panel3.Children.Add(panel2);

            Border border = new Border();
            border.BorderThickness = new Thickness(1.0);
            border.BorderBrush = Brushes.Black;
            border.Child = panel3;
            
            this.Content = border;

            // Focus is deferred to Loaded because an element not yet in a visual tree cannot take
            // keyboard focus.
            this.Loaded += new RoutedEventHandler(ControlLoaded);
        }

        /// <summary>
        ///  Adds a handler invoked when the login button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AddLoginHandler(EventHandler handler)
        {
            // The same handler added twice is invoked twice per click. Removing it once drops only
            // one copy.
            this.loginHandlers += handler;
        }

        /// <summary>
        ///  Removes a handler invoked when the login button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RemoveLoginHandler(EventHandler handler)
        {
            // Removing a handler that was never added leaves the list unchanged.
            this.loginHandlers -= handler;
        }

        /// <summary>
        ///  Adds a handler invoked when the demo button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AddDemoHandler(EventHandler handler)
        {
            this.demoHandlers += handler;
        }

        /// <summary>
        ///  Removes a handler invoked when the demo button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RemoveDemoHandler(EventHandler handler)
        {
            this.demoHandlers -= handler;
        }

        /// <summary>
        ///  Gets the login button.
        /// </summary>
        public Button LoginButton
        {
            // The button itself is exposed, so callers can change its content or IsEnabled after
            // construction.
            get
            {
                return this.loginPanel;
            }
        }

        /// <summary>
        ///  Gets the demo mode button.
        /// </summary>
        public Button DemoButton
        {
            get
            {
                return this.demoPanel;
            }
        }

        /// <summary>
        ///  Focuses on the user text box.
        /// </summary>
        public void FocusUserName()
        {
            // All existing text is selected first, so typing replaces a prefilled user name rather
            // than appending to it.
            this.userPanel.Select(0, this.userPanel.Text.Length);
            this.userPanel.Focus();
        }

        private void LoginButtonClicked(object sender, RoutedEventArgs e)
        {
            // The routed click arguments are dropped. Handlers receive this control as sender and
            // empty event data.
            this.OnLogin(EventArgs.Empty);
        }

        private void DemoButtonClicked(object sender, RoutedEventArgs e)
        {
            this.OnDemo(EventArgs.Empty);
        }

        /// <summary>
        ///  Invokes the login button handlers.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnLogin(EventArgs e)
        {
            // A null delegate means no handlers are attached, and a click then does nothing.
            if (this.loginHandlers != null)
            {
                this.loginHandlers(this, e);
            }
        }

        /// <summary>
        ///  Invokes the demo button handlers.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnDemo(EventArgs e)
        {
            if (this.demoHandlers != null)
            {
                this.demoHandlers(this, e);
            }
        }

        /// <summary>
        ///  Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get
            {
                return this.userPanel.Text;
            }

            set
            {
                // Assigning null here is left to TextBox; only the constructor applies the
                // empty-string fallback.
                this.userPanel.Text = value;
            }
        }
        
        /// <summary>
        ///  Gets or sets the password.
        /// </summary>
        public string Password
        {
            get
            {
                // This returns the plain password text held by the PasswordBox.
                return this.passwordPanel.Password;
            }

            set
            {
                this.passwordPanel.Password = value;
            }
        }
        
        /// <summary>
        ///  Sets the background from the specified control.
        /// </summary>
        /// <param name="control">The source control.</param>
        public void InheritBackground(Control control)
        {
            // The brush is copied once. Later background changes on the source control do not
            // follow.
            this.Background = control.Background;
        }

        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so re-adding the control to the tree selects and focuses the
            // user name again.
            this.FocusUserName();
        }
    }

    /// <summary>
    ///  Represents a yes/no dialog page control.
    /// </summary>
    public class YesNoControl : UserControl
    {
        // The localized text of yes
        private static readonly string yesText;

        // The localized text of no
        private static readonly string noText;

        static YesNoControl()
        {
            // As in WebPromptControl, the resource set is found by this type's full name.
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(YesNoControl));
            yesText = manager.GetString("yesText");
            noText = manager.GetString("noText");
        }

        // Contains a question
        private TextBlock questionPanel;
        
        // Contains a yes button
        private Button yesPanel;
        
        // Contains a no button
        private Button noPanel;

        // The handlers invoked when the yes button is clicked
        private event EventHandler yesHandlers;

        // The handlers invoked when the no button is clicked
        private event EventHandler noHandlers;
        
        /// <summary>
        ///  Initializes a new instance of the YesNoControl class with the specified parameters.
        /// </summary>
        /// <param name="question">The question to ask.</param>
        public YesNoControl(string question)
        {
            this.questionPanel = new TextBlock();
            // A null question is passed to the TextBlock unchanged. No fallback is applied here.
            this.questionPanel.Text = question;
            this.questionPanel.HorizontalAlignment = HorizontalAlignment.Center;
            this.questionPanel.Margin = new Thickness(15);
            
            this.yesPanel = new Button();
            this.yesPanel.Content = yesText;
            this.yesPanel.Click += new RoutedEventHandler(YesButtonClicked);
            this.yesPanel.Margin = new Thickness(5);
            
            this.noPanel = new Button();
            this.noPanel.Content = noText;
            this.noPanel.Click += new RoutedEventHandler(NoButtonClicked);
            this.noPanel.Margin = new Thickness(5);
            
            // Yes is placed to the left of no in a centred horizontal row beneath the question.
            StackPanel panel1 = new StackPanel();
            panel1.Orientation = Orientation.Horizontal;
            panel1.HorizontalAlignment = HorizontalAlignment.Center;
            panel1.Children.Add(this.yesPanel);
            panel1.Children.Add(this.noPanel);

            StackPanel panel2 = new StackPanel();
            panel2.Children.Add(this.questionPanel);
            panel2.Children.Add(panel1);
            
            Border border = new Border();
            border.BorderThickness = new Thickness(1.0);
            border.BorderBrush = Brushes.Black;
            border.Child = panel2;
            
            // Unlike WebPromptControl, nothing is focused on load, so neither button has initial
            // keyboard focus.
            this.Content = border;
        }

        /// <summary>
        ///  Adds a handler invoked when the yes button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AddYesHandler(EventHandler handler)
        {
            // Adding the same handler twice makes it run twice on a single click.
            this.yesHandlers += handler;
        }

        /// <summary>
        ///  Removes a handler invoked when the yes button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RemoveYesHandler(EventHandler handler)
        {
            this.yesHandlers -= handler;
        }

        /// <summary>
        ///  Adds a handler invoked when the no button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AddNoHandler(EventHandler handler)
        {
            this.noHandlers += handler;
        }

        /// <summary>
        ///  Removes a handler invoked when the no button is clicked.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RemoveNoHandler(EventHandler handler)
        {
            this.noHandlers -= handler;
        }

        /// <summary>
        ///  Gets the yes button.
        /// </summary>
        public Button YesButton
        {
            get
            {
                return this.yesPanel;
            }
        }

        /// <summary>
        ///  Gets the no button.
        /// </summary>
        public Button NoButton
        {
            get
            {
                return this.noPanel;
            }
        }

        /// <summary>
        ///  Invokes the yes button handlers.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnYes(EventArgs e)
        {
            // With no handlers attached, clicking yes has no effect.
            if (this.yesHandlers != null)
            {
                this.yesHandlers(this, e);
            }
        }

        /// <summary>
        ///  Invokes the no button handlers.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnNo(EventArgs e)
        {
            // With no handlers attached, clicking no has no effect.
            if (this.noHandlers != null)
            {
                this.noHandlers(this, e);
            }
        }

        private void YesButtonClicked(object sender, RoutedEventArgs e)
        {
            this.OnYes(EventArgs.Empty);
        }

        private void NoButtonClicked(object sender, RoutedEventArgs e)
        {
            this.OnNo(EventArgs.Empty);
        }

        /// <summary>
        ///  Sets the background from the specified control.
        /// </summary>
        /// <param name="control">The source control.</param>
        public void InheritBackground(Control control)
        {
            // The source brush is copied once and is not kept in sync afterwards.
            this.Background = control.Background;
        }
    }
    
}
