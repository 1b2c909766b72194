// 画板的脚本：Index 按名称调用 setReference、getSize 和 render

// Index 交过来的 DotNetObjectReference
var reference = null;

/**
 * 保存组件的引用，窗口大小改变时调用 Initial 让画板重新居中
 */
function setReference(ref) {
    reference = ref;
}

window.addEventListener('resize', function () {
    if (reference) {
        reference.invokeMethodAsync('Initial');
    }
});

/**
 * 导出SVG：由 Index 生成文本，下载为 paths.svg
 */
async function exportSVG() {
    var svg = await reference.invokeMethodAsync('ExportSVG');
    var link = document.createElement('a');
    link.href = URL.createObjectURL(new Blob([svg], { type: 'image/svg+xml' }));
    link.download = 'paths.svg';
    link.click();
    URL.revokeObjectURL(link.href);
}

/**
 * 放置画板的区域（id 为 content 的 article）的大小，整像素
 */
function getSize() {
    var content = document.getElementById('content');
    return { width: Math.floor(content.clientWidth), height: Math.floor(content.clientHeight) };
}

/**
 * 清空画布，按列表顺序绘制所有路径，后面的在上面
 * pathType: 0 Arc, 1 Circle, 2 Ellipse, 3 Rectangle, 4 Line, 5 Pen; renderType: 0 StrokeAndFill, 1 Fill
 */
function render(paths) {
    var canvas = document.getElementById('board');
    // 画布与画板同大，画布坐标即 Index 记录的指针偏移
    canvas.width = canvas.parentElement.clientWidth;
    canvas.height = canvas.parentElement.clientHeight;
    var ctx = canvas.getContext('2d');
    ctx.clearRect(0, 0, canvas.width, canvas.height);
    ctx.lineWidth = 2;

    paths.forEach(function (path) {
        var points = path.points;
        if (points.length === 0 || (path.pathType === 0 && points.length < 3)) {
            return;
        }

        ctx.fillStyle = path.fillColor;
        ctx.strokeStyle = path.strokeColor;
        ctx.beginPath();
        switch (path.pathType) {
            case 0:
                ctx.moveTo(points[0].x, points[0].y);
                ctx.arcTo(points[1].x, points[1].y, points[2].x, points[2].y, path.radius);
                break;
            case 1:
                ctx.arc(points[0].x, points[0].y, path.radius, 0, 2 * Math.PI);
                break;
            case 2:
                ctx.ellipse(points[0].x, points[0].y, path.radiusX, path.radiusY, path.rotation, path.startAngle, path.endAngle, path.antiClockWise);
                break;
            case 3:
                ctx.rect(points[0].x, points[0].y, path.width, path.height);
                break;
            default:
                // 直线和画笔不围成区域，只描边
                points.forEach(function (p, i) {
                    if (i === 0) {
                        ctx.moveTo(p.x, p.y);
                    } else {
                        ctx.lineTo(p.x, p.y);
                    }
                });
                ctx.stroke();
                return;
        }

        ctx.fill();
        if (path.renderType === 0) {
            ctx.stroke();
        }
    });
}
