/*
 * Serializable pair of integer coordinates with arithmetic operators and implicit conversions to
 * and from Unity's Vector2 and Vector3. Conversions into this type and scaling by a float truncate
 * toward zero, so fractions are lost. Conversions out are exact apart from float precision, and
 * Vector3 gets a z of 0.
 */
using UnityEngine;

[System.Serializable]
public struct Vector2dInt
{
    public int x;
    public int y;

    public Vector2dInt(int x, int y) {
        this.x = x;
        this.y = y;
    }

    public Vector2dInt(Vector2dInt rhs) 
    : this(rhs.x, rhs.y)
    { }

    /// <summary>
    /// Same as default(Vector2dInt), that is (0, 0), since the parameterless struct constructor
    /// zeroes both fields.
    /// </summary>
    public static readonly Vector2dInt Zero = new Vector2dInt();

	public override bool Equals(object obj)
	{
		return base.Equals(obj);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	static public Vector2dInt operator -(Vector2dInt a) {
        return new Vector2dInt(-a.x, -a.y);
    }

    static public Vector2dInt operator -(Vector2dInt a, Vector2dInt b) {
        return new Vector2dInt(a.x - b.x, a.y - b.y);
    }

    public static bool operator !=(Vector2dInt lhs, Vector2dInt rhs) {
        return !(lhs.x == rhs.x && lhs.y == rhs.y);
    }

    /// <summary>
    /// The float product is cast back to int, truncating toward zero: (3, 5) * 0.5 gives (1.5,
    /// 2.5), then (1, 2).
    /// </summary>
    public static Vector2dInt operator *(float d, Vector2dInt a) {
        return new Vector2dInt((int)(a.x * d), (int)(a.y * d));
    }

    public static Vector2dInt operator *(Vector2dInt a, float d) {
        return new Vector2dInt((int)(a.x * d), (int)(a.y * d));
    }

    public static Vector2dInt operator /(Vector2dInt a, float d) {
        return new Vector2dInt((int)(a.x / d), (int)(a.y / d));
    }

    public static Vector2dInt operator +(Vector2dInt a, Vector2dInt b) {
        return new Vector2dInt(a.x + b.x, a.y + b.y);
    }

    public static bool operator ==(Vector2dInt lhs, Vector2dInt rhs) {
        return lhs.x == rhs.x && lhs.y == rhs.y;
    }

    public static implicit operator Vector2dInt(Vector2 v) {
        return new Vector2dInt((int)v.x, (int)v.y);
    }

    /// <summary>
    /// Drops z and truncates, so (1.9, -2.9, 7) becomes (1, -2).
    /// </summary>
    public static implicit operator Vector2dInt(Vector3 v) {
        return new Vector2dInt((int)v.x, (int)v.y);
    }
    
    public static implicit operator Vector2(Vector2dInt v) {
        return new Vector2(v.x, v.y);
    }

    public static implicit operator Vector3(Vector2dInt v) {
        return new Vector3(v.x, v.y, 0);
    }
}
