#pragma warning disable 1591

namespace App.Contexts {
    using System;
    using App.Core;
    using Hosting;
    using Wrappers;

    /// <summary>
    /// It represents the straight line segment.
    /// </summary>
    public class LineSegment : Segment {

        /// <summary>
        /// Both ends start at their defaults and are set only by Reshape and its trimming.
        /// </summary>
        private PointD startPoint, endPoint;
        private RectangleD bounds = RectangleD.Empty;

        /// <summary>
        /// Return the start point.
        /// </summary>
        public override PointD StartPoint() {
            return this.startPoint;
        }

        /// <summary>
        /// Return the end point.
        /// </summary>
        public override PointD EndPoint() {
            return this.endPoint;
        }

        /// <summary>
        /// Return the bounds of the shape.
        /// </summary>
        public override RectangleD Bounds() {
            return this.bounds;
        }

        /// <summary>
        /// Return the length of the segment.
        /// </summary>
        public override double Length() {
            var dx = this.endPoint.GetX() - this.startPoint.GetX();
            var dy = this.endPoint.GetY() - this.startPoint.GetY();
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Return the length along the segment to the projection of the specified point.
        /// </summary>
        public override double LengthTo(PointD p) {
            var dx = this.endPoint.GetX() - this.startPoint.GetX();
            var dy = this.endPoint.GetY() - this.startPoint.GetY();
            var dl = Math.Sqrt(dx * dx + dy * dy);
            if (dl > 1e-6) {
                var pax = p.GetX() - this.startPoint.GetX();
                var pay = p.GetY() - this.startPoint.GetY();
                // This is the scalar projection onto the segment's direction. It is not clamped,
                // so it is negative before the start and greater than Length() past the end.
                return (pax * dx + pay * dy) / dl;
            }
            // For a segment of nearly zero length there is no direction, so every point maps to 0.
            return 0d;
        }

        /// <summary>
        /// Return the point located at the specified length from the start.
        /// </summary>
        public override PointD PointAtLength(double s) {
            var dx = this.endPoint.GetX() - this.startPoint.GetX();
            var dy = this.endPoint.GetY() - this.startPoint.GetY();
            var dl = Math.Sqrt(dx * dx + dy * dy);
            if (dl > 1e-6) {
                // The length is not clamped, so values outside [0, Length()] extrapolate along the
                // line.
                var k_div_l = s / dl;
                var x = startPoint.GetX() + k_div_l * dx;
                var y = startPoint.GetY() + k_div_l * dy;
                return new PointD(x, y);
            }
            return this.startPoint;
        }

        /// <summary>
        /// Return the unit tangent vector of the segment.
        /// </summary>
        public override PointD TangentAtLength(double s) {
            var dx = this.endPoint.GetX() - this.startPoint.GetX();
            var dy = this.endPoint.GetY() - this.startPoint.GetY();
            var dl = Math.Sqrt(dx * dx + dy * dy);
            if (dl > 1e-6) {
                return new PointD(dx / dl, dy / dl);
            }
            return PointD.Zero;
        }

        /// <summary>
        /// Initialize the segment using the origins of two targets.
        /// </summary>
        public bool Reshape(INotifyTarget source, INotifyTarget target) {
            // Both ends have to be set before any trim, because each trim uses the direction of
            // the whole segment.
            this.startPoint = source.Origin();
            this.endPoint = target.Origin();
            if (source is IContextSource) {
                this.Trim(((IContextSource) source).GetBounds(), true);
            } else if (source is IContextOwner) {
                this.TrimToBounds(((IContextOwner) source).GetBounds(), true);
            }
            if (target is IContextSource) {
                this.Trim(((IContextSource) target).GetBounds(), false);
            } else if (target is IContextOwner) {
                this.TrimToBounds(((IContextOwner) target).GetBounds(), false);
            }
            var aMinX = Math.Min(this.startPoint.GetX(), this.endPoint.GetX());
            var aMaxX = Math.Max(this.startPoint.GetX(), this.endPoint.GetX());
            var aMinY = Math.Min(this.startPoint.GetY(), this.endPoint.GetY());
            var aMaxY = Math.Max(this.startPoint.GetY(), this.endPoint.GetY());
            this.bounds.SetX(aMinX - 1d);
            this.bounds.SetY(aMinY - 1d);
            this.bounds.SetWidth(aMaxX - aMinX + 2d);
            this.bounds.SetHeight(aMaxY - aMinY + 2d);
            // This always returns True. A segment between any two origins is accepted, even a
            // degenerate one.
            return true;
        }

        /// <summary>
        /// Return True if the segment passes within the specified distance from the point.
        /// </summary>
        public override bool IsPointOn(PointD p, double radius) {
            var C = p;
            var delta = this.endPoint.GetX() - this.startPoint.GetX();
            var gamma = this.endPoint.GetY() - this.startPoint.GetY();
            // Coincident ends make beta 0, and the direction becomes NaN, so only the endpoint
            // distance checks below can match.
            var beta = Math.Sqrt(delta * delta + gamma * gamma);
            var S = new PointD(delta / beta, gamma / beta);
            var K = (S.GetX() * (C.GetX() - this.startPoint.GetX()) + S.GetY() * (C.GetY() - this.startPoint.GetY()));
            // When the foot of the perpendicular falls within the segment, the perpendicular
            // distance decides alone. Otherwise the distance to the nearest endpoint decides.
            if ((0.0 <= K) && (K <= beta)) {
                var H = new PointD(this.startPoint.GetX() + K * S.GetX(), this.startPoint.GetY() + K * S.GetY()); // perpendicular base on the segment
                return Math.Sqrt((H.GetX() - C.GetX()) * (H.GetX() - C.GetX()) + (H.GetY() - C.GetY()) * (H.GetY() - C.GetY())) <= radius + 1e-6;
            }
            if (Math.Sqrt((C.GetX() - this.startPoint.GetX()) * (C.GetX() - this.startPoint.GetX()) + (C.GetY() - this.startPoint.GetY()) * (C.GetY() - this.startPoint.GetY())) <= radius + 1e-6) {
                return true;
            }
            if (Math.Sqrt((C.GetX() - this.endPoint.GetX()) * (C.GetX() - this.endPoint.GetX()) + (C.GetY() - this.endPoint.GetY()) * (C.GetY() - this.endPoint.GetY())) <= radius + 1e-6) {
                return true;
            }
            return false;
        }

        // Trim the start or the end point at the ellipse inscribed in the specified bounds.
        private void Trim(RectangleD area, bool isStart) {
            var extX = area.GetWidth() / 2.0;
            var extY = area.GetHeight() / 2.0;
            // When the width and height are nearly equal, the ellipse is a circle, so the segment
            // is simply shortened by its radius.
            if (Math.Abs(extX - extY) <= 1e-6) {
                // the same size
                this.Trim((extX + extY) / 2.0, isStart);
                return;
            }
            // This is the ellipse parameter whose point lies along the segment's direction from
            // the ellipse center. It assumes the segment's line passes through that center, as it
            // does when the end lies at the target's origin.
            var t = Math.Atan2(extX * (this.endPoint.GetY() - this.startPoint.GetY()), extY * (this.endPoint.GetX() - this.startPoint.GetX()));
            var cos_t = Math.Cos(t);
            var sin_t = Math.Sin(t);
            var Q1 = PointD.Zero;
            var Q2 = PointD.Zero;
            var cx = 0.5 * (area.GetLeft() + area.GetRight());
            var cy = 0.5 * (area.GetTop() + area.GetBottom());
            Q1.SetX(cx + extX * cos_t);
            Q1.SetY(cy + extY * sin_t);
            Q2.SetX(cx - extX * cos_t);
            Q2.SetY(cy - extY * sin_t);
            var minX = Math.Min(this.startPoint.GetX(), this.endPoint.GetX());
            var maxX = Math.Max(this.startPoint.GetX(), this.endPoint.GetX());
            var minY = Math.Min(this.startPoint.GetY(), this.endPoint.GetY());
            var maxY = Math.Max(this.startPoint.GetY(), this.endPoint.GetY());
            // Of the two opposite points on the ellipse, the one inside the segment's bounding box
            // is taken, and Q1 comes first.
            var isQ1 = (minX <= Q1.GetX()) && (Q1.GetX() <= maxX) && (minY <= Q1.GetY()) && (Q1.GetY() <= maxY);
            if (isQ1) {
                if (isStart) {
                    this.startPoint = Q1;
                } else {
                    this.endPoint = Q1;
                }
            }
            if (!isQ1 && (minX <= Q2.GetX()) && (Q2.GetX() <= maxX) && (minY <= Q2.GetY()) && (Q2.GetY() <= maxY)) {
                if (isStart) {
                    this.startPoint = Q2;
                } else {
                    this.endPoint = Q2;
                }
            }
        }

        // Shorten the segment by the specified distance at the start or at the end.
        private void Trim(double distance, bool isStart) {
            var abdist = this.Length();
            // A segment shorter than the trim distance, or of nearly zero length, is left
            // unchanged, so the ends never cross.
            if ((abdist > 1e-6) && (abdist >= distance)) {
                var K=  new PointD((this.endPoint.GetX() - this.startPoint.GetX()) / abdist, (this.endPoint.GetY() - this.startPoint.GetY()) / abdist);
                if (isStart) {
                    this.startPoint.SetX(this.startPoint.GetX() + distance * K.GetX());
                    this.startPoint.SetY(this.startPoint.GetY() + distance * K.GetY());
                } else {
                    this.endPoint.SetX(this.endPoint.GetX() - distance * K.GetX());
                    this.endPoint.SetY(this.endPoint.GetY() - distance * K.GetY());
                }
            }
        }

        // Trim the segment at the sides of the specified bounds.
        private void TrimToBounds(RectangleD area, bool isStart) {
            var Intersection = new PointD(0d, 0d);
            var S1 = new PointD(area.GetLeft(), area.GetTop());
            var S2 = new PointD(area.GetRight(), area.GetTop());
            var S3 = new PointD(area.GetLeft(), area.GetBottom());
            var S4 = new PointD(area.GetRight(), area.GetBottom());
            // The sides are tried in order top, left, right, bottom, and only the first crossing
            // found is used. The end is therefore trimmed at most once.
            if (this.TryIntersect(S1, S2, out Intersection) && (S1.GetX() - 1e-6 <= Intersection.GetX()) && (Intersection.GetX() <= S2.GetX() + 1e-6)) {
                if (isStart) {
                    this.startPoint = Intersection;
                } else {
                    this.endPoint = Intersection;
                }
            } else if (this.TryIntersect(S1, S3, out Intersection) && (S1.GetY() - 1e-6 <= Intersection.GetY()) && (Intersection.GetY() <= S3.GetY() + 1e-6)) {
                if (isStart) {
                    this.startPoint = Intersection;
                } else {
                    this.endPoint = Intersection;
                }
            } else if (this.TryIntersect(S4, S2, out Intersection) && (S4.GetY() + 1e-6 >= Intersection.GetY()) && (Intersection.GetY() >= S2.GetY() - 1e-6)) {
                if (isStart) {
                    this.startPoint = Intersection;
                } else {
                    this.endPoint = Intersection;
                }
            } else if (this.TryIntersect(S4, S3, out Intersection) && (S4.GetX() + 1e-6 >= Intersection.GetX()) && (Intersection.GetX() >= S3.GetX() - 1e-6)) {
                if (isStart) {
                    this.startPoint = Intersection;
                } else {
                    this.endPoint = Intersection;
                }
            }
        }

        // Find an intersection between this segment and the line through two points.
        // Return True if the intersection exists and is placed inside this segment.
        // If there is no intersection, return False and (0.0, 0.0).
        private bool TryIntersect(PointD from, PointD to, out PointD intersection) {
            // When det is near zero, the lines are parallel, so there is no single crossing to
            // report.
            var det = (this.startPoint.GetX() - this.endPoint.GetX()) * (from.GetY() - to.GetY()) - (this.startPoint.GetY() - this.endPoint.GetY()) * (from.GetX() - to.GetX());
            if (Math.Abs(det) < 1e-6) {
                intersection = new PointD(0.0, 0.0);
                return false;
            }
            var s1 = this.endPoint.GetX() * this.startPoint.GetY() - this.startPoint.GetX() * this.endPoint.GetY();
            var s2 = to.GetX() * from.GetY() - from.GetX() * to.GetY();
            var x = (this.startPoint.GetX() - this.endPoint.GetX()) * s2 - (from.GetX() - to.GetX()) * s1;
            var y = (this.startPoint.GetY() - this.endPoint.GetY()) * s2 - (from.GetY() - to.GetY()) * s1;
            // This is the line–line intersection in determinant form. Only this segment's box
            // limits it, so each caller checks the side's extent itself.
            intersection = new PointD(x / det, y / det);
            var minX = Math.Min(this.startPoint.GetX(), this.endPoint.GetX());
            var maxX = Math.Max(this.startPoint.GetX(), this.endPoint.GetX());
            var minY = Math.Min(this.startPoint.GetY(), this.endPoint.GetY());
            var maxY = Math.Max(this.startPoint.GetY(), this.endPoint.GetY());
            return ((minX - 1e-6 <= intersection.GetX()) && (intersection.GetX() <= maxX + 1e-6)) && ((minY - 1e-6 <= intersection.GetY()) && (intersection.GetY() <= maxY + 1e-6));
        }
    }

}

namespace Hosting {
    using System;
    using System.Reflection;
    using System.ComponentModel.Design.Serialization;
    using App.Core;

    /// <summary>
    /// Represents a list of bounds.
    /// </summary>
    public class BoundsList: ICloneable {

        /// <summary>
        /// Each growth adds Reserve spare slots, so appending one at a time does not reallocate on
        /// every call.
        /// </summary>
        private const int Reserve = 3;
        /// <summary>
        /// Past MaxCount the list stops growing and folds new boxes into the last entry, so memory
        /// stays bounded and the union stays correct.
        /// </summary>
        private const int MaxCount = 50;
        private int count;
        private RectangleD[] items;

        /// <summary>
        /// Clone the list.
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public object Clone() {
            var newList = new BoundsList();
            if (this.count > 0) {
                newList.count = this.count;
                // The clone gets a fresh array, so changing either list leaves the other intact.
                // An empty list clones with no array at all.
                newList.items = new RectangleD[this.count + Reserve];
                for (var i = 0; i < this.count; i++) {
                    newList.items[i] = this.items[i];
                }
            }
            return newList;
        }

        /// <summary>
        /// Size of list.
        /// </summary>
        public int Count() {
            return this.count;
        }

        /// <summary>
        /// Element.
        /// </summary>
        public RectangleD Item(int index) {
            // There is no check against count. An index beyond count but within the array returns
            // a stale or default entry.
            return this.items[index];
        }

        /// <summary>
        /// Remove elements.
        /// </summary>
        public void Clear() {
            // Slots stay allocated and are overwritten by later calls to Add.
            this.count = 0;
        }

        private void EnsureCapacity(int capacity) {
            if (this.items == null) {
                this.items = new RectangleD[capacity + Reserve];
            } else if (capacity > this.items.Length) {
                var a = new RectangleD[capacity + Reserve];
                for (var i = 0; i < this.count; i++) {
                    a[i] = this.items[i];
                }
                this.items = a;
            }
        }

        /// <summary>
        /// Add element. When the list is full, the element is merged into the last one.
        /// </summary>
        public void Add(RectangleD value) {
            if (this.count >= MaxCount) {
                // The full list is at MaxCount, so count is at least 1 and the last entry exists.
                this.items[this.count - 1] = RectangleD.Union(value, this.items[this.count - 1]);
            } else {
                this.EnsureCapacity(this.count + 1);
                this.items[this.count++] = value;
            }
        }

        /// <summary>
        /// Find the position of the element.
        /// </summary>
        /// <returns>-1 if is not found.</returns>
        public int IndexOf(RectangleD value) {
            for (var i = 0; i < this.count; i++) {
                if (this.items[i] == value) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Determine whether the list contains the element.
        /// </summary>
        public bool Contains(RectangleD a) {
            return this.IndexOf(a) >= 0;
        }

        /// <summary>
        /// Remove element.
        /// </summary>
        public void Remove(RectangleD a) {
            var index = this.IndexOf(a);
            if (index >= 0) {
                this.RemoveAt(index);
            }
        }

        /// <summary>
        /// Remove element by the index.
        /// </summary>
        public void RemoveAt(int index) {
            // Later entries shift down by one to keep the order, and the last old slot keeps its
            // stale value.
            for (var i = index + 1; i < this.count; i++) {
                this.items[i - 1] = this.items[i];
            }
            this.count--;
        }

        /// <summary>
        /// Insert element by the index.
        /// </summary>
        public void Insert(int index, RectangleD value) {
            this.EnsureCapacity(this.count + 1);
            // The entries are shifted from the end backwards, so none is overwritten before it is
            // moved.
            for (var i = this.count - 1; i >= index; i--) {
                this.items[i + 1] = this.items[i];
            }
            this.items[index] = value;
            this.count++;
        }

        /// <summary>
        /// Return the union of all the elements.
        /// </summary>
        public RectangleD Union() {
            // An empty list returns RectangleD.Empty. Otherwise the first box seeds the union, so
            // Empty never joins it.
            var resultBounds = RectangleD.Empty;
            for (var i = 0; i < this.count; i++) {
                resultBounds = (i == 0) ? this.items[i] : RectangleD.Union(resultBounds, this.items[i]);
            }
            return resultBounds;
        }

        /// <summary>
        /// Get enumerator.
        /// </summary>
        public Enumerator GetEnumerator() {
            return new Enumerator(this);
        }

        /// <summary>
        /// It represents the list enumerator.
        /// </summary>
        public struct Enumerator {

            private BoundsList list;
            private int index;

            /// <summary>
            /// The default constructor.
            /// </summary>
            public Enumerator(BoundsList list) {
                this.list = list;
                // The enumerator starts before the first element, so MoveNext must be called
                // before Current.
                this.index = -1;
            }

            /// <summary>
            /// Move to the head of the list.
            /// </summary>
            public void Reset() {
                this.index = -1;
            }

            /// <summary>
            /// Move to the next element.
            /// </summary>
            /// <returns>False if there is no next element.</returns>
            public bool MoveNext() {
                // The enumerator reads the live count, so changes to the list during enumeration
                // show up right away.
                return ++this.index < this.list.count;
            }

            /// <summary>
            /// Value.
            /// </summary>
            public RectangleD Current() {
                return this.list.items[this.index];
            }

        }

    }

}

namespace Hosting {
    using System;
    using App.Core;

    /// <summary>
    /// It describes an anchor point with its level.
    /// </summary>
    public struct Anchor {

        private PointD point;
        private NotifyLevel target;

        /// <summary>
        /// The default constructor.
        /// </summary>
        public Anchor(double x, double y, NotifyLevel target) {
            this.point = new PointD(x, y);
            this.target = target;
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public Anchor(PointD point, NotifyLevel target) {
            this.point = point;
            this.target = target;
        }

        /// <summary>
        /// Return the point.
        /// </summary>
        public PointD Point() {
            return this.point;
        }

        /// <summary>
        /// Return the target.
        /// </summary>
        public NotifyLevel Target() {
            return this.target;
        }

    }

}
