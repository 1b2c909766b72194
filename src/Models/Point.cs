/*
 * Mutable two-dimensional float coordinate used for path vertices and shape anchors.
 */
namespace paths.Models
{
    /// <summary>
    /// 坐标点
    /// </summary>
    public class Point
    {
        public float X { get; set; }

        public float Y { get; set; }
    }
}
