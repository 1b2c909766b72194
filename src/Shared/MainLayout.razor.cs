/*
 * Builds the drawing app's page shell by hand with RenderTreeBuilder: a sidebar with fill and
 * stroke swatches, two mode buttons and a list of draw tools, a top row of actions, and a content
 * area where the routed page renders. Event handlers only change private fields, and Blazor
 * re-renders the component after each event callback, so BuildRenderTree turns those fields into
 * CSS classes, inline styles and cascaded values. The chosen tool, both colors, the mode and two
 * toggle flags reach the page through nested named CascadingValue components made by Cascade. A
 * floating color picker, placed where its swatch was clicked, writes the picked color into the
 * fill or stroke color and shows an opacity percentage that a drag changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using paths.Models;
using System;
using System.Collections.Generic;

namespace paths.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// Tool cascaded to the page as "drawOptions"; it starts as Arc, so that list item is
        /// highlighted on the first render.
        /// </summary>
        private DrawOptions _drawOptions { get; set; } = DrawOptions.Arc;
        /// <summary>
        /// 1 or 2, set by the two mode buttons; it picks which of them gets the "active" class and
        /// is cascaded as "drawMode".
        /// </summary>
        private int _drawMode { get; set; } = 1;
        /// <summary>
        /// Swatch list for the picker, refilled in OnParametersSet before the first render reads
        /// it.
        /// </summary>
        private List<string> _colors = new List<string>();
        /// <summary>
        /// Color last picked in the picker; it is kept apart from the fill and stroke colors so
        /// that the highlighted swatch, the opacity gradient and the result preview all follow the
        /// latest pick.
        /// </summary>
        private string _color = "#010101";
        /// <summary>
        /// Opacity as a percentage, held between 0 and 100 by OnMouseMove.
        /// </summary>
        private int _alpha = 100;
        /// <summary>
        /// True only between a mouse press on the opacity handle and the release or the pointer
        /// leaving it; OnMouseMove does nothing while it is false.
        /// </summary>
        private bool _keydown = false;
        private double _beginX = 0;
        private bool _colorShow = false;
        private double _pickerX = 0;
        private double _pickerY = 0;
        private string _fillColor = "#eb3c36";
        private string _strokeColor = "#010101";
        /// <summary>
        /// 1 sends a picked color to the fill color and any other value sends it to the stroke
        /// color; onColorInput sets it from the swatch that was clicked.
        /// </summary>
        private int _colorMode = 1;


        [Inject]
        private IJSRuntime JS { get; set; }


        /// <summary>
        /// Opens the picker at the click point in client coordinates, which the picker's top/left
        /// style uses, and records which of the two colors the next pick will replace.
        /// </summary>
        private void onColorInput(MouseEventArgs e, int mode)
        {
            _colorShow = true;
            _pickerX = e.ClientX;
            _pickerY = e.ClientY;
            _colorMode = mode;
        }

        private void onOptionClick(int mode)
        {
            _drawMode = mode;
        }

        private void onDrawOption(DrawOptions opt)
        {
            _drawOptions = opt;
        }

        /// <summary>
        /// The picked color is stored in _color as well as the target color, so that the swatch
        /// border and the opacity controls follow it. Example: with _colorMode 2, a pick changes
        /// only _strokeColor.
        /// </summary>
        private void OnColorsClick(string color)
        {
            _color = color;
            if (_colorMode == 1)
            {
                _fillColor = _color;
            }
            else
            {
                _strokeColor = _color;
            }
        }
        protected override void OnParametersSet()
        {
            // Assigns a new list on every parameter set, so the picker never works on an empty
            // list once rendering has started.
            _colors = new List<string>() {
                "#ffffff","#ebebeb","#d5d5d5","#c2c2c2","#adadad","#989898","#858585","#707070","#5c5c5c","#474747","#333333","#010101",
                "#133749","#071c58","#10053d","#30073f","#3b0b1b","#5b0e06","#571e03","#533408","#533c0a","#636011","#4e5613","#283d14",
                "#194c63","#0d2e7b","#1a0c52","#44105b","#541329","#b42612","#ab4014","#a46a1b","#a0791e","#bebb30","#99a22d","#517a2e",
                "#338db5","#2056da","#371b96","#78279f","#962a51","#df331b","#d55621","#cc8124","#cb9b2c","#efeb41","#c0ce3b","#6c9b3b",
                "#3da0d7","#2363fc","#4f23b6","#982fbd","#b8335e","#fa4a29","#fa6d25","#f6ac31","#f6c73b","#fcf95e","#d7ea50","#7dba49",
                "#4fc9fb","#4d89fc","#6031f1","#bf3ff8","#e4457d","#fc6655","#fa8750","#f7b44f","#f6ca4f","#faf573","#e0ed6f","#9dd266",
                "#6ed6fb","#7aa7fd","#8651fb","#d05cfb","#ea749e","#f68e81","#faa57e","#f8c77b","#f9d87b","#fcf897","#e9f093","#b3dc8e",
                "#9fe1fb","#adc6fd","#af8dfc","#e094fc","#f1a3c3","#fab5ae","#f9c5ad","#fad8aa","#fbe2aa","#fbfaba","#f2f3b7","#cce7b7",
                "#cdeefb","#d5e0fe","#dac7fd","#ecccfd","#f3d3de","#fbd9d7","#fde3d5","#fbebd2","#fcf1d5","#fefbda","#f5f8db","#dfedd6",
            };
            base.OnParametersSet();
        }

        private void OnMouseDown(MouseEventArgs e)
        {
            // OffsetX is measured from the handle element; it anchors the drag so that later moves
            // are measured from this point.
            _beginX = e.OffsetX;
            _keydown = true;
        }
        private void OnMouseUp(MouseEventArgs e)
        {
            _keydown = false;
        }
        private void OnMouseLeave(MouseEventArgs e)
        {
            _keydown = false;
        }
        /// <summary>
        /// Each move adds the whole offset since the press, not the change since the last move, and
        /// then clamps. Example: _alpha 40, press at 10, move to 15 gives 45; a second event at 15
        /// gives 50.
        /// </summary>
        private void OnMouseMove(MouseEventArgs e)
        {
            if (!_keydown) return;
            _alpha += (int)(e.OffsetX - _beginX);
            if (_alpha > 100)
            {
                _alpha = 100;
            }
            if (_alpha < 0)
            {
                _alpha = 0;
            }
        }
        /// <summary>
        /// Appends the opacity as a two-digit hex alpha byte, turning "#rrggbb" into "#rrggbbaa".
        /// Convert.ToByte rounds 2.55 * alpha, so alpha 100 gives "ff" and alpha 0 gives "00";
        /// alpha outside 0 to 100 would overflow the byte.
        /// </summary>
        private string GetAlphaColor(string color, int alpha)
        {
            color += Convert.ToByte(2.55 * alpha).ToString("x2");
            return color;
        }
        private void OnColorClose()
        {
            _colorShow = false;
        }

        /// <summary>
        /// Bound to the src of the image in the first content article; an empty value gives the
        /// image an empty source.
        /// </summary>
        private string _imageData = "";
        private void PickerImage(InputFileChangeEventArgs e)
        {
            _imageData = "file://C:/Users/alex/Desktop/01.jpg";
        }

        /// <summary>
        /// Toggled by the top-row button and cascaded as "boardSize"; this component only flips it
        /// and passes it on.
        /// </summary>
        private bool boardSize;
        /// <summary>
        /// Toggled by the "open image" button and cascaded as "imageEnabled" for the page to react
        /// to.
        /// </summary>
        private bool imageEnabled;
        private void PickerImageClick()
        {
            imageEnabled = !imageEnabled;
        }
        private void BoardSizeClick()
        {
            boardSize = !boardSize;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants for each call site, so the renderer's diff can
            // match frames between renders. Numbers computed at run time would make it rebuild
            // elements instead of updating them.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "sidebar");
            builder.AddMarkupContent(4, "<div class=\"logo\"></div>");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "color");
            builder.AddMarkupContent(7, "填充颜色：");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "fillColor");
            // Passing mode 1 makes the next pick replace the fill color; the stroke swatch below
            // passes 2.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => onColorInput(e, 1)));
            builder.AddAttribute(11, "style", "background-color:" + _fillColor + ";");
            builder.CloseElement();
            builder.AddMarkupContent(12, "线条颜色：");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "strokeColor");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => onColorInput(e, 2)));
            builder.AddAttribute(16, "style", "background-color:" + _strokeColor + ";");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "option");
            builder.OpenElement(19, "div");
            // The trailing space leaves "btn " with no modifier when the button is not the current
            // mode.
            builder.AddAttribute(20, "class", "btn " + (_drawMode == 1 ? "active" : ""));
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onOptionClick(1)));
            builder.AddContent(22, "刷");
            builder.CloseElement();
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "btn " + (_drawMode == 2 ? "active" : ""));
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onOptionClick(2)));
            builder.AddContent(26, "线");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(27, "<div class=\"bound\"><span>线条大小：</span><input type=\"text\" value=\"2\"></div>");

            builder.OpenElement(28, "ul");
            // Each tool row gets its own sequence number and opens a region inside
            // RenderDrawOption, so the rows can reuse inner numbers 0 to 3 without colliding.
            RenderDrawOption(builder, 29, DrawOptions.none, "drag", "拖动");
            RenderDrawOption(builder, 30, DrawOptions.Arc, "arc", "Arc");
            RenderDrawOption(builder, 31, DrawOptions.Circle, "circle", "Circle");
            RenderDrawOption(builder, 32, DrawOptions.Ellipse, "ellipse", "Ellipse");
            RenderDrawOption(builder, 33, DrawOptions.Rectangle, "rectangle", "Rectangle");
            RenderDrawOption(builder, 34, DrawOptions.Line, "line", "Line");
            RenderDrawOption(builder, 35, DrawOptions.Pen, "pen", "Pen");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(36, "main");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "top-row");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "top-row-link");
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickerImageClick));
            builder.AddContent(42, "打开图片");
            builder.CloseElement();
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "top-row-link");
            builder.AddAttribute(45, "style", "display:none;");
            // The file input sits in a hidden wrapper; its change event calls PickerImage, and it
            // can be reached through the "file1" id.
            builder.OpenComponent<InputFile>(46);
            builder.AddAttribute(47, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, PickerImage));
            builder.AddAttribute(48, "id", "file1");
            builder.AddAttribute(49, "accept", "image/*");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "top-row-link");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BoardSizeClick));
            builder.AddContent(53, "画布大小");
            builder.CloseElement();
            // Raw markup with a plain DOM onclick, so a global JavaScript exportSVG function runs
            // and Blazor handles no event here.
            builder.AddMarkupContent(54, "<div class=\"top-row-link\" onclick=\"exportSVG()\">导出SVG</div>");
            builder.CloseElement();

            builder.OpenElement(55, "article");
            builder.AddAttribute(56, "class", "content");
            builder.OpenElement(57, "img");
            builder.AddAttribute(58, "src", _imageData);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(59, "article");
            builder.AddAttribute(60, "class", "content");
            builder.AddAttribute(61, "id", "content");
            // Every value is cascaded by name, so a descendant has to ask for the matching Name on
            // its CascadingParameter to receive it; Body sits innermost, so all six values reach
            // the routed page.
            builder.AddContent(62,
                Cascade("drawOptions", _drawOptions,
                    Cascade("fillColor", _fillColor,
                        Cascade("strokeColor", _strokeColor,
                            Cascade("drawMode", _drawMode,
                                Cascade("boardSize", boardSize,
                                    Cascade("imageEnabled", imageEnabled, Body)))))));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The picker is rendered last, after the page div closes, and only while _colorShow is
            // set; closing it drops its markup from the tree.
            if (_colorShow)
            {
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "picker");
                builder.AddAttribute(65, "style", "top:" + _pickerY.ToString() + "px;left:" + _pickerX.ToString() + "px;");

                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "picker-header");
                builder.AddMarkupContent(68, "<div class=\"picker-header-title\">颜色</div>");
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "picker-header-close");
                builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnColorClose));
                builder.AddMarkupContent(72, "<span class=\"oi oi-x\"></span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "picker-body");
                // Every swatch reuses sequence numbers 75 to 78 and has no key, so the swatches
                // are matched by position between renders. Copying into swatch gives each click
                // lambda its own color rather than a shared loop variable.
                for (int i = 0; i < _colors.Count; i++)
                {
                    var swatch = _colors[i];
                    builder.OpenElement(75, "div");
                    builder.AddAttribute(76, "class", "picker-body-color");
                    builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnColorsClick(swatch)));
                    // The swatch equal to _color gets a white border, which marks the current
                    // pick.
                    builder.AddAttribute(78, "style", "background-color:" + swatch + ";" + (_color == swatch ? "border:2px solid #ffffff;" : ""));
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "picker-alpha");
                builder.AddMarkupContent(81, "<div class=\"picker-alpha-title\">不透明度</div>");
                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "picker-alpha-des");
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "picker-alpha-des-body");
                // Appends "00" and "ff" alpha bytes to _color so the track fades from transparent
                // to opaque in the current color.
                builder.AddAttribute(86, "style", "background:linear-gradient(to right," + _color + "00 0%," + _color + "ff 100%)");
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "picker-alpha-des-btn");
                // Places the handle from its right edge: alpha 0 gives 141px and alpha 100 gives
                // about 2px, so the handle moves right as opacity rises.
                builder.AddAttribute(89, "style", "background-color:" + _color + ";right:" + (139d - 1.39 * _alpha + 2d).ToString() + "px");
                // Stops mousemove from bubbling past the handle, so a drag is not also handled by
                // ancestor elements.
                builder.AddEventStopPropagationAttribute(90, "onmousemove", true);
                builder.AddAttribute(91, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseDown));
                builder.AddAttribute(92, "onmouseup", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseUp));
                builder.AddAttribute(93, "onmousemove", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseMove));
                // Bound to mouseout, which ends the drag just as a release does, so leaving the
                // handle stops the opacity change.
                builder.AddAttribute(94, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "picker-alpha-des-value");
                builder.AddContent(97, _alpha);
                builder.AddContent(98, "%");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(99, "<div class=\"picker-hr\"></div>");

                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "picker-result");
                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "picker-result-body");
                // Preview of the picked color with the opacity applied as an eight-digit hex
                // color.
                builder.AddAttribute(104, "style", "background-color:" + GetAlphaColor(_color, _alpha));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders one tool list item, marked active when its option is the current tool; clicking
        /// it sets that option. The region gives the item its own sequence space under the caller's
        /// number.
        /// </summary>
        private void RenderDrawOption(RenderTreeBuilder builder, int sequence, DrawOptions option, string image, string name)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", _drawOptions == option ? "active" : "");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onDrawOption(option)));
            builder.AddMarkupContent(3, "<div class=\"tags\"></div><img src=\"images/" + image + ".png\"><div class=\"name\">" + name + "</div>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps child in a named CascadingValue, so chained calls build nested providers with the
        /// first call on the outside. Returning a RenderFragment delays the work until the parent
        /// renders it.
        /// </summary>
        private static RenderFragment Cascade<TValue>(string name, TValue value, RenderFragment child)
        {
            return builder =>
            {
                builder.OpenComponent<CascadingValue<TValue>>(0);
                builder.AddAttribute(1, "Value", value);
                builder.AddAttribute(2, "Name", name);
                builder.AddAttribute(3, "ChildContent", child);
                builder.CloseComponent();
            };
        }
    }
}
