/*
 * Shape kinds a Path can hold; PathType selects which geometry fields apply.
 */
namespace paths.Models
{
    /// <summary>
    /// 图形的类型
    /// </summary>
    public enum DrawType
    {
        Arc,
        Circle,
        Ellipse,
        Rectangle,
        Line,
        Pen
    }
}
