/*
 * Lets the user draw arcs, circles, ellipses, rectangles, lines and freehand pen strokes on a
 * board with pointer events, and keeps them as Path objects in a list that a script function
 * "render" redraws after each change. Pointer down either starts a board drag (when no draw option
 * is chosen), starts moving the active path when pressed inside its boundary, or adds a new path.
 * Pointer move then shifts the board, shifts the active path, or grows the path tied to that
 * pointer id. Pointer up clears both flags. On first render a .NET reference goes to script, so
 * script can call Initial to centre the board and ExportSVG to turn the list, in list order, into
 * SVG markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using paths.Models;
using Path = paths.Models.Path;
using static System.FormattableString;

namespace paths.Pages
{
    [Route("/")]
    public partial class Index : IDisposable
    {
        /// <summary>
        /// Set from the script-reported window height in Initial.
        /// </summary>
        private int _windowHeight;
        /// <summary>
        /// _boardX and _boardY are the board offset: Initial centres it, and dragging with no draw
        /// option shifts it.
        /// </summary>
        private int _boardX;
        private int _boardY;
        /// <summary>
        /// _startX and _startY hold the reference pointer position that deltas are measured from.
        /// They are set on pointer down, and the active-path move resets them after each step, so
        /// each event adds only its own delta.
        /// </summary>
        private double _startX;
        private double _startY;
        /// <summary>
        /// True only between a pointer down and up made while _drawOptions is none.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// True between a pointer down and up made while a draw option is set; it gates both moving
        /// the active path and growing new paths.
        /// </summary>
        private bool _isMoving;
        /// <summary>
        /// Created on first render and handed to script; Dispose releases it, which is null-safe if
        /// the page never rendered.
        /// </summary>
        private DotNetObjectReference<Index> dotReference;

        /// <summary>
        /// 宽
        /// </summary>
        private int width = 390;

        /// <summary>
        /// 高
        /// </summary>
        private int height = 850;

        #region 页面参数

        /// <summary>
        /// Every call to the script functions setReference, getSize and render goes through this
        /// runtime.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }

        /// <summary>
        /// Copied into each new path at pointer down, so later changes do not recolour existing
        /// paths.
        /// </summary>
        [CascadingParameter(Name = "fillColor")]
        string _fillColor { get; set; } = "#00000000";

        [CascadingParameter(Name = "strokeColor")]
        string _strokeColor { get; set; } = "#000000";

        /// <summary>
        /// Read on pointer down to choose drag or draw, and on each move to pick the shape rule;
        /// the move switch uses the current option, not the path's own type.
        /// </summary>
        [CascadingParameter(Name = "drawOptions")]
        DrawOptions _drawOptions { get; set; }

        /// <summary>
        /// A value of 1 gives new paths StrokeAndFill; any other value gives Fill.
        /// </summary>
        [CascadingParameter(Name = "drawMode")]
        int _drawMode { get; set; }

        /// <summary>
        /// 活动框
        /// </summary>
        Path ActivePath { get; set; }

        /// <summary>
        /// 边框大小
        /// </summary>
        [CascadingParameter(Name = "boardSize")]
        public bool BoardSize { get; set; }

        /// <summary>
        /// 背景图处理
        /// </summary>
        [CascadingParameter(Name = "imageEnabled")]
        bool ImageEnable { get; set; }

        /// <summary>
        /// 图片链接
        /// </summary>
        string imageUrl { get; set; } = "";

        /// <summary>
        ///  绘制路径列表
        /// </summary>
        private List<Path> _paths = new();

        #endregion

        #region 方法

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="firstRender"></param>
        /// <returns></returns>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            // The reference and centring are set up once; later renders only call the base.
            if (firstRender)
            {
                dotReference = DotNetObjectReference.Create(this);
                // Not awaited, so Initial may start before script has stored the reference.
                JS.InvokeVoidAsync("setReference", dotReference);
                Initial();
            }

            // Passing firstRender on keeps the base class behaviour.
            return base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// 离开页面时释放交给脚本的引用
        /// </summary>
        public void Dispose() => dotReference?.Dispose();

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="e"></param>
        private async void OnPointerMove(PointerEventArgs e)
        {
            // 不进行绘图，则进行编辑模式，对画板进行拖拽
            if (_drawOptions == DrawOptions.none && _isDragging)
            {
                // 移动画板
                _boardX += (int)(e.OffsetX - _startX);
                _boardY += (int)(e.OffsetY - _startY);
                return;
            }

            // Set only by a pointer down made with a draw option; without it, moves without a
            // pressed pointer do nothing.
            if (_isMoving)
            {
                // 定义一个移动模式，查看是否在图形上，如果是，则进行图形内的移动
                var active = _paths.Where(x => x.IsActive).FirstOrDefault();
                // The hit test uses strict inequalities on the active path's boundary, so a
                // pointer exactly on an edge counts as outside and falls into the drawing branch.
                if (null != active && active.BoundaryX < e.OffsetX && active.BoundaryX + active.BoundaryWidth > e.OffsetX && active.BoundaryY < e.OffsetY &&
                    active.BoundaryY + active.BoundaryHeight > e.OffsetY)
                {
                    // 移动图像
                    if (active.Points.Count <= 0)
                    {
                        // A path with no points has nothing to shift.
                        return;
                    }

                    // Arcs shift points 1 and 2, pen strokes shift every point after the first,
                    // and lines shift point 1; all types shift point 0 and BoundaryX/Y below, so
                    // circles, ellipses and rectangles move by their first point only. For
                    // example, from start (100,100) to pointer (105,98) each point gains (5,-2).
                    if (active.PathType == DrawType.Arc)
                    {
                        active.Points[1].X += (float)(e.OffsetX - _startX);
                        active.Points[1].Y += (float)(e.OffsetY - _startY);
                        active.Points[2].X += (float)(e.OffsetX - _startX);
                        active.Points[2].Y += (float)(e.OffsetY - _startY);
                    }
                    else if (active.PathType == DrawType.Pen)
                    {
                        for (var i = 1; i < active.Points.Count; i++)
                        {
                            active.Points[i].X += (float)(e.OffsetX - _startX);
                            active.Points[i].Y += (float)(e.OffsetY - _startY);
                        }
                    }
                    else if (active.PathType == DrawType.Line)
                    {
                        active.Points[1].X += (float)(e.OffsetX - _startX);
                        active.Points[1].Y += (float)(e.OffsetY - _startY);
                    }

                    active.Points[0].X += (float)(e.OffsetX - _startX);
                    active.Points[0].Y += (float)(e.OffsetY - _startY);
                    active.BoundaryX += (float)(e.OffsetX - _startX);
                    active.BoundaryY += (float)(e.OffsetY - _startY);
                    // Resetting the start makes the next event add only its own delta instead of
                    // the total since pointer down.
                    _startX = e.OffsetX;
                    _startY = e.OffsetY;

                    await JS.InvokeVoidAsync("render", _paths);
                }
                else
                {
                    // 获取当前图形
                    var currPath = _paths.Where(x => x.PointerId == e.PointerId).LastOrDefault();
                    // The newest path created by this pointer id is the one being drawn; a move
                    // from a pointer that never pressed finds nothing.
                    if (currPath == null)
                    {
                        return;
                    }

                    switch (_drawOptions)
                    {
                        // Point 0 is the press, point 1 sits at the pointer X on the press Y, and
                        // point 2 is the pointer, so point 1 is a corner and the radius is the
                        // vertical distance. Start (10,20) and pointer (50,60) give points
                        // (10,20), (50,20), (50,60) and radius 40.
                        case DrawOptions.Arc:
                        {
                            if (currPath.Points.Count < 1)
                                return;

                            if (currPath.Points.Count == 2)
                            {
                                currPath.Points[1].X = (float)e.OffsetX;
                                currPath.Points.Add(new Models.Point() { X = (float)e.OffsetX, Y = (float)e.OffsetY });
                            }
                            else if (currPath.Points.Count == 1)
                            {
                                currPath.Points.Add(new Models.Point() { X = (float)e.OffsetX, Y = currPath.Points[0].Y });
                                currPath.Points.Add(new Models.Point() { X = (float)e.OffsetX, Y = (float)e.OffsetY });
                            }
                            else if (currPath.Points.Count == 3)
                            {
                                // 移动最后一个
                                currPath.Points[1].X = (float)e.OffsetX;
                                currPath.Points[2].X = (float)e.OffsetX;
                                currPath.Points[2].Y = (float)e.OffsetY;
                            }

                            // 计算调整
                            currPath.Radius = (float)Math.Sqrt(Math.Pow(currPath.Points[1].X - currPath.Points[2].X, 2) +
                                                               Math.Pow(currPath.Points[1].Y - currPath.Points[2].Y, 2));
                        }

                            break;
                        // Point 0 is the centre; the radius is the distance to the pointer, so
                        // press (0,0) and pointer (3,4) give radius 5.
                        case DrawOptions.Circle:
                        {
                            // 计算
                            currPath.Radius = (float)Math.Sqrt(Math.Pow(e.OffsetX - currPath.Points[0].X, 2) +
                                                               Math.Pow(e.OffsetY - currPath.Points[0].Y, 2));
                        }
                            break;
                        // Point 0 is the centre and the radii are the absolute offsets on each
                        // axis. Rotation, start and end angles are fixed here, and EndAngle 2π
                        // makes a full turn that EllipseData draws in two halves.
                        case DrawOptions.Ellipse:
                        {
                            currPath.RadiusX = (float)Math.Abs(e.OffsetX - currPath.Points[0].X);
                            currPath.RadiusY = (float)Math.Abs(e.OffsetY - currPath.Points[0].Y);
                            currPath.Rotation = 50;
                            currPath.StartAngle = 0;
                            currPath.EndAngle = 2 * MathF.PI;
                            currPath.AntiClockWise = false;

                            // 保存控制点
                            if (currPath.Points.Count <= 1)
                            {
                                currPath.Points.Add(new Models.Point()
                                {
                                    X = (float)e.OffsetX,
                                    Y = (float)e.OffsetY
                                });
                            }
                            else
                            {
                                currPath.Points[1].X = (float)e.OffsetX;
                                currPath.Points[1].Y = (float)e.OffsetY;
                            }
                        }

                            break;
                        case DrawOptions.Line:
                        {
                            if (currPath.Points.Count == 0)
                            {
                                return;
                            }

                            // The first move adds the end point; later moves drag it.
                            if (currPath.Points.Count == 1)
                            {
                                currPath.Points.Add(new Models.Point()
                                {
                                    X = (float)e.OffsetX,
                                    Y = (float)e.OffsetY
                                });
                            }
                            else if (currPath.Points.Count == 2)
                            {
                                currPath.Points[1].X = (float)e.OffsetX;
                                currPath.Points[1].Y = (float)e.OffsetY;
                            }
                        }
                            break;
                        // Every move event appends a point, so stroke density follows the event
                        // rate.
                        case DrawOptions.Pen:
                        {
                            // 把当前的坐标保存
                            currPath.Points.Add(new Models.Point()
                            {
                                X = (float)e.OffsetX,
                                Y = (float)e.OffsetY
                            });
                        }
                            break;
                        case DrawOptions.Rectangle:
                        {
                            // Point 0 stays the corner that ExportSVG uses as x and y; width and
                            // height are absolute sizes, so dragging up or left still gives
                            // positive values.
                            currPath.Width = (float)Math.Abs(e.OffsetX - currPath.Points[0].X);
                            currPath.Height = (float)Math.Abs(e.OffsetY - currPath.Points[0].Y);

                            if (currPath.Points.Count == 0)
                            {
                                return;
                            }

                            if (currPath.Points.Count == 1)
                            {
                                currPath.Points.Add(new Models.Point()
                                {
                                    X = (float)e.OffsetX,
                                    Y = (float)e.OffsetY
                                });
                            }
                            else if (currPath.Points.Count == 2)
                            {
                                currPath.Points[1].X = (float)e.OffsetX;
                                currPath.Points[1].Y = (float)e.OffsetY;
                            }
                        }
                            break;

                        default:
                            break;
                    }

                    // 移除掉没有设置完毕的路径
                    var _removepaths = new List<Path>();
                    // Any line still holding only its press point is dropped. The line being drawn
                    // gains its second point above, before this check, so only lines left
                    // unfinished by other pointers are removed.
                    for (var i = 0; i < _paths.Count; i++)
                    {
                        if (_paths[i].PathType == DrawType.Line && _paths[i].Points.Count < 2)
                        {
                            _removepaths.Add(_paths[i]);
                        }
                    }

                    // Removal happens after the scan so the indexed loop above never sees the list
                    // shrink.
                    for (var i = 0; i < _removepaths.Count; i++)
                    {
                        _paths.Remove(_removepaths[i]);
                    }

                    await JS.InvokeVoidAsync("render", _paths);
                }
            }
        }

        /// <summary>
        /// Chooses between board drag, moving the active path and starting a new path.
        /// </summary>
        private void OnPointerDown(PointerEventArgs e)
        {
            // 如果绘图模式为空，则进行编辑模式
            if (_drawOptions == DrawOptions.none)
            {
                _isDragging = true;
                _startX = e.OffsetX;
                _startY = e.OffsetY;
            }
            else
            {
                _isMoving = true;

                // Only the first active path is tested; SetStatus keeps at most one path active.
                var p = _paths.Where(x => x.IsActive).FirstOrDefault();
                if (null != p && p.BoundaryX < e.OffsetX && p.BoundaryX + p.BoundaryWidth > e.OffsetX && p.BoundaryY < e.OffsetY &&
                    p.BoundaryY + p.BoundaryHeight > e.OffsetY)
                {
                    // 记录一下开始位置
                    _startX = e.OffsetX;
                    _startY = e.OffsetY;
                    // Returning here stops a press inside the active path from also starting a new
                    // path.
                    return;
                }

                // 开始一个拖动位置
                _paths.Add(new Path()
                {
                    PathType = (_drawOptions switch
                    {
                        DrawOptions.Arc => DrawType.Arc,
                        DrawOptions.Circle => DrawType.Circle,
                        DrawOptions.Ellipse => DrawType.Ellipse,
                        DrawOptions.Rectangle => DrawType.Rectangle,
                        DrawOptions.Line => DrawType.Line,
                        DrawOptions.Pen => DrawType.Pen,
                        _ => DrawType.Pen
                    }),
                    Points = new List<Models.Point>()
                    {
                        new Models.Point()
                        {
                            // Every new path starts with exactly one point, at the press position.
                            X = (float)e.OffsetX,
                            Y = (float)e.OffsetY,
                        }
                    },
                    PointerId = e.PointerId,
                    FillColor = _fillColor,
                    StrokeColor = _strokeColor,
                    RenderType = (_drawMode == 1 ? RenderType.StrokeAndFill : RenderType.Fill)
                });
            }
        }

        /// <summary>
        /// Clearing both flags ends the drag or draw; the paths keep their points.
        /// </summary>
        private void OnPointerUp(PointerEventArgs e)
        {
            _isDragging = false;
            _isMoving = false;
        }

        /// <summary>
        /// Only the last path is checked. It is removed when it has one point or none, which drops
        /// a press that was never extended.
        /// </summary>
        private void OnContextMenu(MouseEventArgs e)
        {
            if (_paths.Count > 0)
            {
                if (_paths[_paths.Count - 1].Points.Count <= 1)
                {
                    _paths.RemoveAt(_paths.Count - 1);
                }
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 初始化画板，让大小居中
        /// </summary>
        /// <returns></returns>
        [JSInvokable("Initial")]
        public async void Initial()
        {
            // getSize must return a Rect. Centring uses integer halves: a 1000 by 900 window with
            // the 390 by 850 board gives offsets 305 and 25, and the offsets go negative if the
            // window is smaller than the board.
            var rect = await JS.InvokeAsync<Rect>("getSize");
            _windowHeight = rect.Height; // 初始化视窗大小
            _boardX = (rect.Width - width) / 2; // 让画板居中
            _boardY = (rect.Height - height) / 2; // 让画板居中
            // The method runs asynchronously and may be called from script, so the re-render is
            // requested explicitly.
            StateHasChanged();
        }

        /// <summary>
        /// 获取画笔的图像
        /// </summary>
        /// <param name="drawType"></param>
        /// <returns></returns>
        private static string GetImage(DrawType drawType) => drawType switch
        {
            DrawType.Arc => "arc",
            DrawType.Circle => "circle",
            DrawType.Ellipse => "ellipse",
            DrawType.Line => "line",
            DrawType.Pen => "pen",
            DrawType.Rectangle => "rectangle",
            _ => "arc",
        };


        /// <summary>
        /// 上移指定的绘图内容
        /// </summary>
        /// <param name="i"></param>
        private void OrderUp(int i)
        {
            // Index 0 has no earlier neighbour. In ExportSVG, later list entries are drawn over
            // earlier ones.
            if (i == 0)
            {
                return;
            }

            // 上移到上一个
            (_paths[i], _paths[i - 1]) = (_paths[i - 1], _paths[i]);
            // The render call is not awaited.
            JS.InvokeVoidAsync("render", _paths);
        }

        /// <summary>
        /// 下移指定的绘图内容
        /// </summary>
        /// <param name="i"></param>
        private void OrderDown(int i)
        {
            // The last index has no later neighbour.
            if (i >= _paths.Count - 1)
            {
                return;
            }

            (_paths[i + 1], _paths[i]) = (_paths[i], _paths[i + 1]);
            JS.InvokeVoidAsync("render", _paths);
        }

        /// <summary>
        /// 删除指定的绘图内容
        /// </summary>
        /// <param name="i"></param>
        private async void Delete(int i)
        {
            // Indices at or past the end are ignored.
            if (i >= _paths.Count)
            {
                return;
            }

            var path = _paths[i];
            if (null == path)
            {
                return;
            }

            // Removes the first list entry equal to this path.
            _paths.Remove(path);
            await JS.InvokeVoidAsync("render", _paths);
        }

        /// <summary>
        /// 设置绘图内容的状态
        /// </summary>
        /// <param name="ind"></param>
        private async void SetStatus(int ind)
        {
            // Out-of-range indices are ignored.
            if (ind < 0 || ind >= _paths.Count)
            {
                return;
            }

            // 如果活动，则暂停，如果暂停，则活动
            if (_paths[ind].IsActive)
            {
                // Clicking the active path deselects it, and with no active path nothing can be
                // moved.
                _paths[ind].IsActive = false;
                // 没有活动的话，则是None模式
                ActivePath = null;
            }
            else
            {
                // 切换所有状态
                for (var i = 0; i < _paths.Count; i++)
                {
                    // Every other path is deactivated, which keeps the single-active rule that the
                    // hit tests rely on.
                    _paths[i].IsActive = (ind == i);

                    if (_paths[i].IsActive)
                    {
                        // Selecting a path also clears the BoardSize and ImageEnable flags.
                        ActivePath = _paths[i];
                        // 关闭其他设置框
                        BoardSize = false;
                        ImageEnable = false;
                    }
                }
            }

            await JS.InvokeVoidAsync("render", _paths);
        }

        /// <summary>
        /// 更新画板
        /// </summary>
        private async void UpdateValue()
        {
            // ActivePath must already be set by SetStatus or this throws; after both lines the
            // path is still active.
            ActivePath.IsActive = false;
            ActivePath.IsActive = true;
            await JS.InvokeVoidAsync("render", _paths);
        }

        /// <summary>
        /// 导出SVG，由脚本调用，按列表顺序返回画板上的图形
        /// </summary>
        /// <returns></returns>
        [JSInvokable("ExportSVG")]
        public string ExportSVG()
        {
            // Arcs need at least three points because ArcData reads Points[2]; every other type
            // needs at least one because Points[0] is read.
            var shapes = _paths.Where(p => p.Points.Count > (p.PathType == DrawType.Arc ? 2 : 0)).Select(p =>
            {
                var first = p.Points[0];
                // 直线和画笔不围成区域，只描边
                var paint = p.PathType == DrawType.Line || p.PathType == DrawType.Pen
                    ? $"fill=\"none\" stroke=\"{p.StrokeColor}\""
                    : $"fill=\"{p.FillColor}\" stroke=\"{(p.RenderType == RenderType.StrokeAndFill ? p.StrokeColor : "none")}\"";
                // Invariant keeps '.' as the decimal separator whatever the culture. ArcData and
                // EllipseData format their own numbers the same way, and lines and pen strokes
                // become a polyline of all their points.
                var shape = p.PathType switch
                {
                    DrawType.Arc => $"<path d=\"{ArcData(p)}\"",
                    DrawType.Circle => Invariant($"<circle cx=\"{first.X}\" cy=\"{first.Y}\" r=\"{p.Radius}\""),
                    DrawType.Ellipse => $"<path d=\"{EllipseData(p)}\"",
                    DrawType.Rectangle => Invariant($"<rect x=\"{first.X}\" y=\"{first.Y}\" width=\"{p.Width}\" height=\"{p.Height}\""),
                    _ => $"<polyline points=\"{string.Join(" ", p.Points.Select(x => Invariant($"{x.X},{x.Y}")))}\""
                };
                // Every shape gets the same stroke width of 2.
                return $"{shape} {paint} stroke-width=\"2\" />";
            });
            // The root takes the board's width and height, and the shapes follow in list order.
            return $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{width}\" height=\"{height}\">{string.Concat(shapes)}</svg>";
        }

        /// <summary>
        /// 与 canvas arcTo 相同：从点0直线到第一个切点，再以半径画圆弧到第二个切点
        /// </summary>
        private static string ArcData(Path p)
        {
            // Vectors run from the corner point 1 toward point 0 and toward point 2. Their cross
            // product is zero when the three points are collinear.
            var (p0, p1, p2) = (p.Points[0], p.Points[1], p.Points[2]);
            var (ax, ay, bx, by) = (p0.X - p1.X, p0.Y - p1.Y, p2.X - p1.X, p2.Y - p1.Y);
            var cross = ax * by - ay * bx;
            // 三点共线或半径为 0 时只画到点1
            if (cross == 0 || p.Radius == 0)
            {
                return Invariant($"M {p0.X} {p0.Y} L {p1.X} {p1.Y}");
            }

            // The cosine of the corner angle comes from the dot product over both lengths.
            var (la, lb) = (Math.Sqrt(ax * ax + ay * ay), Math.Sqrt(bx * bx + by * by));
            var cos = (ax * bx + ay * by) / (la * lb);
            // 切点到点1的距离 r / tan(夹角 / 2)
            var d = p.Radius * Math.Sqrt((1 + cos) / (1 - cos));
            // Points (0,0), (10,0), (10,10) with radius 5 give cross -100 and d 5, so the output
            // is M 0 0 L 5 0 A 5 5 0 0 1 10 5. A negative cross sets the sweep flag to 1, and
            // tangent points are rounded to two decimals.
            return Invariant($"M {p0.X} {p0.Y} L {p1.X + ax / la * d:0.##} {p1.Y + ay / la * d:0.##} A {p.Radius} {p.Radius} 0 0 {(cross < 0 ? 1 : 0)} {p1.X + bx / lb * d:0.##} {p1.Y + by / lb * d:0.##}");
        }

        /// <summary>
        /// 与 canvas ellipse 相同的旋转和起止角度，分成两段圆弧
        /// </summary>
        private static string EllipseData(Path p)
        {
            // Turns of 2π or more become one full turn. Smaller turns are wrapped into the range 0
            // to 2π, so a negative turn such as -π/2 becomes 3π/2.
            var turn = p.AntiClockWise ? p.StartAngle - p.EndAngle : p.EndAngle - p.StartAngle;
            var sweep = turn >= 2 * Math.PI ? 2 * Math.PI : (turn % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
            // Three points mark the start, the halfway angle and the end. Two half arcs are used
            // because an SVG arc whose start and end coincide is not drawn.
            var points = new[] { 0, 1, 2 }.Select(k =>
            {
                var angle = p.StartAngle + (p.AntiClockWise ? -1 : 1) * sweep * k / 2;
                var (x, y) = (p.RadiusX * Math.Cos(angle), p.RadiusY * Math.Sin(angle));
                // Each point on the unrotated ellipse is rotated by Rotation, in radians, about
                // the centre point 0.
                return Invariant($"{p.Points[0].X + x * Math.Cos(p.Rotation) - y * Math.Sin(p.Rotation):0.##} {p.Points[0].Y + x * Math.Sin(p.Rotation) + y * Math.Cos(p.Rotation):0.##}");
            }).ToList();
            // SVG expects degrees. Each half spans at most π, so the large-arc flag stays 0, and
            // the sweep flag is 1 unless the ellipse runs anticlockwise.
            var arc = Invariant($" A {p.RadiusX} {p.RadiusY} {p.Rotation * 180 / Math.PI:0.##} 0 {(p.AntiClockWise ? 0 : 1)} ");
            return $"M {points[0]}{arc}{points[1]}{arc}{points[2]}";
        }

        #endregion
    }
}
