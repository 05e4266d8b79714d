/*
 * Turns changes to a ShapeElement's members into undoable records and replays them, in the same
 * way as PolygonLayer but for Model.Placement members. RecordOldValue must run before a member
 * changes and RecordNewValue after it; each builds a record of the matching type and hands it to
 * DispatchChange. A record holding only an old value merges with the next same-type record for the
 * same layer, forming an old/new pair. Undo and Redo write the pair back through the element's
 * setters with the shared suppressed flag raised, so neither Record method dispatches during the
 * replay.
 */
namespace Flows {
    using System;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using RenreNex.Diagrams;
    using RenreNex.Lang;
    
    
    public class ShapeLayer2 : Factories.LayerBase {
        
        public ShapeLayer2(Flows.ShapeElement ob) : 
                base(ob) {
        }

        
        /// <summary>
        /// Reads the current value into the old slot of a new record. Both Record methods skip
        /// everything when no listeners exist or the layer is suppressed, so an unlisted Placement
        /// only throws when a record would be made.
        /// </summary>
        public void RecordOldValue(Model.Placement eventArg) {
            if ((base.HasListeners() && (this.suppressed == false))) {
                switch (eventArg) {
                    // Mapping: Shape to ShapeObjectChange, Bordered to ShapeFlagChange,
                    // BorderWidth to ShapeIndexChange, Expression to ShapeRefChange, Rotation to
                    // ShapeTextChange, Filled to ShapeBoolChange, LabelExpression to
                    // ShapeStringChange and Orientation to ShapeIntChange; RecordNewValue must use
                    // the same mapping for records to merge.
                    case Model.Placement.Shape:
                        base.DispatchChange(new ShapeObjectChange(this.GetElement().GetShape(), this));
                        return;
                    // Bordered and Filled both hold bools but use different record classes, so
                    // their records never merge across members.
                    case Model.Placement.Bordered:
                        base.DispatchChange(new ShapeFlagChange(this.GetElement().GetBordered(), this));
                        return;
                    case Model.Placement.BorderWidth:
                        base.DispatchChange(new ShapeIndexChange(this.GetElement().GetBorderWidth(), this));
                        return;
                    case Model.Placement.Expression:
                        // The Expr returned by the getter is stored as is, without a copy by this
                        // record, so Undo restores that same object.
                        base.DispatchChange(new ShapeRefChange(this.GetElement().GetExpression(), this));
                        return;
                    case Model.Placement.Rotation:
                        base.DispatchChange(new ShapeTextChange(this.GetElement().GetRotation(), this));
                        return;
                    case Model.Placement.Filled:
                        base.DispatchChange(new ShapeBoolChange(this.GetElement().GetFilled(), this));
                        return;
                    case Model.Placement.LabelExpression:
                        base.DispatchChange(new ShapeStringChange(this.GetElement().GetLabelExpression(), this));
                        return;
                    case Model.Placement.Orientation:
                        base.DispatchChange(new ShapeIntChange(this.GetElement().GetOrientation(), this));
                        return;
                    // Thrown for a Placement without a case; nothing is dispatched then.
                    default:
                        throw new System.ArgumentException(("Invalid shape layer member: " 
                                        + eventArg.ToString()));
                }
            }
        }
        
        /// <summary>
        /// Reads the current value into the new slot; it must run after the setter so the record
        /// gets the changed value. Calls made while suppressed is true, as during Undo and Redo,
        /// record nothing.
        /// </summary>
        public void RecordNewValue(Model.Placement eventArg) {
            if ((base.HasListeners() && (this.suppressed == false))) {
                // Same listener and suppression gate as RecordOldValue, so with no listeners
                // neither half of the pair is made.
                switch (eventArg) {
                    case Model.Placement.Shape:
                        // The layer-first argument order picks the new-value constructor in every
                        // case below.
                        base.DispatchChange(new ShapeObjectChange(this, this.GetElement().GetShape()));
                        return;
                    case Model.Placement.Bordered:
                        base.DispatchChange(new ShapeFlagChange(this, this.GetElement().GetBordered()));
                        return;
                    case Model.Placement.BorderWidth:
                        base.DispatchChange(new ShapeIndexChange(this, this.GetElement().GetBorderWidth()));
                        return;
                    case Model.Placement.Expression:
                        base.DispatchChange(new ShapeRefChange(this, this.GetElement().GetExpression()));
                        return;
                    case Model.Placement.Rotation:
                        base.DispatchChange(new ShapeTextChange(this, this.GetElement().GetRotation()));
                        return;
                    case Model.Placement.Filled:
                        base.DispatchChange(new ShapeBoolChange(this, this.GetElement().GetFilled()));
                        return;
                    case Model.Placement.LabelExpression:
                        base.DispatchChange(new ShapeStringChange(this, this.GetElement().GetLabelExpression()));
                        return;
                    case Model.Placement.Orientation:
                        base.DispatchChange(new ShapeIntChange(this, this.GetElement().GetOrientation()));
                        return;
                    // RecordNewValue throws the same way for an unlisted member.
                    default:
                        throw new System.ArgumentException(("Invalid shape layer member: " 
                                        + eventArg.ToString()));
                }
            }
        }
        
        /// <summary>
        /// Casts the base's element to ShapeElement, the type the constructor passes to the base.
        /// </summary>
        protected Flows.ShapeElement GetElement() {
            return ((Flows.ShapeElement)(this.element));
        }
        
        /// <summary>
        /// Records the Shape member as a Model.Margin, which ShapeKindConverter turns to and from
        /// the names Rectangle and Ellipsis.
        /// </summary>
        protected class ShapeObjectChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private Model.Margin oldValue;
            
            private Model.Margin newValue;
            
            /// <summary>
            /// The old-value constructor leaves hasNewValue false, which is what lets a matching
            /// new-value record merge in.
            /// </summary>
            public ShapeObjectChange(Model.Margin old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public ShapeObjectChange(Flows.ShapeLayer2 obj, Model.Margin newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            /// <summary>
            /// base.Undo runs before the value is written back, as in each record class here.
            /// </summary>
            public override void Undo() {
                base.Undo();
                // hasOldValue is false for a record built with the new-value constructor, so Undo
                // on an unmerged new-only record only runs base.Undo.
                if (this.hasOldValue) {
                    // Raising suppressed keeps the layer from recording the setter's own change;
                    // it is lowered straight after, so later changes are recorded again.
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetShape(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            /// <summary>
            /// Redo writes the merged new value; without one it only runs base.Redo.
            /// </summary>
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetShape(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                // Merging needs a record of the same class on the very same layer, checked by
                // reference, and this record still lacking a new value; after one merge it accepts
                // no more.
                Flows.ShapeLayer2.ShapeObjectChange ch = (item as Flows.ShapeLayer2.ShapeObjectChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeObjectChange other = ((Flows.ShapeLayer2.ShapeObjectChange)(item));
                // Taking hasNewValue from the later record means an old-only later record leaves
                // this one open for another merge.
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // Enum values compare with ==, so Rectangle to Rectangle is an empty change.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records Bordered, a bool, with separate has-flags because false is a valid value and
        /// cannot mean missing.
        /// </summary>
        protected class ShapeFlagChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private bool oldValue;
            
            private bool newValue;
            
            public ShapeFlagChange(bool old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public ShapeFlagChange(Flows.ShapeLayer2 obj, bool newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetBordered(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                // Redo restores the later Bordered value under suppression.
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetBordered(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            /// <summary>
            /// Example: turning the border on gives old false from RecordOldValue and new true from
            /// RecordNewValue; after the merge Undo sets false and Redo sets true.
            /// </summary>
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeFlagChange ch = (item as Flows.ShapeLayer2.ShapeFlagChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeFlagChange other = ((Flows.ShapeLayer2.ShapeFlagChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // A record missing either value is never empty, whatever the value it holds.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records BorderWidth as an int. Example: 1 to 3 merges into old 1, new 3; setting 2 to 2
        /// gives an empty record.
        /// </summary>
        protected class ShapeIndexChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private int oldValue;
            
            private int newValue;
            
            public ShapeIndexChange(int old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            /// <summary>
            /// The new-value constructor leaves hasOldValue false, so such a record alone cannot
            /// restore anything on Undo.
            /// </summary>
            public ShapeIndexChange(Flows.ShapeLayer2 obj, int newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            public override void Undo() {
                base.Undo();
                // Undo writes back the width read by RecordOldValue.
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetBorderWidth(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    // Redo skips the setter when no new value was merged, leaving the element as
                    // it is.
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetBorderWidth(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeIndexChange ch = (item as Flows.ShapeLayer2.ShapeIndexChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeIndexChange other = ((Flows.ShapeLayer2.ShapeIndexChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records the Expression member, a RenreNex.Lang.Expr held by reference.
        /// </summary>
        protected class ShapeRefChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            public ShapeRefChange(RenreNex.Lang.Expr old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public ShapeRefChange(Flows.ShapeLayer2 obj, RenreNex.Lang.Expr newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private RenreNex.Lang.Expr oldValue;
            
            private RenreNex.Lang.Expr newValue;
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    // SetExpression receives the very Expr object read by RecordOldValue.
                    this.layer.GetElement().SetExpression(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetExpression(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeRefChange ch = (item as Flows.ShapeLayer2.ShapeRefChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeRefChange other = ((Flows.ShapeLayer2.ShapeRefChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // Emptiness is tested by reference, so a new Expr equal in content to the old one
                // still counts as a change, while null to null is empty.
                return ((this.hasOldValue && this.hasNewValue) 
                            && object.ReferenceEquals(this.oldValue, this.newValue));
            }
        }
        
        /// <summary>
        /// Records the Rotation member as a double.
        /// </summary>
        protected class ShapeTextChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            /// <summary>
            /// Only one of the two constructors runs, so each record starts with exactly one
            /// captured value.
            /// </summary>
            public ShapeTextChange(double old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public ShapeTextChange(Flows.ShapeLayer2 obj, double newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private double oldValue;
            
            private double newValue;
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetRotation(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetRotation(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            /// <summary>
            /// Example: rotating from 0 to 90 merges old 0 with new 90; Undo calls SetRotation(0)
            /// and Redo SetRotation(90).
            /// </summary>
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeTextChange ch = (item as Flows.ShapeLayer2.ShapeTextChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeTextChange other = ((Flows.ShapeLayer2.ShapeTextChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // Exact == on doubles: a value that differs in the last bit counts as a change,
                // and NaN never equals itself, so NaN to NaN is not empty.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records the Filled flag as a bool, with has-flags marking which side is present.
        /// </summary>
        protected class ShapeBoolChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private bool oldValue;
            
            private bool newValue;
            
            public ShapeBoolChange(bool old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public ShapeBoolChange(Flows.ShapeLayer2 obj, bool newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetFilled(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            /// <summary>
            /// Redo applies the new Filled value only when a merge or the new-value constructor
            /// supplied one.
            /// </summary>
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetFilled(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeBoolChange ch = (item as Flows.ShapeLayer2.ShapeBoolChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            /// <summary>
            /// Merge assumes CanMerge accepted item; a record of another class makes the cast throw
            /// InvalidCastException.
            /// </summary>
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeBoolChange other = ((Flows.ShapeLayer2.ShapeBoolChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // true to true, for instance, gives an empty record.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records LabelExpression, another Expr compared by reference in IsEmpty.
        /// </summary>
        protected class ShapeStringChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            public ShapeStringChange(RenreNex.Lang.Expr old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public ShapeStringChange(Flows.ShapeLayer2 obj, RenreNex.Lang.Expr newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private RenreNex.Lang.Expr oldValue;
            
            private RenreNex.Lang.Expr newValue;
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    // Undo hands back the label Expr read before the change.
                    this.layer.GetElement().SetLabelExpression(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                // Like Undo, Redo passes the stored Expr reference itself.
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetLabelExpression(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                // A ShapeRefChange on the same layer is a different class, so Expression and
                // LabelExpression records never merge with each other even though both hold Expr.
                Flows.ShapeLayer2.ShapeStringChange ch = (item as Flows.ShapeLayer2.ShapeStringChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeStringChange other = ((Flows.ShapeLayer2.ShapeStringChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                return ((this.hasOldValue && this.hasNewValue) 
                            && object.ReferenceEquals(this.oldValue, this.newValue));
            }
        }
        
        /// <summary>
        /// Records Orientation as a double.
        /// </summary>
        protected class ShapeIntChange : App.Layout.UndoableCommand {
            
            private Flows.ShapeLayer2 layer;
            
            public ShapeIntChange(double old, Flows.ShapeLayer2 obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public ShapeIntChange(Flows.ShapeLayer2 obj, double newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private double oldValue;
            
            private double newValue;
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetOrientation(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            /// <summary>
            /// Redo sets the new orientation with suppressed raised, like every setter call in
            /// these records.
            /// </summary>
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetElement().SetOrientation(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                // Example: orientation 0 then 180 merges into old 0, new 180; after that
                // hasNewValue is true and this record refuses further merges.
                Flows.ShapeLayer2.ShapeIntChange ch = (item as Flows.ShapeLayer2.ShapeIntChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.ShapeLayer2.ShapeIntChange other = ((Flows.ShapeLayer2.ShapeIntChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // Same exact double comparison as the rotation record: 180 to 180 is empty.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
    }
}
