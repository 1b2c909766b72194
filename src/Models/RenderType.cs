namespace paths.Models
{
    /// <summary>
    /// 绘制方式
    /// </summary>
    public enum RenderType
    {
        StrokeAndFill,
        Fill
    }
}
