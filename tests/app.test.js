// render 的测试：app.js 在记录调用的 2D 上下文上绘制 C# 端序列化的路径
const test = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const path = require('node:path');
const vm = require('node:vm');

function load() {
    const calls = [];
    const context = new Proxy({}, {
        get: (target, name) => (...args) => calls.push([name, ...args]),
        set: (target, name, value) => calls.push([name, value]) > 0,
    });
    const canvas = { parentElement: { clientWidth: 390, clientHeight: 850 }, getContext: () => context };
    const sandbox = {
        window: { addEventListener() { } },
        document: { getElementById: id => (id === 'board' ? canvas : null) },
    };
    vm.runInNewContext(fs.readFileSync(path.join(__dirname, '../src/wwwroot/js/app.js'), 'utf8'), sandbox);
    return { render: sandbox.render, calls, canvas };
}

// 与 System.Text.Json 的输出相同：camelCase，枚举为数字
function shape(pathType, points, fields) {
    return Object.assign({
        pathType, points: points.map(([x, y]) => ({ x, y })), pointerId: 1, fillColor: '#eb3c36', strokeColor: '#010101',
        renderType: 0, isActive: false, radius: 0, radiusX: 0, radiusY: 0, rotation: 0, startAngle: 0, endAngle: 0,
        antiClockWise: false, width: 0, height: 0, boundaryX: 0, boundaryY: 0, boundaryWidth: 0, boundaryHeight: 0,
    }, fields);
}

test('render draws each path type on a cleared board-sized canvas', async t => {
    const colours = [['fillStyle', '#eb3c36'], ['strokeStyle', '#010101'], ['beginPath']];
    const cases = {
        Arc: [shape(0, [[100, 50], [130, 50], [130, 80]], { radius: 30 }),
            [['moveTo', 100, 50], ['arcTo', 130, 50, 130, 80, 30], ['fill'], ['stroke']]],
        Circle: [shape(1, [[100, 100]], { radius: 50, renderType: 1 }),
            [['arc', 100, 100, 50, 0, 2 * Math.PI], ['fill']]],
        Ellipse: [shape(2, [[100, 100], [130, 140]], { radiusX: 30, radiusY: 40, rotation: 50, endAngle: 2 * Math.PI }),
            [['ellipse', 100, 100, 30, 40, 50, 0, 2 * Math.PI, false], ['fill'], ['stroke']]],
        Rectangle: [shape(3, [[10, 20], [40, 60]], { width: 30, height: 40 }),
            [['rect', 10, 20, 30, 40], ['fill'], ['stroke']]],
        Line: [shape(4, [[0, 0], [30, 40]]), [['moveTo', 0, 0], ['lineTo', 30, 40], ['stroke']]],
        Pen: [shape(5, [[5, 5], [6, 7], [8, 9]]), [['moveTo', 5, 5], ['lineTo', 6, 7], ['lineTo', 8, 9], ['stroke']]],
    };
    for (const [name, [p, drawn]] of Object.entries(cases)) {
        await t.test(name, () => {
            const { render, calls, canvas } = load();
            render([p]);
            assert.deepStrictEqual([canvas.width, canvas.height], [390, 850]);
            assert.deepStrictEqual(calls, [['clearRect', 0, 0, 390, 850], ['lineWidth', 2], ...colours, ...drawn]);
        });
    }

    await t.test('in list order', () => {
        const { render, calls } = load();
        render([cases.Line[0], cases.Circle[0]]);
        assert.deepStrictEqual(calls.filter(c => ['lineTo', 'arc'].includes(c[0])).map(c => c[0]), ['lineTo', 'arc']);
    });
});
