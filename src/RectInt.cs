/// <summary>
/// Integer rectangle from its left-top corner and size: Right is Left + width, Bottom is Top +
/// height.
/// </summary>
[System.Serializable]
public struct RectInt {

    public RectInt(int x, int y, int width, int height) {
        Left = x;
        Top = y;
        Right = x + width;
        Bottom = y + height;
    }

    public int Left { get; }
    public int Top { get; }
    public int Right { get; }
    public int Bottom { get; }
}
