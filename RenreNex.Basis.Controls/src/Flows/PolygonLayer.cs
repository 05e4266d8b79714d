/*
 * Turns changes to a PolygonFigure's members into undoable records and replays them.
 * ApplyPolygonMember captures the current value as a record's old value and
 * ApplyPolygonMemberDirect captures it as the new value; each record goes out through
 * DispatchChange. A record with only an old value accepts a later record of the same type for the
 * same layer through CanMerge and Merge, becoming an old/new pair that Undo and Redo write back to
 * the figure. The shared suppressed flag is raised during that write so the layer dispatches
 * nothing while it replays.
 */
namespace Flows {
    using System;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using RenreNex.Diagrams;
    
    
    public class PolygonLayer : Factories.LayerBase {
        
        public PolygonLayer(Flows.PolygonFigure ob) : 
                base(ob) {
        }
        
        /// <summary>
        /// Captures the value before a change, so it must be called while the figure still holds
        /// the old value. Nothing is recorded without listeners or while suppressed, and in that
        /// case even an unlisted Pivot is ignored rather than rejected.
        /// </summary>
        public void ApplyPolygonMember(Model.Pivot eventArg) {
            if ((base.HasListeners() && (this.suppressed == false))) {
                switch (eventArg) {
                    // Each case pairs one Pivot with one record class, and
                    // ApplyPolygonMemberDirect must use the same pairing for the two halves to
                    // merge; a Pivot with no case reaches the default and throws.
                    case Model.Pivot.Geometry:
                        base.DispatchChange(new PolygonObjectChange(this.GetFigure().GetGeometry(), this));
                        return;
                    case Model.Pivot.Closed:
                        base.DispatchChange(new PolygonFlagChange(this.GetFigure().GetClosed(), this));
                        return;
                    case Model.Pivot.Sides:
                        base.DispatchChange(new PolygonIndexChange(this.GetFigure().GetSides(), this));
                        return;
                    case Model.Pivot.Smoothing:
                        base.DispatchChange(new PolygonBoolChange(this.GetFigure().GetSmoothing(), this));
                        return;
                    case Model.Pivot.SelectedVertex:
                        base.DispatchChange(new PolygonCountChange(this.GetFigure().GetSelectedVertex(), this));
                        return;
                    default:
                        // Reached only for a Pivot without a case, and only when a record would
                        // otherwise be dispatched.
                        throw new System.ArgumentException(("Invalid polygon layer member: " 
                                        + eventArg.ToString()));
                }
            }
        }
        
        /// <summary>
        /// Captures the value after a change as a record's new value. Unlike ApplyPolygonMember it
        /// does not check HasListeners, so only the suppressed flag stops it.
        /// </summary>
        public void ApplyPolygonMemberDirect(Model.Pivot eventArg) {
            if ((this.suppressed == false)) {
                switch (eventArg) {
                    case Model.Pivot.Geometry:
                        // The layer comes first in the arguments here, which selects the new-value
                        // constructor; the other order would record an old value instead.
                        base.DispatchChange(new PolygonObjectChange(this, this.GetFigure().GetGeometry()));
                        return;
                    case Model.Pivot.Closed:
                        base.DispatchChange(new PolygonFlagChange(this, this.GetFigure().GetClosed()));
                        return;
                    case Model.Pivot.Sides:
                        base.DispatchChange(new PolygonIndexChange(this, this.GetFigure().GetSides()));
                        return;
                    case Model.Pivot.Smoothing:
                        base.DispatchChange(new PolygonBoolChange(this, this.GetFigure().GetSmoothing()));
                        return;
                    case Model.Pivot.SelectedVertex:
                        base.DispatchChange(new PolygonCountChange(this, this.GetFigure().GetSelectedVertex()));
                        return;
                    default:
                        throw new System.ArgumentException(("Invalid polygon layer member: " 
                                        + eventArg.ToString()));
                }
            }
        }
        
        /// <summary>
        /// Casts the base's element to PolygonFigure, the type the constructor passes to the base.
        /// </summary>
        protected Flows.PolygonFigure GetFigure() {
            return ((Flows.PolygonFigure)(this.element));
        }
        
        /// <summary>
        /// Records the Geometry member. Unlike the other records it uses null, not flags, to mark a
        /// missing value, so old must not be null, as Clone is called on it.
        /// </summary>
        protected class PolygonObjectChange : App.Layout.UndoableCommand {
            
            private Flows.PolygonLayer layer;
            
            private App.Layout.PolygonGeometry oldValue;
            
            private App.Layout.PolygonGeometry newValue;
            
            public PolygonObjectChange(App.Layout.PolygonGeometry old, Flows.PolygonLayer obj) {
                this.layer = obj;
                // The record stores the result of Clone() instead of the passed geometry, and Undo
                // and Redo pass a further Clone() result rather than the stored one.
                this.oldValue = old.Clone();
                // newValue stays null until a Merge fills it, which is what lets CanMerge accept
                // the matching record.
                this.newValue = null;
            }
            
            public PolygonObjectChange(Flows.PolygonLayer obj, App.Layout.PolygonGeometry newv) {
                this.layer = obj;
                this.oldValue = null;
                this.newValue = newv.Clone();
            }
            
            public override void Undo() {
                // base.Undo runs first, then the old value is written back; every record in this
                // class does the same in Undo and Redo.
                base.Undo();
                if ((this.oldValue != null)) {
                    // While suppressed is true both Apply methods return without dispatching, so
                    // calls they receive during SetGeometry add no record while this one is being
                    // undone.
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetGeometry(this.oldValue.Clone());
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                if ((this.newValue != null)) {
                    this.layer.suppressed = true;
                    // Redo mirrors Undo with the new value; a record without one only runs
                    // base.Redo.
                    this.layer.GetFigure().SetGeometry(this.newValue.Clone());
                    this.layer.suppressed = false;
                }
            }
            
            /// <summary>
            /// Same-type records on the same layer merge only while no new value is present.
            /// </summary>
            public override bool CanMerge(Factories.ChangeRecord item) {
                // The later record's layer is compared by reference, so records from different
                // layers never merge even for equal figures.
                Flows.PolygonLayer.PolygonObjectChange ch = (item as Flows.PolygonLayer.PolygonObjectChange);
                return ((ch != null) 
                            && ((this.newValue == null) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonObjectChange other = ((Flows.PolygonLayer.PolygonObjectChange)(item));
                // Only newValue is taken from the later record; if that record carried only an old
                // value, newValue stays null and this record can still merge.
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // With both values present, only the point sequences are compared, so geometries
                // whose points are equal count as no change. Otherwise at least one is null, and
                // object.Equals is true only when both are.
                if (((this.oldValue != null) 
                            && (this.newValue != null))) {
                    App.Panels.PointSequence oldPoints = this.oldValue.GetPoints();
                    App.Panels.PointSequence newPoints = this.newValue.GetPoints();
                    return object.Equals(oldPoints, newPoints);
                }
                else {
                    return object.Equals(this.oldValue, this.newValue);
                }
            }
        }
        
        /// <summary>
        /// Records the Closed flag; hasOldValue and hasNewValue mark which value was captured, as
        /// false is itself a valid Closed value.
        /// </summary>
        protected class PolygonFlagChange : App.Layout.UndoableCommand {
            
            public PolygonFlagChange(bool old, Flows.PolygonLayer obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public PolygonFlagChange(Flows.PolygonLayer obj, bool newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            private Flows.PolygonLayer layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private bool oldValue;
            
            private bool newValue;
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetClosed(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetClosed(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            /// <summary>
            /// Example: closing an open polygon gives a record with old false, then one with new
            /// true; the merge makes Undo set false and Redo set true.
            /// </summary>
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonFlagChange ch = (item as Flows.PolygonLayer.PolygonFlagChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonFlagChange other = ((Flows.PolygonLayer.PolygonFlagChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // Empty only when both values exist and match, such as true before and true after;
                // a record with one value is never empty.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records the Sides count. Example: a change from 3 to 5 sides yields old 3 merged with
        /// new 5, so Undo calls SetSides(3) and Redo SetSides(5).
        /// </summary>
        protected class PolygonIndexChange : App.Layout.UndoableCommand {
            
            private Flows.PolygonLayer layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private int oldValue;
            
            private int newValue;
            
            public PolygonIndexChange(int old, Flows.PolygonLayer obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public PolygonIndexChange(Flows.PolygonLayer obj, int newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetSides(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                // A record with no new value leaves the figure alone on Redo, so an unmerged
                // old-only record changes nothing when redone.
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetSides(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonIndexChange ch = (item as Flows.PolygonLayer.PolygonIndexChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonIndexChange other = ((Flows.PolygonLayer.PolygonIndexChange)(item));
                // Copying hasNewValue as well as newValue matters: a later old-only record leaves
                // hasNewValue false, so the first old value is kept.
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records the Smoothing value as a double.
        /// </summary>
        protected class PolygonBoolChange : App.Layout.UndoableCommand {
            
            public PolygonBoolChange(double old, Flows.PolygonLayer obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public PolygonBoolChange(Flows.PolygonLayer obj, double newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            private Flows.PolygonLayer layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private double oldValue;
            
            private double newValue;
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetSmoothing(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetSmoothing(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonBoolChange ch = (item as Flows.PolygonLayer.PolygonBoolChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonBoolChange other = ((Flows.PolygonLayer.PolygonBoolChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // Compared with ==, so only an exactly equal value counts as no change, and NaN to
                // NaN never does.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
        
        /// <summary>
        /// Records the SelectedVertex index, for example old 2 and new 0 after selecting vertex 0;
        /// Undo then calls SetSelectedVertex(2).
        /// </summary>
        protected class PolygonCountChange : App.Layout.UndoableCommand {
            
            private Flows.PolygonLayer layer;
            
            private bool hasOldValue;
            
            private bool hasNewValue;
            
            private int oldValue;
            
            private int newValue;
            
            public PolygonCountChange(int old, Flows.PolygonLayer obj) {
                this.layer = obj;
                this.hasOldValue = true;
                this.oldValue = old;
            }
            
            public PolygonCountChange(Flows.PolygonLayer obj, int newv) {
                this.layer = obj;
                this.hasNewValue = true;
                this.newValue = newv;
            }
            
            public override void Undo() {
                base.Undo();
                if (this.hasOldValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetSelectedVertex(this.oldValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override void Redo() {
                base.Redo();
                if (this.hasNewValue) {
                    this.layer.suppressed = true;
                    this.layer.GetFigure().SetSelectedVertex(this.newValue);
                    this.layer.suppressed = false;
                }
            }
            
            public override bool CanMerge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonCountChange ch = (item as Flows.PolygonLayer.PolygonCountChange);
                return ((ch != null) 
                            && ((this.hasNewValue == false) 
                            && object.ReferenceEquals(ch.layer, this.layer)));
            }
            
            public override void Merge(Factories.ChangeRecord item) {
                Flows.PolygonLayer.PolygonCountChange other = ((Flows.PolygonLayer.PolygonCountChange)(item));
                this.hasNewValue = other.hasNewValue;
                this.newValue = other.newValue;
            }
            
            public override bool IsEmpty() {
                // Selecting the same vertex again, say 2 to 2, gives an empty record.
                return ((this.hasOldValue && this.hasNewValue) 
                            && (this.oldValue == this.newValue));
            }
        }
    }
}
