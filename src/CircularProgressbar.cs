/*
 * Draws a ring-shaped progress indicator on a WPF Canvas: a faint full background ring, a blue arc
 * that grows clockwise from the top with the percentage, and a percent label near the center.
 * addToCanvas stores the center, fixes the radius at 35, adds the ring, arc path and label, and
 * draws 0%. Later calls to circularProgress(percentDone) reuse that stored geometry and rebuild
 * the arc's data in place, so addToCanvas must run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace iTunesCleanup
{
    public class CircularProgressbar
    {
        public Path thePath = new Path();
        public Label lblPercent = new Label();

        private double _x;
        private double _y;
        private Canvas _theCanvas;
        private double _radius;

        /// <summary>
        /// Child order sets stacking, so the ring is added before the path and label and both draw
        /// on top of it.
        /// </summary>
        public void addToCanvas(ref Canvas canvas, double x, double y)
        {
            _theCanvas = canvas;
            _x = x; _y = y;
            _radius = 35;
            DrawBackgroundEllipse(x, y, _radius);
            canvas.Children.Add(thePath);
            canvas.Children.Add(lblPercent);
            circularProgress(x, y, _radius, 0);
        }

        public void initializeLabel()
        {
            lblPercent.FontFamily = new FontFamily("Segoe UI");
            lblPercent.Foreground = new SolidColorBrush(Color.FromArgb(180, 255, 255, 255));
            lblPercent.FontSize = 14;
        }

        /// <summary>
        /// Relies on the center and radius stored by addToCanvas; before that call they are all
        /// zero.
        /// </summary>
        public void circularProgress(double percentDone)
        {
            circularProgress(_x, _y, _radius, percentDone);
        }

        public void circularProgress(double x, double y, double radius,
                                     double percentDone)
        {
            Vector center = new Vector(x, y);

            // Clamps the input to 0..100 and maps it to degrees, e.g. 25 gives 90. Full progress
            // stops at 359.6 rather than 360 because DrawArc reduces 360 to 0, which would put
            // start and end at the same point and draw nothing.
            double end;
            if (percentDone < 0)
            {
                end = 0;
                percentDone = 0;
            }
            else if (percentDone >= 100)
            {
                end = 359.6;
                percentDone = 100;
            }
            else
                end = 360 * percentDone / 100;
            // Truncates, so 99.9 shows as 99%.
            int percent = (int)percentDone;
            lblPercent.Content = percent.ToString() + "%";
            // Wider text gets a larger left shift to stay roughly centered: 100 uses 22, 10 to 99
            // use 18, and 0 to 9 use 14.
            if (percent >= 100)
                lblPercent.SetValue(Canvas.LeftProperty, x - 22);
            else if (percent > 9)
                lblPercent.SetValue(Canvas.LeftProperty, x - 18);
            else
                lblPercent.SetValue(Canvas.LeftProperty, x - 14);
            lblPercent.SetValue(Canvas.TopProperty, y - 15);
            DrawArc(ref thePath, center, radius, degToRad(0), degToRad(end));

        }

        private void DrawBackgroundEllipse(double x, double y, double radius)
        {
            // WPF draws an Ellipse's stroke inside its bounds, so a radius of 35 becomes bounds of
            // radius 39, and the 8-wide stroke's centerline sits at 35, lining up with the arc.
            radius += 4;
            double diam = radius * 2;
            Ellipse ellipse = new Ellipse();
            ellipse.Width = diam;
            ellipse.Height = diam;
            ellipse.Stroke = new SolidColorBrush(Color.FromArgb(60, 173, 172, 162));
            ellipse.StrokeThickness = 8;
            _theCanvas.Children.Add(ellipse);
            ellipse.SetValue(Canvas.LeftProperty, x - radius);
            ellipse.SetValue(Canvas.TopProperty, y - radius);
        }

        private void DrawArc(ref Path arc_path, Vector center, double radius,
                            double start_angle, double end_angle)
        {
            // Angles are rotated back by a quarter turn so angle 0 is at the top; with screen y
            // pointing down, growing angles then move clockwise.
            double deg90 = Math.PI / 2.0;
            arc_path.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 205, 250));
            arc_path.StrokeThickness = 8;

            // Normalize angles to between 0 and 2 * PI - epsilon.
            const double two_PI = 2 * Math.PI;
            start_angle = (start_angle % two_PI + two_PI) % two_PI;
            end_angle = (end_angle % two_PI + two_PI) % two_PI;

            // Swap the angles if the end angle is the smaller one.
            if (end_angle < start_angle)
            {
                double temp = end_angle;
                end_angle = start_angle;
                start_angle = temp;
            }

            // See if we're drawing a large arc.
            double angle_extent = end_angle - start_angle;

            // Make the geometry.
            PathGeometry path_geometry = new PathGeometry();
            PathFigure path_figure = new PathFigure();
            ArcSegment arc_segment = new ArcSegment();
            // Needed for sweeps over half a turn, e.g. 75% is 270 degrees, or the arc would take
            // the short way between the endpoints.
            arc_segment.IsLargeArc = (angle_extent >= Math.PI);
            path_figure.StartPoint = new Point(
                center.X + radius * Math.Cos(start_angle - deg90),
                center.Y + radius * Math.Sin(start_angle - deg90));
            arc_segment.Point = new Point(
                center.X + radius * Math.Cos(end_angle - deg90),
                center.Y + radius * Math.Sin(end_angle - deg90));
            // Equal radii make the segment a circular arc on the same circle as its endpoints.
            arc_segment.Size = new Size(radius, radius);
            arc_segment.SweepDirection = SweepDirection.Clockwise;
            path_figure.Segments.Add(arc_segment);
            path_geometry.Figures.Add(path_figure);
            arc_path.Data = path_geometry;
        }

        private double degToRad(double degrees)
        {
            // E.g. 180 gives PI.
            return degrees * Math.PI / 180;
        }
    }
}
