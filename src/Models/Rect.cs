namespace paths.Models
{
    /// <summary>
    /// 视窗大小，由脚本的 getSize 返回
    /// </summary>
    public class Rect
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}
