using System;
using System.Xml;

namespace App.Elements {
   /// <summary>
   /// The basis for nodes with specific expressions.
   /// </summary>
   public abstract partial class ExpressionNode: Element {
      string expression;
      Exception error;
      event EventHandler expressionChanging;
      event EventHandler expressionChanged;
      event EventHandler errorChanging;
      event EventHandler errorChanged;
      event EventHandler evaluating;
      event EventHandler evaluated;
      event EventHandler refreshed;

      /// <summary>
      /// Create a new node.
      /// </summary>
      /// <param name="name">The node name</param>
      public ExpressionNode (string name): base(name) {
         expression = "";
      }

      /// <summary>
      /// Get the expression.
      /// </summary>
      public string GetExpression() {
         return expression;
      }

      /// <summary>
      /// Set the expression.
      /// </summary>
      /// <param name="value">The new value</param>
      public void SetExpression(string value) {		
         // While a nested expression exists, it receives the change, and no events or undo entries
         // are raised here.
         if (nestedExpression!=null) {
            nestedExpression.ChangeExpression(value);
         } else {
            if (expression!=value) {
               // Order matters: the undo entry captures the old text, the events surround the
               // assignment, and the redo entry captures the new text and commits.
               RegisterExpressionUndo();			   
               OnExpressionChanging(EventArgs.Empty);
               expression = value;			   
               OnExpressionChanged(EventArgs.Empty);               			   
               RegisterExpressionRedo();		
            }
         }         
      }

      /// <summary>
      /// Get the last error if any.
      /// </summary>
      public Exception GetException() {
         return error;
      }

      /// <summary>
      /// Set the last exception.
      /// </summary>
      /// <param name="value">The new value</param>
      void SetException(Exception value) {
         // Compared by reference; setting the same exception again raises no events.
         if (error!=value) {
            OnErrorChanging(EventArgs.Empty);
            error = value;
            OnErrorChanged(EventArgs.Empty);
         }
      }

      /// <summary>
      /// Get the identifier of the data type.
      /// </summary>
      public virtual string GetDisplayName() {
         // Null means the node reports no display name.
         return null;
      }

      /// <summary>
      /// Indicates whether the expression must be carried into the initial time.
      /// </summary>
      public virtual bool IsEvaluated() {
         return false;
      }

      /// <summary>
      /// Indicates whether the expression must be carried into the final time.
      /// </summary>
      public virtual bool IsValid() {
         return true;
      }

      /// <summary>
      /// Returns the XML tag that corresponds to the basic expresion.
      /// </summary>
      protected virtual string GetTextElementName() {
         // Derived nodes can rename the inner text element; reading and writing both use this
         // name, so files stay readable only if it stays the same.
         return "text";
      }

      /// <summary>
      /// Adds a handler raised when a model expression is to be changed.
      /// </summary>
      public void AddExpressionChanging(EventHandler handler) {
         expressionChanging += handler;
      }

      public void RemoveExpressionChanging(EventHandler handler) {
         expressionChanging -= handler;
      }

      /// <summary>
      /// Adds a handler raised when a model expression has been changed.
      /// </summary>
      public void AddExpressionChanged(EventHandler handler) {
         expressionChanged += handler;
      }

      public void RemoveExpressionChanged(EventHandler handler) {
         expressionChanged -= handler;
      }

      /// <summary>
      /// Adds a handler raised when the error is to be changed.
      /// </summary>
      public void AddErrorChanging(EventHandler handler) {
         errorChanging += handler;
      }

      public void RemoveErrorChanging(EventHandler handler) {
         errorChanging -= handler;
      }

      /// <summary>
      /// Adds a handler raised when the error has been changed.
      /// </summary>
      public void AddErrorChanged(EventHandler handler) {
         errorChanged += handler;
      }

      public void RemoveErrorChanged(EventHandler handler) {
         errorChanged -= handler;
      }

      public void AddEvaluating(EventHandler handler) {
         evaluating += handler;
      }

      public void RemoveEvaluating(EventHandler handler) {
         evaluating -= handler;
      }

      public void AddEvaluated(EventHandler handler) {
         evaluated += handler;
      }

      public void RemoveEvaluated(EventHandler handler) {
         evaluated -= handler;
      }

      public void AddRefreshed(EventHandler handler) {
         refreshed += handler;
      }

      public void RemoveRefreshed(EventHandler handler) {
         refreshed -= handler;
      }

      /// <summary>
      /// Initiates the ExpressionChanging event.
      /// </summary>
      /// <param name="e">The event arguments</param>
      protected virtual void OnExpressionChanging(EventArgs e) {
         if (expressionChanging!=null)
            expressionChanging(this, e);
      }

      /// <summary>
      /// Initiates the ExpressionChanged event.
      /// </summary>
      /// <param name="e">The event arguments</param>
      protected virtual void OnExpressionChanged(EventArgs e) {
         if (expressionChanged!=null)
            expressionChanged(this, e);
      }

      /// <summary>
      /// Initiates the ErrorChanging event.
      /// </summary>
      /// <param name="e">The event arguments</param>
      protected virtual void OnErrorChanging(EventArgs e) {
         if (errorChanging!=null)
            errorChanging(this, e);
      }

      /// <summary>
      /// Initiates the ErrorChanged event.
      /// </summary>
      /// <param name="e">The event arguments</param>
      protected virtual void OnErrorChanged(EventArgs e) {
         if (errorChanged!=null)
            errorChanged(this, e);
      }

      protected virtual void OnEvaluating(EventArgs e) {
         if (evaluating!=null)
            evaluating(this, e);
      }

      protected virtual void OnEvaluated(EventArgs e) {
         if (evaluated!=null)
            evaluated(this, e);
      }

      protected virtual void OnRefreshed(EventArgs e) {
         if (refreshed!=null)
            refreshed(this, e);
      }

      /// <summary>
      /// Hooks for derived nodes; they do nothing by default.
      /// </summary>
      protected virtual void OnBeforeEvaluation() {
      }

      protected virtual void OnAfterEvaluation() {
      }

      /// <summary>
      /// Releases and clears the nested expression only when a model exists.
      /// </summary>
      protected override void ReleaseNestedExpression(EventArgs e) {
         base.ReleaseNestedExpression(e);
         if (GetModel()!=null) {
            nestedExpression.Release();
            nestedExpression = null;
         }
      }

      /// <summary>
      /// Builds a nested expression from the model. With a pending state, the expression text is
      /// taken back from the nested expression, so change events surround it, and the state is used
      /// only once.
      /// </summary>
      protected override void EvaluateNestedExpression(EventArgs e) {
         if (GetModel()!=null) {
            PrepareEvaluation();
            if (pendingState==null) {
               nestedExpression = CreateNestedExpression(GetModel());
               nestedExpression.Initialize(expression);
               nestedExpression.Start();
            } else {
               OnExpressionChanging(e);
               nestedExpression = CreateNestedExpression(GetModel());
               nestedExpression.Initialize(expression, pendingState);
               nestedExpression.Start();
               expression = nestedExpression.GetExpression();
               pendingState = null;
               OnExpressionChanged(e);
            }
            // Runs after the nested expression has started and before the base evaluation.
            OnBeforeEvaluation();
         }
         base.EvaluateNestedExpression(e);
      }

      /// <summary>
      /// Handles the display event.
      /// </summary>
      /// <param name="e">The event arguments</param>
      public override void ApplyUpdate(EventArgs e) {
         base.ApplyUpdate(e);
         // Removed nodes are not redrawn.
         if (!base.IsRemoved()) {
            UpdateDisplay();
         }
      }

      public override void WriteExpressionXml(XmlWriter writer) {
         base.WriteExpressionXml(writer);
         // An empty expression writes no element; for example, text "x+1" with the default name
         // becomes expression/text containing x+1.
         if (expression!="") {
            writer.WriteStartElement("expression");
            writer.WriteElementString(GetTextElementName(), expression);
            writer.WriteEndElement();
         }
      }

      public override bool ReadExpressionXml(XmlReader reader) {
         if (reader.IsStartElement("expression")) {
            if (!reader.IsEmptyElement) {
               // Scans only the children of the expression element. Text is taken only from direct
               // children at depth num + 1 with the text name; other content is skipped. An empty
               // element is accepted with no change.
               int num = reader.Depth;
               while (reader.Read() && reader.Depth>num) {
                  if (reader.Depth==num + 1 && reader.IsStartElement(GetTextElementName())) {
	                 expression = reader.ReadString();
                  }
               }
            }
            // Any expression element counts as handled, even when it holds no text.
            return true;
         } else {
            return base.ReadExpressionXml(reader);
         }
      }

      /// <summary>
      /// Registers an undoable operation related to modifying an expression.
      /// </summary>
      void RegisterExpressionUndo() {
         // Same undo step pattern as for the description, under its own label.
         if (base.IsUndoRecording()) {
            base.BeginUndo("Changing the expression");
            base.AddUndo(new global::b.ExpressionChange(GetExpression(), this));
         }
      }

      /// <summary>
      /// Registers a redoable operation related to modifying an expression.
      /// </summary>
      void RegisterExpressionRedo() {
         if (base.IsUndoRecording()) {
            base.AddUndo(new global::b.ExpressionChange(this, GetExpression()));
            base.CommitUndo();
         }
      }
   }
}
