/*
 * bUnit tests render the main layout around the index page and drive the board with pointer, click
 * and change events. Each test then checks the markup and the path lists passed to the script's
 * render call. Script interop runs in loose mode, and getSize returns a 1000 by 1000 window, so
 * board placement and size are fixed. xUnit builds a fresh instance per test, so shapes drawn in
 * one test never appear in another. Helpers pick a tool by its list text and replay press, move
 * and release with one pointer id.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using paths.Models;
using paths.Shared;
using Xunit;
using IndexPage = paths.Pages.Index;
using Path = paths.Models.Path;

namespace paths.Tests
{
    /// <summary>
    /// 布局和画板一起渲染，与路由的组合相同
    /// </summary>
    public class BoardTests : BunitContext
    {
        private readonly IRenderedComponent<MainLayout> _cut;

        public BoardTests()
        {
            // Loose mode lets calls without a setup, such as render and setReference, succeed with
            // default results while still being recorded in Invocations.
            JSInterop.Mode = JSRuntimeMode.Loose;
            // The fixed window size makes the expected board position (305,75) and export size
            // (390 by 850) stable.
            JSInterop.Setup<Rect>("getSize").SetResult(new Rect { Width = 1000, Height = 1000 });
            // The empty builder renders Index with no parameters inside the layout's Body slot.
            _cut = Render<MainLayout>(p => p.Add<IndexPage>(x => x.Body, _ => { }));
        }

        /// <summary>
        /// Queried afresh on every access, so each event and style check sees the current markup.
        /// </summary>
        private IElement Board => _cut.Find(".board");

        /// <summary>
        /// 最后一次交给 render 的路径列表
        /// </summary>
        private List<Path> Rendered => (List<Path>)JSInterop.Invocations["render"].Last().Arguments[0];

        /// <summary>
        /// Single fails the test when no list item, or more than one, has exactly that text.
        /// </summary>
        private void Tool(string name) => _cut.FindAll("li").Single(li => li.TextContent == name).Click();

        /// <summary>
        /// The same pointer id 1 is sent with every press, move and release.
        /// </summary>
        private void Press(double x, double y) => Board.PointerDown(new PointerEventArgs { OffsetX = x, OffsetY = y, PointerId = 1 });

        private void Move(double x, double y) => Board.PointerMove(new PointerEventArgs { OffsetX = x, OffsetY = y, PointerId = 1 });

        /// <summary>
        /// One move between press and release gives two-point tools their second point at (x1,y1);
        /// Rectangle from (10,20) to (40,60) yields width 30 and height 40.
        /// </summary>
        private void Draw(string tool, double x0, double y0, double x1, double y1)
        {
            Tool(tool);
            Press(x0, y0);
            Move(x1, y1);
            // Release sends no offsets, so the expected sizes in these tests come from the last
            // move alone.
            Board.PointerUp(new PointerEventArgs { PointerId = 1 });
        }

        /// <summary>
        /// Exact float equality works here because every expected coordinate is a whole number.
        /// </summary>
        private static void AssertPoint(Models.Point p, float x, float y)
        {
            Assert.Equal(x, p.X);
            Assert.Equal(y, p.Y);
        }

        [Fact]
        public void EachToolDrawsItsShape()
        {
            // The arc from (100,50) to (130,80) keeps three points: the press, a corner (130,50)
            // level with it, and the move point. Its radius of 30 equals the horizontal span.
            Draw("Arc", 100, 50, 130, 80);
            var arc = Rendered[0];
            Assert.Equal(DrawType.Arc, arc.PathType);
            Assert.Equal(3, arc.Points.Count);
            AssertPoint(arc.Points[1], 130, 50);
            AssertPoint(arc.Points[2], 130, 80);
            Assert.Equal(30, arc.Radius);

            // Circle radius is the press-to-move distance: spans 30 and 40 give sqrt(900+1600)=50.
            Draw("Circle", 100, 100, 130, 140);
            Assert.Equal(DrawType.Circle, Rendered[1].PathType);
            Assert.Equal(50, Rendered[1].Radius);

            // Ellipse radii are the x and y spans, 30 and 40, and its end angle is a full turn.
            Draw("Ellipse", 100, 100, 130, 140);
            var ellipse = Rendered[2];
            Assert.Equal((30f, 40f), (ellipse.RadiusX, ellipse.RadiusY));
            Assert.Equal(2 * MathF.PI, ellipse.EndAngle);

            Draw("Rectangle", 10, 20, 40, 60);
            Assert.Equal((30f, 40f), (Rendered[3].Width, Rendered[3].Height));

            Draw("Line", 0, 0, 30, 40);
            AssertPoint(Rendered[4].Points[1], 30, 40);

            // Pen is checked before any release: the stroke already reaches render while the
            // pointer is down, with one point per event, x values 5, 6, 8.
            Tool("Pen");
            Press(5, 5);
            Move(6, 7);
            Move(8, 9);
            Assert.Equal(DrawType.Pen, Rendered[5].PathType);
            Assert.Equal(new float[] { 5, 6, 8 }, Rendered[5].Points.Select(p => p.X));

            // Six shapes give six list entries in drawing order, so the second title is Circle.
            Assert.Equal(6, _cut.FindAll(".element").Count);
            Assert.Equal("Circle", _cut.FindAll(".element .title")[1].TextContent);
        }

        [Fact]
        public void DragMovesTheBoardAndAddsNoShape()
        {
            // Retries until the style holds the board position, which depends on the getSize
            // result.
            _cut.WaitForAssertion(() => Assert.Contains("left:305px;top:75px;", Board.GetAttribute("style")));
            // The drag tool switches the cursor. Moving from (10,10) to (30,25) shifts the board
            // by 20 and 15, from 305,75 to 325,90, and adds no path.
            Tool("拖动");
            Assert.Contains("cursor:move", Board.GetAttribute("style"));
            Press(10, 10);
            Move(30, 25);
            Assert.Contains("left:325px;top:90px;", Board.GetAttribute("style"));
            Assert.NotNull(_cut.Find(".empty_list"));
        }

        [Fact]
        public void RightClickDropsOnlyAnUnfinishedPress()
        {
            Draw("Line", 0, 0, 30, 40);
            // This press starts a shape with no move yet. The first right click must drop it but
            // keep the finished line; a second right click, with nothing pending, must keep the
            // line too.
            Press(50, 50);
            Board.ContextMenu();
            Assert.Single(_cut.FindAll(".element"));
            Board.ContextMenu();
            Assert.Single(_cut.FindAll(".element"));
        }

        [Fact]
        public void PickedColoursAndModeReachTheNextShape()
        {
            // Swatches are found by the start of their inline style, so each picked hex value must
            // be the first style entry.
            _cut.Find(".fillColor").Click();
            _cut.Find(".picker-body-color[style^='background-color:#133749']").Click();
            _cut.Find(".strokeColor").Click();
            _cut.Find(".picker-body-color[style^='background-color:#071c58']").Click();
            _cut.Find(".picker-header-close").Click();
            Assert.Empty(_cut.FindAll(".picker"));
            // The second mode button selects Fill and the first selects StrokeAndFill, as the
            // render-type asserts show.
            _cut.FindAll(".option .btn")[1].Click();
            Draw("Circle", 100, 100, 130, 140);
            Assert.Equal(("#133749", "#071c58", RenderType.Fill), (Rendered[0].FillColor, Rendered[0].StrokeColor, Rendered[0].RenderType));

            _cut.FindAll(".option .btn")[0].Click();
            Draw("Circle", 200, 100, 230, 140);
            Assert.Equal(RenderType.StrokeAndFill, Rendered[1].RenderType);
        }

        [Fact]
        public void ListSelectsOrdersAndDeletes()
        {
            Draw("Circle", 100, 100, 130, 140);
            Draw("Rectangle", 10, 20, 40, 60);

            // Clicking an entry activates it and shows that shape's editor: one radius field for a
            // circle, width and height for a rectangle. Clicking the active entry again deselects
            // it and hides the editor.
            _cut.FindAll(".element")[0].Click();
            Assert.Contains("active", _cut.FindAll(".element")[0].ClassName);
            Assert.Equal("半径", _cut.Find(".property .label").TextContent);
            _cut.FindAll(".element")[1].Click();
            Assert.Equal(new[] { "宽度", "高度" }, _cut.FindAll(".property .label").Select(l => l.TextContent));
            _cut.FindAll(".element")[1].Click();
            Assert.Empty(_cut.FindAll(".property"));

            // Each reorder must cause exactly one render call, so the count is taken before the
            // two moves.
            var renders = JSInterop.Invocations["render"].Count;
            // Up on the second entry and down on the first each swap the pair, so the original
            // order returns.
            _cut.FindAll(".element .up")[1].Click();
            Assert.Equal(new[] { "Rectangle", "Circle" }, _cut.FindAll(".element .title").Select(t => t.TextContent));
            _cut.FindAll(".element .down")[0].Click();
            Assert.Equal(new[] { "Circle", "Rectangle" }, _cut.FindAll(".element .title").Select(t => t.TextContent));
            Assert.Equal(renders + 2, JSInterop.Invocations["render"].Count);

            // Deleting the first entry removes Circle from both the list and the paths sent to
            // render.
            _cut.FindAll(".element .close")[0].Click();
            Assert.Equal("Rectangle", _cut.Find(".element .title").TextContent);
            Assert.Equal(DrawType.Rectangle, Rendered.Single().PathType);
        }

        [Fact]
        public void PickedShapeDragsAndAPressOutsideStartsANewOne()
        {
            Draw("Circle", 100, 100, 130, 140);
            _cut.Find(".element").Click();
            // With the circle selected, a press at (110,110) inside its box drags it. Moving by
            // (20,15) shifts the centre from (100,100) to (120,115) and the box from (50,50) to
            // (70,65), with no new entry.
            Press(110, 110);
            Move(130, 125);
            AssertPoint(Rendered[0].Points[0], 120, 115);
            Assert.Equal((70f, 65f), (Rendered[0].BoundaryX, Rendered[0].BoundaryY));
            Assert.Single(_cut.FindAll(".element"));

            Board.PointerUp(new PointerEventArgs { PointerId = 1 });
            // After release, (300,300) lies outside the moved box, which spans 70 to 170, so this
            // press starts a second shape.
            Press(300, 300);
            Assert.Equal(2, _cut.FindAll(".element").Count);
        }

        [Fact]
        public void ActiveBoxFollowsEachShapeAndTheEditor()
        {
            Draw("Ellipse", 100, 100, 130, 140);
            Draw("Rectangle", 10, 20, 40, 60);
            Draw("Line", 0, 40, 30, 0);
            // The ellipse centred at (100,100) with radii 30 and 40 gives (70,60,60,80), and the
            // rectangle keeps its corner and size. The line from (0,40) to (30,0) is bounded by
            // its min and max, giving (0,0,30,40).
            var expected = new[] { (70f, 60f, 60f, 80f), (10f, 20f, 30f, 40f), (0f, 0f, 30f, 40f) };
            for (var i = 0; i < expected.Length; i++)
            {
                _cut.FindAll(".element")[i].Click();
                var p = Rendered[i];
                Assert.Equal(expected[i], (p.BoundaryX, p.BoundaryY, p.BoundaryWidth, p.BoundaryHeight));
            }

            _cut.FindAll(".element")[1].Click();
            // A new width confirmed with the footer button must refresh the active box, so
            // BoundaryWidth becomes 50.
            _cut.Find("input[placeholder='宽度']").Change("50");
            _cut.Find(".foot .btn").Click();
            Assert.Equal(50f, Rendered[1].BoundaryWidth);
        }

        /// <summary>
        /// 脚本经 setReference 得到的引用调用 ExportSVG
        /// </summary>
        private string ExportSvg() =>
            ((Microsoft.JSInterop.DotNetObjectReference<IndexPage>)JSInterop.Invocations["setReference"].Single().Arguments[0]).Value.ExportSVG();

        [Fact]
        public void ExportedSvgHoldsTheShapesAtTheBoardSize()
        {
            // Fill mode makes the circle export with stroke none, while the line exports with fill
            // none. The svg size 390 by 850 is the board size expected for the fixed window.
            _cut.FindAll(".option .btn")[1].Click();
            Draw("Circle", 100, 100, 130, 140);
            Draw("Line", 0, 0, 30, 40);
            var svg = ExportSvg();
            Assert.StartsWith("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"390\" height=\"850\">", svg);
            Assert.Contains("<circle cx=\"100\" cy=\"100\" r=\"50\" fill=\"#eb3c36\" stroke=\"none\" stroke-width=\"2\" />" +
                "<polyline points=\"0,0 30,40\" fill=\"none\" stroke=\"#010101\" stroke-width=\"2\" /></svg>", svg);
        }

        [Fact]
        public void ExportedArcAndEllipseFollowCanvasGeometry()
        {
            Draw("Arc", 100, 50, 130, 80);
            Draw("Ellipse", 100, 100, 130, 140);
            _cut.FindAll(".element")[0].Click();
            // With radius 10, the arc goes from the press (100,50) straight to (120,50), then
            // bends 10 units to (130,60).
            _cut.Find("input[placeholder='半径']").Change("10");
            _cut.FindAll(".element")[1].Click();
            // Angle 0 and end angle π turn the ellipse into two half arcs: (130,100) through
            // (100,140) to (70,100), with y growing downward as on a canvas.
            _cut.Find("input[placeholder='角度']").Change("0");
            _cut.Find("input[placeholder='结束角度']").Change("3.1415927");
            var svg = ExportSvg();
            Assert.Contains("<path d=\"M 100 50 L 120 50 A 10 10 0 0 1 130 60\"", svg);
            Assert.Contains("<path d=\"M 130 100 A 30 40 0 0 1 100 140 A 30 40 0 0 1 70 100\"", svg);
        }

        [Fact]
        public void BoardSizeAndImageFormsReachTheBoard()
        {
            // The size form applies on change alone: width 500 and height 600 reach the board
            // style without a confirm click.
            _cut.FindAll(".top-row-link").Single(l => l.TextContent == "画布大小").Click();
            _cut.Find("input[placeholder='宽']").Change("500");
            _cut.Find("input[placeholder='高']").Change("600");
            Assert.Contains("width:500px;height:600px;", Board.GetAttribute("style"));

            _cut.FindAll(".top-row-link").Single(l => l.TextContent == "打开图片").Click();
            // The entered url becomes the canvas background style verbatim.
            _cut.Find("input[placeholder='输入一个url']").Change("images/pen.png");
            Assert.Equal("background:url('images/pen.png')", _cut.Find("canvas").GetAttribute("style"));
        }
    }
}
