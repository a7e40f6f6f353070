/*
 * Tests for the pooling, hierarchy, transform and binary-stream helpers, each run against the
 * engine scene that EngineHost drives. Every test class calls EngineHost.Reset in its constructor,
 * and xUnit builds a new instance for each test, so each test begins from that reset state. The
 * assertions fix exact results: child order, trace text, converted coordinates and stream
 * positions. A change to a helper's traversal order or arithmetic therefore fails an equality
 * check.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PoolTests
{
    public PoolTests() { EngineHost.Reset(); }

    [Fact]
    public void AllocateReusesFreedCopiesUnderOneParent()
    {
        var pool = new Pool(new GameObject("Bullet"), "Bullets");
        pool.Init(2);
        var a = pool.Allocate();
        Assert.True(a.activeSelf);
        Assert.Equal("Bullets", a.transform.parent.name);
        // A childCount of 2 shows that Init(2) built both copies under the named parent before any
        // Allocate.
        Assert.Equal(2, a.transform.parent.childCount);
        pool.Free(a);
        Assert.False(a.activeSelf);
        // A freed copy is handed out again instead of a third copy being made.
        Assert.Same(a, pool.Allocate());
    }

    [Fact]
    public void DestroyedCopyIsSkippedAndDestroyedParentRebuilt()
    {
        // The single-argument constructor refuses a null prefab at once.
        Assert.Throws<ArgumentNullException>(() => new Pool(null));
        var pool = new Pool(new GameObject("Bullet"), "Bullets");
        pool.Init(2);
        var a = pool.Allocate();
        var parent = a.transform.parent;
        pool.Free(a);
        // The destroyed copy is still in the free list, so the next Allocate must pass over it and
        // return a live copy under the same parent.
        UnityEngine.Object.Destroy(a);
        var b = pool.Allocate();
        Assert.True(b != null && b.activeSelf && b.transform.parent == parent);
        // Destroying the parent takes its children with it, so b then compares equal to null
        // through Unity's overloaded ==. Allocate must notice the lost parent and build a new one
        // named Bullets.
        UnityEngine.Object.Destroy(parent.gameObject);
        var c = pool.Allocate();
        Assert.True(b == null && c != null && c.activeSelf);
        Assert.True(c.transform.parent != null && c.transform.parent.name == "Bullets");
    }
}

public class GameObjectUtilsTests
{
    public GameObjectUtilsTests() { EngineHost.Reset(); }

    class Runner : MonoBehaviour { }

    /// <summary>
    /// Creates a named object parented under parent, to keep hierarchy setup short.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    [Fact]
    public void HierarchyPathTraceAndChildren()
    {
        var a = new GameObject("A");
        var b = Child(a, "B");
        var c = Child(b, "C");
        Child(a, "D");
        Assert.Equal("A/B/C", c.GetHierarchyPath());
        // Depth counts the parents above the transform: C sits under B under A, so it is 2, and a
        // root is 0.
        Assert.Equal(2, c.transform.GetHierarchyDepth());
        // Only direct children are returned, in sibling order, so the grandchild C is not
        // included.
        Assert.Equal(new[] { "B", "D" }, a.transform.GetChildren().Select(t => t.name));
        // Only the direct children B and D are switched off, and C keeps activeSelf true, as the
        // trace shows.
        GameObjectUtils.SetChildrenActive(a.transform, false);
        // The trace starts at the transform itself and indents four spaces per level. With true it
        // appends each object's activeSelf after a colon.
        Assert.Equal("A:True\n    B:False\n        C:True\n    D:False\n", a.transform.GetChildrenTrace(true));
        Assert.Equal("B\n    C\n", b.transform.GetChildrenTrace());
        GameObjectUtils.ClearChildren(a);
        // ClearChildren destroys the children along with their subtrees, so b and c both compare
        // equal to null.
        Assert.True(a.transform.childCount == 0 && b == null && c == null);
    }

    [Fact]
    public void AddChildResetsOrKeepsLocalPoseAndTakesLayer()
    {
        var parent = new GameObject("P") { layer = 3 };
        parent.transform.localPosition = new Vector3(5, 0, 0);
        var prefab = new GameObject("Prefab");
        prefab.transform.localPosition = new Vector3(1, 2, 3);
        prefab.transform.localScale = new Vector3(2, 2, 2);
        Child(prefab, "Inner");

        // By default the copy's local pose is reset to zero position and unit scale. Only the
        // copy's root takes the parent's layer 3, and Inner stays at 0.
        var reset = parent.AddChild(prefab);
        Assert.Equal(Vector3.zero, reset.transform.localPosition);
        Assert.Equal(Vector3.one, reset.transform.localScale);
        Assert.Equal(new[] { 3, 0 }, reset.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject.layer));

        // With false, true the prefab's local pose is kept, so the world position is parent
        // (5,0,0) plus local (1,2,3) = (6,2,3). Layer 3 also reaches Inner.
        var kept = parent.AddChild(prefab, false, true);
        Assert.Equal(new Vector3(6, 2, 3), kept.transform.position);
        Assert.Equal(new Vector3(2, 2, 2), kept.transform.localScale);
        Assert.Equal(new[] { 3, 3 }, kept.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject.layer));
        // The two children are both copies, because the prefab itself is copied and never moved.
        Assert.Equal(2, parent.transform.childCount);
    }

    [Fact]
    public void TagLookupAndComponentInParents()
    {
        var top = new GameObject("Top") { tag = "Player" };
        var runner = top.AddComponent<Runner>();
        var mid = Child(top, "Mid");
        var leaf = Child(mid, "Leaf");
        leaf.AddComponent<Runner>();
        // Returns the Runner of the object tagged Player, and an unused tag gives null.
        Assert.Same(runner, GameObjectUtils.GetObjectWithTag<Runner>("Player"));
        Assert.Null(GameObjectUtils.GetObjectWithTag<Runner>("Enemy"));
        // The search starts at the parent, not at the transform itself. Leaf's own Runner is
        // passed over and Top's is found, while Top has no parent and gives null.
        Assert.Same(runner, leaf.transform.FindComponentInParents<Runner>());
        Assert.Null(top.transform.FindComponentInParents<Runner>());
    }

    [Fact]
    public void AnimationAndDelayedCallbacksRunOnFrames()
    {
        var go = new GameObject("Host");
        var runner = go.AddComponent<Runner>();
        var played = false;
        // With an Animation that has no clip, the finish callback has already run by the time
        // PlayAnimation returns.
        GameObjectUtils.PlayAnimation(runner, go.AddComponent<Animation>(), () => played = true);
        Assert.True(played);

        var called = false;
        var clock = Stopwatch.StartNew();
        GameObjectUtils.DelayCall(runner, 0.1f, () => called = true);
        // One step is not enough, because the delay counts elapsed seconds. The stopwatch check
        // shows at least 0.1 s of real time passed before the callback ran.
        EngineHost.Step();
        Assert.False(called);
        Assert.True(EngineHost.RunUntil(() => called, 2f));
        Assert.True(clock.Elapsed.TotalSeconds >= 0.1);
    }
}

public class TransformUtilsTests
{
    public TransformUtilsTests() { EngineHost.Reset(); }

    [Fact]
    public void ConvertsPointsAndBoundsBetweenTransforms()
    {
        var from = new GameObject("From").transform;
        from.localPosition = new Vector3(1, 0, 0);
        from.localScale = new Vector3(2, 2, 2);
        var to = new GameObject("To").transform;
        to.localPosition = new Vector3(0, 1, 0);
        to.localScale = new Vector3(4, 4, 4);
        // Point (1,0,0) in From goes to world 1 + 2*1 = (3,0,0), then into To's space as ((3-0)/4,
        // (0-1)/4, 0) = (0.75, -0.25, 0).
        Assert.Equal(new Vector3(0.75f, -0.25f, 0), TransformUtils.ConvertPoint(new Vector3(1, 0, 0), from, to));

        var b = new Bounds();
        b.SetMinMax(new Vector3(0, 0, 0), new Vector3(1, 1, 1));
        // Both corners take the same path, so max (1,1,1) becomes world (3,2,2) and then (0.75,
        // 0.25, 0.5) in To.
        var local = TransformUtils.ConvertBounds(b, from, to);
        Assert.Equal((new Vector3(0.25f, -0.25f, 0), new Vector3(0.75f, 0.25f, 0.5f)), (local.min, local.max));
        // The two-argument form treats the bounds as world space, so (1,1,1) becomes ((1-0)/4,
        // (1-1)/4, 1/4) = (0.25, 0, 0.25).
        var fromWorld = TransformUtils.ConvertBounds(b, to);
        Assert.Equal((new Vector3(0, -0.25f, 0), new Vector3(0.25f, 0, 0.25f)), (fromWorld.min, fromWorld.max));
    }

    [Fact]
    public void SetsLocalAndGlobalPoseFlipsAndResets()
    {
        var parent = new GameObject("P").transform;
        parent.localPosition = new Vector3(10, 20, 0);
        var t = new GameObject("T").transform;
        t.parent = parent;
        // SetPos2D and SetPosX/Y work in local space, while SetGlobalPosX/Y work in world space.
        // World x 15 under parent x 10 leaves local x 5, and world y 15 under parent y 20 leaves
        // local y -5.
        t.SetPos2D(1, 2);
        t.SetGlobalPosX(15);
        t.SetGlobalPosY(15);
        Assert.Equal(new Vector3(5, -5, 0), t.localPosition);
        t.SetPosX(7);
        t.SetPosY(8);
        // Local (7,8,0) plus parent (10,20,0) gives world (17,28,0).
        Assert.Equal(new Vector3(17, 28, 0), t.position);

        t.SetScaleXY(2, 3);
        // SetScaleXY leaves z at 1, and Scale(2) multiplies all three axes, giving (4,6,2).
        t.Scale(2);
        Assert.Equal(new Vector3(4, 6, 2), t.localScale);
        // Flip sets a sign instead of toggling: true makes that axis negative and false makes it
        // positive. So two Flip(true,false) calls leave x at -4, and Flip(false,true) turns x back
        // to 4 and y to -6 before x is doubled to 8.
        t.Flip(true, false);
        t.Flip(true, false);
        Assert.Equal(new Vector3(-4, 6, 2), t.localScale);
        t.Flip(false, true);
        t.SetScaleX(t.localScale.x * 2);
        Assert.Equal(new Vector3(8, -6, 2), t.localScale);

        t.SetRotation2D(90);
        t.Reset();
        // After Reset the local position is zero and the scale is one, so the local origin maps
        // onto the parent's world position.
        Assert.Equal((Vector3.zero, Vector3.one, parent.position), (t.localPosition, t.localScale, t.TransformPoint(Vector3.zero)));
    }
}

public class UnityExtensionTests
{
    public UnityExtensionTests() { EngineHost.Reset(); }

    [Fact]
    public void WalksSubTransformsAndSetsLayersRecursively()
    {
        var a = new GameObject("A");
        var b = new GameObject("B");
        b.transform.parent = a.transform;
        new GameObject("C").transform.parent = b.transform;
        new GameObject("D").transform.parent = a.transform;
        b.SetActive(false);
        // The walk includes the start transform and goes depth-first, so C comes before D. The
        // inactive B is included by default.
        Assert.Equal("ABCD", string.Concat(a.transform.AllSubTransforms().Select(t => t.name)));
        // With false the walk skips an object whose own activeSelf is false but still visits its
        // children. So B is skipped yet C is returned, and D's walk gives D.
        Assert.Equal("CD", string.Concat(b.transform.AllSubTransforms(false).Concat(a.transform.GetChild(1).AllSubTransforms()).Select(t => t.name)));
        // The layer reaches every descendant, including the inactive B.
        a.SetLayerRecursively(5);
        Assert.All(a.transform.AllSubTransforms(), t => Assert.Equal(5, t.gameObject.layer));
    }

    [Theory]
    [InlineData(typeof(MonoBehaviour), typeof(Component), true)]
    [InlineData(typeof(MonoBehaviour), typeof(MonoBehaviour), true)]
    [InlineData(typeof(Component), typeof(MonoBehaviour), false)]
    [InlineData(typeof(IDisposable), typeof(Component), false)]
    public void IsChildOfWalksBaseTypes(Type type, Type parent, bool expected)
    {
        // The result is true for the type itself and for any subclass, and false from base to
        // derived or for an interface checked against a class.
        Assert.Equal(expected, type.IsChildOf(parent));
    }

    [Fact]
    public void BinaryValuesReadBackAndFenceMismatchIsLogged()
    {
        var guid = Guid.NewGuid();
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        // Values must be read back in exactly the order they were written.
        w.Write(guid);
        w.WriteVector2(new Vector2(1.5f, -2));
        w.WriteVector3(new Vector3(1, 2, 3));
        // A non-ASCII string and an empty string both survive the UTF-8 round trip.
        w.WriteUTF8String("Привет, мир");
        w.WriteUTF8String("");
        w.WriteFence();
        // The first fence uses the default marker and the second uses explicit bytes 9, 9.
        w.WriteFence(new byte[] { 9, 9 });
        stream.Position = 0;
        var r = new BinaryReader(stream);
        Assert.Equal(guid, r.ReadGuid());
        Assert.Equal(new Vector2(1.5f, -2), r.ReadVector2());
        Assert.Equal(new Vector3(1, 2, 3), r.ReadVector3());
        Assert.Equal("Привет, мир", r.ReadUTF8String());
        Assert.Equal("", r.ReadUTF8String());
        var log = new StringWriter();
        var stdout = Console.Out;
        // Console output is captured because a fence mismatch is reported by printing, not by
        // throwing.
        Console.SetOut(log);
        r.ReadFence();
        Assert.Equal("", log.ToString());
        // Reading with 9, 8 against the written 9, 9 prints ReadFence Error but still consumes the
        // fence bytes, so the stream ends exactly at its length.
        r.ReadFence(new byte[] { 9, 8 });
        Console.SetOut(stdout);
        Assert.Contains("ReadFence Error", log.ToString());
        Assert.Equal(stream.Length, stream.Position);
    }

    [Theory]
    [InlineData(5, 5, true)]
    [InlineData(10, 0, false)]
    [InlineData(11, 11, false)]
    public void RectsIntersectOnlyWhenOverlapping(float x, float y, bool expected)
    {
        // Rects that only touch do not count: the one at x 10 shares the edge x = 10 with
        // (0,0,10,10) and is not an intersection.
        Assert.Equal(expected, new Rect(0, 0, 10, 10).Intersect(new Rect(x, y, 10, 10)));
    }
}
