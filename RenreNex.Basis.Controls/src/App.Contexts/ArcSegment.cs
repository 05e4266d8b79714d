#pragma warning disable 1591

namespace App.Contexts {
    using System;
    using App.Core;
    using Hosting;
    using Wrappers;

    /// <summary>
    /// It represents the arc segment in the form of the circle segment.
    /// </summary>
    public class ArcSegment : Segment {

        /// <summary>
        /// Reshape gives up and returns False when the circle through the three points has a larger
        /// radius, so nearly collinear points never produce a huge, almost flat arc.
        /// </summary>
        private const double MaxRadius = 10000.0;
        /// <summary>
        /// The start, end and center are set by Calculate and changed only by SetStart and SetEnd,
        /// which keep the angles and the sweep in step with the points.
        /// </summary>
        private PointD startPoint, endPoint, center;
        private double radius, startAngle, endAngle, sweepAngle;
        /// <summary>
        /// True when the arc spans less than half of the circle. IsInArcSpan compares against it,
        /// and SetStart and SetEnd flip it when the replaced end lies inside the span.
        /// </summary>
        private bool minorArc;
        /// <summary>
        /// This stays empty until Reshape succeeds at least once; a failed Reshape leaves the
        /// previous bounds in place.
        /// </summary>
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
        /// Return the center.
        /// </summary>
        public PointD Center() {
            return this.center;
        }

        /// <summary>
        /// Return the radius.
        /// </summary>
        public double Radius() {
            return this.radius;
        }

        /// <summary>
        /// Return the start angle.
        /// </summary>
        public double StartAngle() {
            return this.startAngle;
        }

        /// <summary>
        /// Return the sweep of the arc.
        /// </summary>
        public double SweepAngle() {
            return this.sweepAngle;
        }

        /// <summary>
        /// Return the middle point.
        /// </summary>
        public PointD MidPoint() {
            // The midpoint lies half the signed sweep from the start angle, so it follows the
            // arc's direction. For example, start 0 and sweep -Pi/2 give the angle -Pi/4.
            var x = this.center.GetX() + this.radius * Math.Cos(this.startAngle + this.sweepAngle / 2d);
            var y = this.center.GetY() + this.radius * Math.Sin(this.startAngle + this.sweepAngle / 2d);
            return new PointD(x, y);
        }

        /// <summary>
        /// Return the bounds of the shape.
        /// </summary>
        public override RectangleD Bounds() {
            return this.bounds;
        }

        /// <summary>
        /// Return the length of the arc.
        /// </summary>
        public override double Length() {
            // The sweep is signed, and its sign only gives the direction, so the length is taken
            // from its absolute value.
            return Math.Abs(this.sweepAngle) * this.radius;
        }

        /// <summary>
        /// Return the length along the arc to the projection of the specified point.
        /// </summary>
        public override double LengthTo(PointD point) {
            var angle = Math.Atan2(point.GetY() - this.center.GetY(), point.GetX() - this.center.GetX());
            // The angle is measured in the arc's own direction, so a positive delta means the
            // projection lies ahead of the start.
            var delta = Math.Sign(this.sweepAngle) * (angle - this.startAngle);
            // This window is 2*Pi wide and centered on the middle of the arc. For a sweep of Pi/2
            // it runs from -3Pi/4 to 5Pi/4, so any point folds to the nearest equivalent angle.
            var aMin = -Math.PI + 0.5 * Math.Abs(this.sweepAngle);
            var aMax = Math.PI + 0.5 * Math.Abs(this.sweepAngle);
            // The small slack keeps points that fall exactly on the window edge from shifting by
            // 2*Pi over and over.
            const double aDelta = 1e-6;
            // correction for the period 2 * Pi
            while (delta > aMax + aDelta) {
                angle -= (2 * Math.Sign(this.sweepAngle)) * Math.PI;
                delta = Math.Sign(this.sweepAngle) * (angle - this.startAngle);
            }
            while (delta < aMin - aDelta) {
                angle += (2 * Math.Sign(this.sweepAngle)) * Math.PI;
                delta = Math.Sign(this.sweepAngle) * (angle - this.startAngle);
            }
            // The result can be negative or greater than Length() when the point projects beyond
            // either end of the arc.
            return this.radius * delta;
        }

        /// <summary>
        /// Return the point located at the specified length from the start.
        /// </summary>
        public override PointD PointAtLength(double length) {
            // For a circle of nearly zero radius, the length cannot be turned into an angle, so
            // the center is returned instead.
            if (this.radius > 1e-6) {
                var angle = this.startAngle + Math.Sign(this.sweepAngle) * length / this.radius;
                var x = this.center.GetX() + this.radius * Math.Cos(angle);
                var y = this.center.GetY() + this.radius * Math.Sin(angle);
                return new PointD(x, y);
            }
            return this.center;
        }

        /// <summary>
        /// Return the unit tangent vector at the specified length.
        /// </summary>
        public override PointD TangentAtLength(double length) {
            if (this.radius > 1e-6) {
                var angle = this.startAngle + Math.Sign(this.sweepAngle) * length / this.radius;
                // Multiplying by r and normalizing cancels k, so the result is the unit tangent
                // (-sin, cos) turned to match the sweep direction.
                var k = Math.Sign(this.sweepAngle) / this.radius;
                var cos = Math.Cos(angle);
                var dx = -Math.Sin(angle) * k;
                var dy = cos * k;
                var x = this.radius * dx;
                var y = this.radius * dy;
                var norm = Math.Sqrt(x * x + y * y);
                if (norm > 1e-6) {
                    return new PointD(x / norm, y / norm);
                }
            }
            // A degenerate arc yields the zero vector, and NormalAtLength then yields zero as
            // well.
            return PointD.Zero;
        }

        /// <summary>
        /// Initialize the arc passing through the origins of two targets and the middle point.
        /// Return True if the arc was initialized successfully.
        /// The first target defines the start point and the last one specifies the end point.
        /// </summary>
        public bool Reshape(INotifyTarget source, PointD middle, INotifyTarget target) {
            // Trimming and the bounds depend on the center, radius and angles that Calculate sets,
            // so it has to run first.
            var f = this.Calculate(source.Origin(), middle, target.Origin());
            if (f) {
                // Targets with IContextSource are trimmed at the ellipse inside their rectangle,
                // and targets with IContextOwner at the sides of the rectangle itself.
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
                // Start from the chord's box, then widen it to every extreme point of the circle
                // that lies inside the arc's span.
                var aMinX = Math.Min(this.startPoint.GetX(), this.endPoint.GetX());
                var aMaxX = Math.Max(this.startPoint.GetX(), this.endPoint.GetX());
                var aMinY = Math.Min(this.startPoint.GetY(), this.endPoint.GetY());
                var aMaxY = Math.Max(this.startPoint.GetY(), this.endPoint.GetY());
                if (this.IsInArcSpan(new PointD(this.center.GetX() + this.radius, this.center.GetY()))) {
                    aMaxX = this.center.GetX() + this.radius;
                }
                if (this.IsInArcSpan(new PointD(this.center.GetX(), this.center.GetY() + this.radius))) {
                    aMaxY = this.center.GetY() + this.radius;
                }
                if (this.IsInArcSpan(new PointD(this.center.GetX() - this.radius, this.center.GetY()))) {
                    aMinX = this.center.GetX() - this.radius;
                }
                if (this.IsInArcSpan(new PointD(this.center.GetX(), this.center.GetY() - this.radius))) {
                    aMinY = this.center.GetY() - this.radius;
                }
                // The box is padded by 1 on every side, so hit tests at the very edge still land
                // inside it.
                this.bounds.SetX(aMinX - 1.0);
                this.bounds.SetY(aMinY - 1.0);
                this.bounds.SetWidth(aMaxX - aMinX + 2.0);
                this.bounds.SetHeight(aMaxY - aMinY + 2.0);
            }
            return f;
        }

        /// <summary>
        /// Return True if the arc passes within the specified distance from the point.
        /// </summary>
        public override bool IsPointOn(PointD point, double distance) {
            var C = point;
            // condition 1
            if (Math.Abs(Math.Sqrt((C.GetX() - this.center.GetX()) * (C.GetX() - this.center.GetX()) + (C.GetY() - this.center.GetY()) * (C.GetY() - this.center.GetY())) - this.radius) > distance + 1e-6) {
                return false;
            }
            // conditions 2 - 4
            if (this.IsInArcSpan(C)) {
                return true;
            }
            if (Math.Sqrt((C.GetX() - this.startPoint.GetX()) * (C.GetX() - this.startPoint.GetX()) + (C.GetY() - this.startPoint.GetY()) * (C.GetY() - this.startPoint.GetY())) <= distance + 1e-6) {
                return true;
            }
            if (Math.Sqrt((C.GetX() - this.endPoint.GetX()) * (C.GetX() - this.endPoint.GetX()) + (C.GetY() - this.endPoint.GetY()) * (C.GetY() - this.endPoint.GetY())) <= distance + 1e-6) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Return True if the point lies within the angular span of the arc.
        /// </summary>
        public bool IsInArcSpan(PointD point) {
            // The four cross products test whether the point lies on the same side as the far end
            // of each radius line, once through the end and once through the start.
            var b1 = (this.endPoint.GetX() - this.center.GetX()) * (this.endPoint.GetY() - this.startPoint.GetY()) - (this.endPoint.GetX() - this.startPoint.GetX()) * (this.endPoint.GetY() - this.center.GetY());
            var b2 = (this.endPoint.GetX() - this.center.GetX()) * (this.endPoint.GetY() - point.GetY()) - (this.endPoint.GetX() - point.GetX()) * (this.endPoint.GetY() - this.center.GetY());
            var b3 = (this.startPoint.GetX() - this.center.GetX()) * (this.startPoint.GetY() - this.endPoint.GetY()) - (this.startPoint.GetX() - this.endPoint.GetX()) * (this.startPoint.GetY() - this.center.GetY());
            var b4 = (this.startPoint.GetX() - this.center.GetX()) * (this.startPoint.GetY() - point.GetY()) - (this.startPoint.GetX() - point.GetX()) * (this.startPoint.GetY() - this.center.GetY());
            // Both tests pass only inside a minor wedge. For a major arc the result is inverted,
            // so the test covers its complement.
            return (b1 * b2 > 0.0 && b3 * b4 > 0.0) == this.minorArc;
        }

        // Calculate and init the parameters. Return True if the calculation was correct.
        private bool Calculate(PointD start, PointD middle, PointD end) {
            var x1 = start.GetX();
            var y1 = start.GetY();
            var x2 = end.GetX();
            var y2 = end.GetY();
            var x = middle.GetX();
            var y = middle.GetY();
            // calculate the parameters
            var b1 = (x1 - x2) * (y1 - y) - (x1 - x) * (y1 - y2);
            var b2 = Math.Abs(b1) > 1e-6;
            if (b2) {
                var p1 = 0.5 * (x1 * x1 - x2 * x2 + (y1 * y1 - y2 * y2));
                var p2 = 0.5 * (x1 * x1 - x * x + (y1 * y1 - y * y));
                var a1 = p1 * (y1 - y) - p2 * (y1 - y2);
                var b = p2 * (x1 - x2) - p1 * (x1 - x);
                // center and radius
                var aCenter = new PointD(a1 / b1, b / b1);
                var aRadius = Math.Sqrt((x1 - aCenter.GetX()) * (x1 - aCenter.GetX()) + (y1 - aCenter.GetY()) * (y1 - aCenter.GetY()));
                if (aRadius > MaxRadius) {
                    return false;
                }
                this.startPoint = start;
                this.endPoint = end;
                this.center = aCenter;
                this.radius = aRadius;
                // direction
                var cx = this.center.GetX();
                var cy = this.center.GetY();
                var d1 = (x2 - cx) * (y2 - y1) - (x2 - x1) * (y2 - cy);
                var d2 = (x2 - cx) * (y2 - y) - (x2 - x) * (y2 - cy);
                var d3 = (x1 - cx) * (y1 - y2) - (x1 - x2) * (y1 - cy);
                var d4 = (x1 - cx) * (y1 - y) - (x1 - x) * (y1 - cy);
                // The arc is minor when the middle point lies in the minor wedge between start and
                // end, which uses the same test as IsInArcSpan.
                this.minorArc = d1 * d2 > 0.0 && d3 * d4 > 0.0;
                // start and end angles
                this.startAngle = Math.Atan2(y1 - this.center.GetY(), x1 - this.center.GetX());
                this.endAngle = Math.Atan2(y2 - this.center.GetY(), x2 - this.center.GetX());
                this.sweepAngle = this.endAngle - this.startAngle;
                // correction
                if ((this.minorArc && Math.Abs(this.sweepAngle) > Math.PI) || (!this.minorArc && Math.Abs(this.sweepAngle) < Math.PI)) {
                    this.sweepAngle = this.sweepAngle > 0.0 ? this.sweepAngle - 2.0 * Math.PI : this.sweepAngle + 2.0 * Math.PI;
                }
            }
            return b2;
        }

        // Trim the start or the end point at the ellipse inscribed in the specified bounds.
        private void Trim(RectangleD area, bool isStart) {
            // calculate the values
            var extX = area.GetWidth() / 2.0;
            var extY = area.GetHeight() / 2.0;
            var c1 = extX * extX - extY * extY;
            // When the width and height are nearly equal, the ellipse is a circle and the quartic
            // would divide by c1 near zero, so the chord-based trim is used instead.
            if (Math.Abs(c1) <= 1e-6) {
                this.Trim((extX + extY) / 2.0, isStart);
            } else {
                var cx = 0.5 * (area.GetLeft() + area.GetRight());
                var cy = 0.5 * (area.GetTop() + area.GetBottom());
                var a1 = cx - this.center.GetX();
                var a2 = cy - this.center.GetY();
                var coefficients = new Rectangle {
                    Left = 4.0 * a1 * extX / c1,
                    Top = (2.0 * c1 * extY * extY + 4.0 * (a1 * a1 * extX * extX + a2 * a2 * extY * extY)) / (c1 * c1),
                    Right = 4.0 * a1 * extX * extY * extY / (c1 * c1),
                    Bottom = extY * extY * (extY * extY - 4.0 * a2 * a2) / (c1 * c1)
                };
                // calculate the roots
                QuarticRoots roots;
                // The roots are candidate cosines of the ellipse parameter where it meets the
                // arc's circle. Only those in [-1, 1] give real points.
                RootSolver.SolveQuarticRoots(ref coefficients, out roots);
                // try to split at each root
                for (var i = 0; i < roots.Count; i++) {
                    var txa = roots.A(i);
                    if (Math.Abs(txa) <= 1.0) {
                        var txc = txa;
                        // Each cosine gives two points, mirrored across the ellipse's horizontal
                        // axis.
                        var tyc = Math.Sqrt(1.0 - txa * txa);
                        var first = new PointD(cx + extX * txc, cy + extY * tyc);
                        var second = new PointD(cx + extX * txc, cy - extY * tyc);
                        // The first root that produces a point on the arc wins, and later roots
                        // are ignored.
                        if (this.TrySetNearest(first, second, isStart)) {
                            break;
                        }
                    }
                }
            }
        }

        // Take the one of two points that is closer to the circle and set it as the new start or end point
        // if it lies on the arc. Return True if succeeded.
        private bool TrySetNearest(PointD first, PointD second, bool isStart) {
            var dx1 = first.GetX() - this.center.GetX();
            var dy1 = first.GetY() - this.center.GetY();
            var dx2 = second.GetX() - this.center.GetX();
            var dy2 = second.GetY() - this.center.GetY();
            var c1 = dx1 * dx1 + dy1 * dy1 - this.radius * this.radius;
            var c2 = dx2 * dx2 + dy2 * dy2 - this.radius * this.radius;
            // Of the two mirrored points, only the one whose distance to the center is closer to r
            // is kept. If it is outside the span, this root is rejected even when the other point
            // would qualify.
            if (Math.Abs(c1) < Math.Abs(c2)) {
                if (this.IsInArcSpan(first)) {
                    if (isStart) {
                        this.SetStart(first);
                    } else {
                        this.SetEnd(first);
                    }
                    return true;
                }
            } else {
                if (this.IsInArcSpan(second)) {
                    if (isStart) {
                        this.SetStart(second);
                    } else {
                        this.SetEnd(second);
                    }
                    return true;
                }
            }
            return false;
        }

        // Move the start or the end point along the circle by the chord of the specified length.
        private void Trim(double distance, bool isStart) {
            var Cx = isStart ? 2.0 * (this.center.GetX() - this.startPoint.GetX()) : 2.0 * (this.center.GetX() - this.endPoint.GetX());
            var Cy = isStart ? 2.0 * (this.center.GetY() - this.startPoint.GetY()) : 2.0 * (this.center.GetY() - this.endPoint.GetY());
            var c = Cx * Cx + Cy * Cy;
            // Both points lie on the circle, so the offset vector v satisfies |v|² = distance² and
            // v·C = distance², where C is twice the center-minus-point vector. A chord longer than
            // the diameter has no solution.
            if (c > 1e-6 && c >= distance * distance) {
                var d = Math.Sqrt(c - distance * distance);
                double x, y;
                if (Math.Abs(Cx) > 1e-6) {
                    // if Cx is not 0
                    y = ((Cy * distance + Cx * d) * distance) / c;
                    x = (distance * distance - Cy * y) / Cx;
                    // select the intersection that belongs to the arc
                    if (this.TrySetOffset(x, y, isStart)) {
                        return;
                    }
                    // select an alternative intersection
                    y = ((Cy * distance - Cx * d) * distance) / c;
                    x = (distance * distance - Cy * y) / Cx;
                    // If neither candidate lies within the span, the endpoint stays unchanged.
                    this.TrySetOffset(x, y, isStart);
                } else if (Math.Abs(Cy) > 1e-6) {
                    // if Cx is 0
                    x = ((Cx * distance + Cy * d) * distance) / c;
                    y = (distance * distance - Cx * x) / Cy;
                    // select the intersection that belongs to the arc
                    if (this.TrySetOffset(x, y, isStart)) {
                        return;
                    }
                    // select an alternative intersection
                    x = ((Cx * distance - Cy * d) * distance) / c;
                    y = (distance * distance - Cx * x) / Cy;
                    this.TrySetOffset(x, y, isStart);
                }
                // otherwise all coefficients are zero
            }
        }

        // Set the point at the specified offset from the current start or end point as the new one.
        private bool TrySetOffset(double dx, double dy, bool isStart) {
            var xa = isStart ? dx + this.startPoint.GetX() : dx + this.endPoint.GetX();
            var ya = isStart ? dy + this.startPoint.GetY() : dy + this.endPoint.GetY();
            var P = new PointD(xa, ya);
            // An offset point that falls outside the span is rejected, so the trim can never move
            // an endpoint past the arc.
            if (this.IsInArcSpan(P)) {
                if (isStart) {
                    this.SetStart(P);
                } else {
                    this.SetEnd(P);
                }
                return true;
            }
            return false;
        }

        // Trim the arc at the sides of the specified bounds.
        private void TrimToBounds(RectangleD area, bool isStart) {
            // calculate the intersections with the sides
            PointD obtained;
            var minX = area.GetLeft();
            var maxX = area.GetRight();
            var minY = area.GetTop();
            var maxY = area.GetBottom();
            // Every crossing inside the side's range is applied in turn, so when several match,
            // the last one checked decides the endpoint.
            if (this.UpperAtX(minX, out obtained)) {
                // The crossing on the line at x is accepted only within the side's vertical
                // extent, with 1e-6 of slack.
                if ((minY - 1e-6 <= obtained.GetY()) && (obtained.GetY() <= (maxY + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
            if (this.LowerAtX(minX, out obtained)) {
                if ((minY - 1e-6 <= obtained.GetY()) && (obtained.GetY() <= (maxY + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
            if (this.UpperAtX(maxX, out obtained)) {
                if ((minY - 1e-6 <= obtained.GetY()) && (obtained.GetY() <= (maxY + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
            if (this.LowerAtX(maxX, out obtained)) {
                if ((minY - 1e-6 <= obtained.GetY()) && (obtained.GetY() <= (maxY + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
            if (this.RightAtY(minY, out obtained)) {
                if ((minX - 1e-6 <= obtained.GetX()) && (obtained.GetX() <= (maxX + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
            if (this.LeftAtY(minY, out obtained)) {
                if ((minX - 1e-6 <= obtained.GetX()) && (obtained.GetX() <= (maxX + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
            if (this.RightAtY(maxY, out obtained)) {
                if ((minX - 1e-6 <= obtained.GetX()) && (obtained.GetX() <= (maxX + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
            if (this.LeftAtY(maxY, out obtained)) {
                if ((minX - 1e-6 <= obtained.GetX()) && (obtained.GetX() <= (maxX + 1e-6))) {
                    if (isStart) {
                        this.SetStart(obtained);
                    } else {
                        this.SetEnd(obtained);
                    }
                }
            }
        }

        // Find the upper intersection of the circle with the vertical line at x.
        // Return True if the solution exists and belongs to the arc.
        private bool UpperAtX(double x, out PointD point) {
            var C = this.radius * this.radius - (x - this.center.GetX()) * (x - this.center.GetX());
            // A negative discriminant means the vertical line misses the circle, and the out point
            // is set to (0, 0).
            if (C >= 0.0) {
                point = new PointD(x, this.center.GetY() + Math.Sqrt(C));
                return this.IsInArcSpan(point);
            }
            point = new PointD(0, 0);
            return false;
        }

        // Find the lower intersection of the circle with the vertical line at x.
        // Return True if the solution exists and belongs to the arc.
        private bool LowerAtX(double x, out PointD point) {
            var C = this.radius * this.radius - (x - this.center.GetX()) * (x - this.center.GetX());
            if (C >= 0.0) {
                point = new PointD(x, this.center.GetY() - Math.Sqrt(C));
                return this.IsInArcSpan(point);
            }
            point = new PointD(0, 0);
            return false;
        }

        // Find the right intersection of the circle with the horizontal line at y.
        // Return True if the solution exists and belongs to the arc.
        private bool RightAtY(double y, out PointD point) {
            var C = this.radius * this.radius - (y - this.center.GetY()) * (y - this.center.GetY());
            if (C >= 0.0) {
                point = new PointD(this.center.GetX() + Math.Sqrt(C), y);
                return this.IsInArcSpan(point);
            }
            point = new PointD(0.0, 0.0);
            return false;
        }

        // Find the left intersection of the circle with the horizontal line at y.
        // Return True if the solution exists and belongs to the arc.
        private bool LeftAtY(double y, out PointD point) {
            var C = this.radius * this.radius - (y - this.center.GetY()) * (y - this.center.GetY());
            if (C >= 0.0) {
                point = new PointD(this.center.GetX() - Math.Sqrt(C), y);
                return this.IsInArcSpan(point);
            }
            point = new PointD(0.0, 0.0);
            return false;
        }

        private void SetStart(PointD point) {
            var lastPoint = this.startPoint;
            this.startPoint = point;
            // If the replaced point lies inside the new span, the part of the circle that the arc
            // covers has flipped, so minorArc is inverted to keep IsInArcSpan consistent.
            if (this.IsInArcSpan(lastPoint)) {
                this.minorArc = !this.minorArc;
            }
            // endAngle is assumed already current here. The sweep is then brought back to the
            // range that minorArc implies.
            this.startAngle = Math.Atan2(this.startPoint.GetY() - this.center.GetY(), this.startPoint.GetX() - this.center.GetX());
            this.sweepAngle = this.endAngle - this.startAngle;
            // correction
            if ((this.minorArc && Math.Abs(this.sweepAngle) > Math.PI) || (!this.minorArc && Math.Abs(this.sweepAngle) < Math.PI)) {
                this.sweepAngle = this.sweepAngle > 0.0 ? this.sweepAngle - 2.0 * Math.PI : this.sweepAngle + 2.0 * Math.PI;
            }
        }

        private void SetEnd(PointD point) {
            var lastPoint = this.endPoint;
            this.endPoint = point;
            // This mirrors SetStart, and startAngle is assumed to be current.
            if (this.IsInArcSpan(lastPoint)) {
                this.minorArc = !this.minorArc;
            }
            this.endAngle = Math.Atan2(this.endPoint.GetY() - this.center.GetY(), this.endPoint.GetX() - this.center.GetX());
            this.sweepAngle = this.endAngle - this.startAngle;
            // correction
            if ((this.minorArc && Math.Abs(this.sweepAngle) > Math.PI) || (!this.minorArc && Math.Abs(this.sweepAngle) < Math.PI)) {
                this.sweepAngle = this.sweepAngle > 0.0 ? this.sweepAngle - 2.0 * Math.PI : this.sweepAngle + 2.0 * Math.PI;
            }
        }
    }

}

namespace Hosting {
    using System;
    using App.Core;

    /// <summary>
    /// It describes common features of the path segments.
    /// </summary>
    public abstract class Segment {

        /// <summary>
        /// The delta used for tolerance comparisons.
        /// </summary>
        protected const double Tolerance = 1e-6;

        /// <summary>
        /// Return range boundaries.
        /// </summary>
        public abstract RectangleD Bounds();

        /// <summary>
        /// Return the start point.
        /// </summary>
        public abstract PointD StartPoint();

        /// <summary>
        /// Return the end point.
        /// </summary>
        public abstract PointD EndPoint();

        /// <summary>
        /// Return the length of the shape.
        /// </summary>
        public abstract double Length();

        /// <summary>
        /// Return the distance from the start of the shape to the point which
        /// is placed at the shortest distance from the specified point.
        /// </summary>
        public abstract double LengthTo(PointD p);

        /// <summary>
        /// Return a point located at the distance from the start.
        /// </summary>
        public abstract PointD PointAtLength(double distance);

        /// <summary>
        /// Return the unit tangent vector at the distance from the start.
        /// </summary>
        public abstract PointD TangentAtLength(double distance);

        /// <summary>
        /// Return True if the shape passes within the radius from the specified point.
        /// </summary>
        public abstract bool IsPointOn(PointD p, double radius);

        /// <summary>
        /// Return the unit normal vector at the distance from the start.
        /// </summary>
        public PointD NormalAtLength(double distance) {
            // The tangent is turned 90° counterclockwise in the math sense, (x, y) to (-y, x), so
            // the normal is zero wherever the tangent is zero.
            var v = this.TangentAtLength(distance);
            return new PointD(-v.GetY(), v.GetX());
        }

        /// <summary>
        /// Return True if the start point lies within the radius from the specified point.
        /// </summary>
        public bool IsNearStart(PointD p, double radius) {
            var c = this.StartPoint();
            var dx = p.GetX() - c.GetX();
            var dy = p.GetY() - c.GetY();
            // The tolerance is added to the squared radius rather than to the radius. This keeps
            // the comparison free of a square root.
            return dx * dx + dy * dy <= radius * radius + Tolerance;
        }

        /// <summary>
        /// Return True if the end point lies within the radius from the specified point.
        /// </summary>
        public bool IsNearEnd(PointD p, double radius) {
            var c = this.EndPoint();
            var dx = p.GetX() - c.GetX();
            var dy = p.GetY() - c.GetY();
            return dx * dx + dy * dy <= radius * radius + Tolerance;
        }
    }

}
