/*
 * Runs the Tools helpers on a freshly launched game and checks what each one returns or shows on
 * screen. It covers how many answers a dialog has and which callback each button runs, how a tip
 * fades out over time, and whether the random, copy, list, string and index helpers leave their
 * inputs alone. The black-screen test checks that its callback runs while the screen is fully
 * black. EasySave2Tests writes Unity components with ES2 user types into a memory stream and reads
 * them back as new objects with the same settings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsTests
{
    static Tools Launch() => Play.Returning(Play.NewSave()).tools;

    [Theory]
    [InlineData(1, "buttonM")]
    [InlineData(2, "buttonR")]
    [InlineData(3, "buttonL")]
    public void DialogButtonsRunTheirCallbackAndClose(int answers, string button)
    {
        var tools = Launch();
        var ran = new List<int>();
        // Each callback records its own index, so the check can tell which answer a button ran.
        var callbacks = Enumerable.Range(0, answers).Select(i => (Tools.dialogCallback)(() => ran.Add(i))).ToArray();
        tools.setADialog(tools.transform, "问题", new[] { "一", "二", "三" }.Take(answers).ToArray(), callbacks);
        Assert.Contains("dialog(Clone)/des: 问题", Play.Screen);
        Play.Click("dialog(Clone)/" + button);
        // With one answer buttonM runs callback 0. With two answers buttonR runs 1. With three
        // answers buttonL runs 0.
        Assert.Equal(new[] { button == "buttonL" || button == "buttonM" ? 0 : 1 }, ran);
        Assert.DoesNotContain("dialog(Clone)", Play.Screen);
    }

    [Fact]
    public void TipsShowThenFadeAndGo()
    {
        var tools = Launch();
        tools.showTips("你好", tools.transform);
        Assert.Contains("tips(Clone): 你好", Play.Screen);
        Play.Wait(1.5f);
        // At 1.5 s the tip is partway through its fade, so its alpha is between 0.3 and 0.7.
        Assert.InRange(GameObjectNamed("tips(Clone)").GetComponent<CanvasGroup>().alpha, 0.3f, 0.7f);
        Play.Wait(0.6f);
        Assert.DoesNotContain("tips(Clone)", Play.Screen);
    }

    /// <summary>
    /// First throws when no object has the name, which fails the test.
    /// </summary>
    static GameObject GameObjectNamed(string name) => Host.Objects.First(o => o.name == name);

    [Fact]
    public void MyRandomPicksDistinctPositionsOrRefusesTooMany()
    {
        var tools = Launch();
        // MyRandom picks distinct positions, not distinct values: for {7, 7} with 2 it returns
        // both 7s.
        var picked = tools.MyRandom(new[] { 1, 2, 3, 4, 5 }, 3);
        Assert.Equal(3, picked.Distinct().Count());
        Assert.All(picked, p => Assert.InRange(p, 1, 5));
        Assert.Equal(new[] { 7, 7 }, tools.MyRandom(new[] { 7, 7 }, 2));
        Assert.Empty(tools.MyRandom(new[] { 1 }, 0));
        // Asking for more items than the array holds returns null and logs exactly one error.
        Assert.Null(tools.MyRandom(new[] { 1, 2 }, 3));
        Assert.Single(Host.Errors);
    }

    [Fact]
    public void CopyObjectMakesACopyTheOriginalDoesNotShare()
    {
        var tools = Launch();
        var original = tools.cardConfig[24];
        var copy = (card)tools.CopyObject(original);
        Assert.Equal(original.cardName, copy.cardName);
        copy.costBase[0] = 9;
        copy.cardName = "x";
        // The original keeps its cost of 2 and its name, so the copy does not share the costBase
        // array.
        Assert.Equal(2, original.costBase[0]);
        Assert.Equal("狂怒", original.cardName);
        var attr = new player.Attr { bloodMax = 50 };
        var p = new player { attr = attr };
        var pc = (player)tools.CopyObject(p);
        // The nested Attr is copied too, so changing it leaves the original's bloodMax at 50.
        pc.attr.bloodMax = 1;
        Assert.Equal(50, attr.bloodMax);
    }

    [Fact]
    public void ListAndStringHelpers()
    {
        var tools = Launch();
        var list = Enumerable.Range(0, 20).ToList();
        // RandomSortList returns a new list with the same items and leaves the input in order.
        var shuffled = tools.RandomSortList(list);
        Assert.Equal(list, shuffled.OrderBy(i => i));
        Assert.Equal(Enumerable.Range(0, 20), list);
        Assert.NotSame(list, shuffled);

        // changeString replaces only the first match of each key: "a{0}b{0}" becomes "a1b{0}". A
        // key that isn't found leaves the text unchanged.
        Assert.Equal("a1b{0}", tools.changeString("a{0}b{0}", new[] { "{0}" }, new[] { "1" }));
        Assert.Equal("ab", tools.changeString("ab", new[] { "{1}" }, new[] { "1" }));
        Assert.Equal("x2y3", tools.changeString("x{a}y{b}", new[] { "{a}", "{b}" }, new[] { "2", "3" }));

        // getIndex returns the first matching index, 1 for the first 5, or -1 when the value is
        // absent.
        Assert.Equal(1, tools.getIndex(5, new[] { 4, 5, 5 }));
        Assert.Equal(-1, tools.getIndex(6, new[] { 4, 5 }));
    }

    [Fact]
    public void LoadBlackRunsTheCallbackWhileTheScreenIsBlackThenClears()
    {
        var tools = Launch();
        float alphaAtCallback = -1;
        // The callback records the black image's alpha when it runs, and it must be 1 at that
        // moment.
        tools.loadBlack(() => alphaAtCallback = tools.black.GetComponent<Image>().color.a);
        Assert.True(tools.black.activeSelf);
        Play.Wait(0.6f);
        Assert.Equal(1f, alphaAtCallback);
        Play.Wait(1.1f);
        Assert.False(tools.black.activeSelf);
        Assert.Equal(0f, tools.black.GetComponent<Image>().color.a);
    }
}

public class EasySave2Tests
{
    static T RoundTrip<T>(ES2Type type, object value)
    {
        var stream = new MemoryStream();
        type.Write(value, new ES2Writer(stream));
        // The stream is rewound to 0 so the reader starts at the first written byte instead of at
        // the end.
        stream.Position = 0;
        return (T)type.Read(new ES2Reader(stream));
    }

    [Fact]
    public void LineRendererRoundTripsWithItsPositions()
    {
        Host.Reset(Play.NewSave());
        var line = new GameObject("line").AddComponent<LineRenderer>();
        line.startWidth = 2;
        line.endColor = new Color(1, 0, 0, 1);
        line.loop = true;
        line.textureMode = LineTextureMode.Tile;
        line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;
        line.material = new Material { name = "chalk" };
        line.materials = new[] { new Material { name = "a" }, new Material { name = "b" } };
        line.probeAnchor = new GameObject("anchor").transform;
        line.sortingOrder = 7;
        line.positionCount = 3;
        line.SetPositions(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6), new Vector3(7, 8, 9) });

        var back = RoundTrip<LineRenderer>(new ES2UserType_UnityEngineLineRenderer(), line);
        Assert.NotSame(line, back);
        Assert.Equal(2f, back.startWidth);
        Assert.Equal(line.endColor, back.endColor);
        Assert.True(back.loop);
        Assert.Equal(LineTextureMode.Tile, back.textureMode);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.TwoSided, back.shadowCastingMode);
        Assert.Equal("chalk", back.material.name);
        Assert.Equal(new[] { "a", "b" }, back.materials.Select(m => m.name));
        Assert.Equal("anchor", back.probeAnchor.name);
        Assert.Equal(7, back.sortingOrder);
        var points = new Vector3[3];
        Assert.Equal(3, back.GetPositions(points));
        Assert.Equal(new Vector3(7, 8, 9), points[2]);
    }

    [Fact]
    public void RectTransformRoundTripsItsHideFlags()
    {
        Host.Reset(Play.NewSave());
        var rect = (RectTransform)new GameObject("r").transform;
        rect.hideFlags = HideFlags.DontSave;
        var back = RoundTrip<RectTransform>(new ES2UserType_UnityEngineRectTransform(), rect);
        Assert.NotSame(rect, back);
        Assert.Equal(HideFlags.DontSave, back.hideFlags);
    }

    [Fact]
    public void UITextRoundTripsItsLayout()
    {
        Host.Reset(Play.NewSave());
        var text = new GameObject("t").AddComponent<Text>();
        text.alignment = TextAnchor.LowerRight;
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.verticalOverflow = VerticalWrapMode.Overflow;
        text.fontStyle = FontStyle.BoldAndItalic;
        text.hideFlags = HideFlags.HideInHierarchy;
        var back = RoundTrip<Text>(new ES2UserType_UnityEngineUIText(), text);
        Assert.NotSame(text, back);
        Assert.Equal(TextAnchor.LowerRight, back.alignment);
        Assert.Equal(HorizontalWrapMode.Overflow, back.horizontalOverflow);
        Assert.Equal(VerticalWrapMode.Overflow, back.verticalOverflow);
        Assert.Equal(FontStyle.BoldAndItalic, back.fontStyle);
        Assert.Equal(HideFlags.HideInHierarchy, back.hideFlags);
    }
}
