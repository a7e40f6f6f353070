/*
 * Exercises the ALNOMEX geometry and utility helpers. It covers BoundPoly2d placed under a
 * transform by RuntimeInit, integer vector and extent conversions, rect and Unix time helpers,
 * easing curves, neighbour order, random picks, 7-bit integers and the tolerant Vector2 comparer.
 * Small inputs are traced so that each assertion pins one rounding or ordering rule.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ALNOMEX;
using UnityEngine;
using Xunit;

public class GeometryTests
{
    static Vector2 V(float x, float y) => new Vector2(x, y);

    static BoundPoly2d Poly(Vector3 at, params float[] xy)
    {
        var holder = new GameObject("poly").transform;
        holder.position = at;
        var poly = new BoundPoly2d();
        poly.RuntimeInit(holder, Enumerable.Range(0, xy.Length / 2).Select(i => V(xy[2 * i], xy[2 * i + 1])).ToArray());
        return poly;
    }

    static bool Equal(BoundPoly2d a, BoundPoly2d b) =>
        (bool)typeof(BoundPoly2d).GetMethod("IsEqualsTo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a, new object[] { b });

    [Theory]
    [InlineData(0.5f, 2f, true)]
    [InlineData(1.5f, 0.5f, true)]
    [InlineData(1.5f, 2f, false)]
    public void ConcavePolygonTellsInsideFromOutside(float x, float y, bool inside)
    {
        // A U shape whose notch, 1..2 by 1..3, is open at the top. So (1.5, 2) is outside, while
        // the left arm (0.5, 2) and the base (1.5, 0.5) are inside. Each point gets +10 in x for
        // the holder at x 10.
        var u = Poly(new Vector3(10, 0, 0), 0, 0, 3, 0, 3, 3, 2, 3, 2, 1, 1, 1, 1, 3, 0, 3);
        Assert.Equal(inside, u.IsPointInside(V(x + 10, y)));
    }

    [Fact]
    public void DuplicateVerticesAreDrawnOnceAndCopiesCompareEqual()
    {
        // The repeated (2, 0) and the closing copy of (0, 0) leave four distinct corners, so only
        // four edges are drawn.
        var square = Poly(new Vector3(10, 0, 5), 0, 0, 2, 0, 2, 0, 2, 2, 0, 2, 0, 0);
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        square.DebugDraw(new Color());
        Console.SetOut(stdout);
        var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(4, lines.Length);
        Assert.Equal("Debug.DrawLine: (10.00, 0.00, 5.00) -> (10.00, 2.00, 5.00)", lines[0]);
        Assert.True(square.IsPointInside(V(11, 1)) && !square.IsPointInside(V(1, 1)));

        Assert.True(Equal(BoundPoly2d.CopyFrom(square), square) && Equal(new BoundPoly2d(), new BoundPoly2d()));
        Assert.False(Equal(new BoundPoly2d(), square) || Equal(Poly(Vector3.zero, 0, 0, 2, 0, 2, 2), square));
        // A second RuntimeInit replaces both the holder and the vertices, so a point in the
        // hexagon's upper part becomes inside.
        square.RuntimeInit(new GameObject("moved").transform, new[] { V(0, 0), V(4, 0), V(4, 4), V(2, 5), V(0, 4), V(0, 2) });
        Assert.True(square.IsPointInside(V(3.8f, 3.8f)));
    }

    [Fact]
    public void IntegerPointsTruncateTowardZero()
    {
        Vector2dInt a = V(1.9f, -1.9f);
        Assert.True(a == new Vector2dInt(1, -1));
        // (3, -3) * 0.5 is (1.5, -1.5), truncated to (1, -1), and (5, 1) / 2 is (2.5, 0.5),
        // truncated to (2, 0). Converting from Vector3 drops z, and converting back sets z to 0.
        Assert.Equal(a, new Vector2dInt(3, -3) * 0.5f);
        Assert.Equal(new Vector2dInt(2, 0), new Vector2dInt(5, 1) / 2f);
        Assert.Equal(new Vector2dInt(2, -3), (Vector2dInt)new Vector3(2.5f, -3.7f, 9));
        Assert.Equal(new Vector3(1, -1, 0), (Vector3)a);
    }

    [Fact]
    public void ExtentPadsRectAndClampsNegatives()
    {
        var pad = new Extent2dInt(2, 1, 3, 4);
        // The constructor order is x-left, x-right, y-top, y-bottom. The 10 by 10 rect at (10, 5)
        // grows by 2 left, 3 up, 1 right and 4 down, which gives 8, 2, 21, 19.
        var r = pad.Add(new RectInt(10, 5, 10, 10));
        Assert.Equal((8, 2, 21, 19), (r.Left, r.Top, r.Right, r.Bottom));
        RectInt asRect = pad;
        Assert.Equal((2, 3, 1, 4), (asRect.Left, asRect.Top, asRect.Right, asRect.Bottom));
        var f = new Extent2dInt(-0.7f, 2.9f, -5f, 1f);
        Assert.Equal((0, 2, 0, 1), (f.XLeft, f.XRight, f.YTop, f.YBottom));
    }

    [Fact]
    public void RectsNormalizeAndTimesConvertToUnix()
    {
        var r = AqUtils.NormalizedRect(new Rect(10, 5, -4, -2));
        Assert.Equal((6f, 3f, 10f, 5f), (r.xMin, r.yMin, r.xMax, r.yMax));
        var billion = new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc);
        Assert.Equal(1000000000, AqUtils.ToUnixTimeUtc(billion));
        Assert.Equal(1000000000, AqUtils.ToUnixTimeUtc(billion.ToLocalTime()));
        Assert.InRange(AqUtils.UnixTimeNowUtc() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 0);
    }

    [Theory]
    [InlineData("EaseOut", 0.25f, 5f)]
    [InlineData("EaseIn", 0.5f, 2.5f)]
    [InlineData("EaseInOut", 0.25f, 1.25f)]
    [InlineData("EaseInOut", 0.75f, 8.75f)]
    public void EasingCurvesBendProgress(string curve, float alpha, float expected)
    {
        // From 0 to 10 with power 2, the expected values fit three shapes. EaseIn is alpha squared
        // (0.5 gives 2.5) and EaseOut is the square root (0.25 gives 5). EaseInOut is a mirrored
        // half-curve on each side (0.25 gives 1.25, 0.75 gives 8.75).
        var value = (float)typeof(AqUtils).GetMethod(curve).Invoke(null, new object[] { 0f, 10f, alpha, 2f });
        Assert.Equal(expected, value, 4);
    }

    [Fact]
    public void NeighboursComeInTurnOrder()
    {
        var v = V(2, 3);
        // The four neighbours run y-1, x+1, y+1, x-1. The eight-neighbour form steps 1 in x and 2
        // in y and walks round starting from (x, y-2).
        Assert.Equal(new[] { V(2, 2), V(3, 3), V(2, 4), V(1, 3) }, v.GetNeighbors4());
        Assert.Equal(new[] { V(2, 1), V(3, 1), V(3, 3), V(3, 5),
            V(2, 5), V(1, 5), V(1, 3), V(1, 1) }, v.GetNeighbors8(1, 2));
    }

    [Fact]
    public void RandomElementCoversListOrGivesDefault()
    {
        int e;
        Assert.False(new int[0].TryGetRandomElement(out e));
        Assert.False(((int[])null).TryGetRandomElement(out e));
        Assert.Equal(7, new int[0].GetRandomElement(7));
        var list = new[] { 1, 2, 3 };
        Assert.Equal(list, Enumerable.Range(0, 200).Select(_ => list.GetRandomElement()).Distinct().OrderBy(x => x));
    }

    [Theory]
    [InlineData(0, "00")]
    [InlineData(300, "AC02")]
    [InlineData(-1, "FFFFFFFF0F")]
    public void SevenBitIntsRoundTrip(int value, string hex)
    {
        var stream = new MemoryStream();
        Extension.Write7BitEncodedInt(new BinaryWriter(stream), value);
        Assert.Equal(hex, Convert.ToHexString(stream.ToArray()));
        stream.Position = 0;
        Assert.Equal(value, Extension.Read7BitEncodedInt(new BinaryReader(stream)));
    }

    [Fact]
    public void SevenBitIntOfSixBytesIsRefused() => Assert.Throws<FormatException>(() =>
        Extension.Read7BitEncodedInt(new BinaryReader(new MemoryStream(Convert.FromHexString("808080808000")))));

    [Fact]
    public void DefaultVectorComparerMatchesNearVectors()
    {
        Assert.True(DefaultComparers.ComparerVector2.Equals(V(1, 1), V(1, 1.000001f)));
        Assert.False(DefaultComparers.ComparerVector2.Equals(V(1, 1), V(1, 1.1f)));
        Assert.Single(new System.Collections.Generic.HashSet<Vector2>(new[] { V(1, 1), V(1, 1.000001f) }, DefaultComparers.ComparerVector2));
    }
}
