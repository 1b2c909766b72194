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

        public bool IsActive { get; set; }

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
