/*
 * Holds one drawn shape: its kind, anchor points, colours, render mode and the sizes each kind
 * uses (radius, radii, angles, width, height). Setting IsActive to true fills the four Boundary
 * fields with the shape's bounding box. The box is taken at that moment and is recomputed only
 * when IsActive is set to true again. Later edits to Points or sizes leave it stale until then.
 */
namespace paths.Models
{
    /// <summary>
    /// 绘图路径
    /// </summary>
    public class Path
    {
        public DrawType PathType { get; set; }

        public List<Point> Points { get; set; } = new();

        public long PointerId { get; set; }

        public string FillColor { get; set; }

        public string StrokeColor { get; set; }

        public RenderType RenderType { get; set; }

        private bool _isActive;

        /// <summary>
        /// 设为活动时按图形计算边框，用于拖动图形
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                // Deactivating a path, or activating one with no points, leaves the previous
                // boundary values untouched.
                if (!value || Points.Count <= 0)
                {
                    return;
                }

                var first = Points[0];
                // The min values feed only the default arm for Arc, Line and Pen, which bound all
                // points; a line from (0,40) to (30,0) gives box 0,0,30,40. Circle and Ellipse
                // centre on Points[0], so a radius-50 circle at (100,100) gives 50,50,100,100, and
                // Rectangle starts its box at Points[0].
                var minX = Points.Min(p => p.X);
                var minY = Points.Min(p => p.Y);
                (BoundaryX, BoundaryY, BoundaryWidth, BoundaryHeight) = PathType switch
                {
                    DrawType.Circle => (first.X - Radius, first.Y - Radius, 2 * Radius, 2 * Radius),
                    DrawType.Ellipse => (first.X - RadiusX, first.Y - RadiusY, 2 * RadiusX, 2 * RadiusY),
                    DrawType.Rectangle => (first.X, first.Y, Width, Height),
                    _ => (minX, minY, Points.Max(p => p.X) - minX, Points.Max(p => p.Y) - minY)
                };
            }
        }

        public float Radius { get; set; }

        public float RadiusX { get; set; }

        public float RadiusY { get; set; }

        public float Rotation { get; set; }

        public float StartAngle { get; set; }

        public float EndAngle { get; set; }

        public bool AntiClockWise { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float BoundaryX { get; set; }

        public float BoundaryY { get; set; }

        public float BoundaryWidth { get; set; }

        public float BoundaryHeight { get; set; }
    }
}
