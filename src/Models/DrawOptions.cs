/*
 * Tool choices; apart from none, each value matches a DrawType member by name.
 */
namespace paths.Models
{
    /// <summary>
    /// 绘图工具，none 为拖动画板
    /// </summary>
    public enum DrawOptions
    {
        none,
        Arc,
        Circle,
        Ellipse,
        Rectangle,
        Line,
        Pen
    }
}
