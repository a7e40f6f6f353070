/*
 * Stores four non-negative integer margins and applies them to rectangles. The constructors and
 * Set clamp negative values to zero, so Width and Height are sums of margins and never negative.
 */
using System;
using UnityEngine;

[Serializable()]
public struct Extent2dInt {

    [SerializeField]
    private int xLeft;
    [SerializeField]
    private int xRight;
    [SerializeField]
    private int yTop;
    [SerializeField]
    private int yBottom;

    public Extent2dInt(
        int xLeft,
        int xRight,
        int yTop,
        int yBottom
    ) {
        this.xLeft = Mathf.Max(0, xLeft);
        this.xRight = Mathf.Max(0, xRight);
        this.yTop = Mathf.Max(0, yTop);
        this.yBottom = Mathf.Max(0, yBottom);
    }

    public Extent2dInt(
        float xLeft,
        float xRight,
        float yTop,
        float yBottom
    ) {
        // Casting truncates toward zero before clamping, e.g. 2.9 becomes 2 and -0.7 becomes 0.
        this.xLeft = Mathf.Max(0, (int)xLeft);
        this.xRight = Mathf.Max(0, (int)xRight);
        this.yTop = Mathf.Max(0, (int)yTop);
        this.yBottom = Mathf.Max(0, (int)yBottom);
    }

    /// <summary>
    /// Default value, with all four margins zero.
    /// </summary>
    public static readonly Extent2dInt Zero;

    public int XLeft { get { return xLeft; } }
    public int XRight { get { return xRight; } }
    public int YTop { get { return yTop; } }
    public int YBottom { get { return yBottom; } }

    public void Set(
        int xLeft,
        int xRight,
        int yTop,
        int yBottom
    ) {
        this.xLeft = Mathf.Max(0, xLeft);
        this.xRight = Mathf.Max(0, xRight);
        this.yTop = Mathf.Max(0, yTop);
        this.yBottom = Mathf.Max(0, yBottom);
    }

    /// <summary>
    /// Grows src outward: left and top move back by xLeft and yTop, and right and bottom move
    /// forward by xRight and yBottom; e.g. edges 10,5,20,15 with xLeft 2, xRight 1, yTop 3, yBottom
    /// 4 give 8,2,21,19, size 13 by 17.
    /// </summary>
    public RectInt Add(RectInt src) {
        var left = src.Left - xLeft;
        var top = src.Top - yTop;
        var right = src.Right + xRight;
        var bottom = src.Bottom + yBottom;
        return new RectInt(left, top, right - left, bottom - top);
    }

    public int Width {
        get { return xLeft + xRight; }
    }
    public int Height {
        get { return yTop + yBottom; }
    }

    /// <summary>
    /// Reads the four values as edges, not margins: position (xLeft, yTop) and size xRight - xLeft
    /// by yBottom - yTop; e.g. constructor arguments 2,10,1,6 give position (2,1) and size 8 by 5.
    /// </summary>
    public static implicit operator RectInt(Extent2dInt extent) {
        return new RectInt(extent.xLeft, extent.yTop, extent.xRight - extent.xLeft, extent.yBottom - extent.yTop);
    }
}
