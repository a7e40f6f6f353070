/*
 * Transform extensions convert points and bounds between local spaces, set or flip single position
 * and scale components, and count hierarchy depth. Each setter reads the vector, changes only the
 * named parts and writes it back. GameObjectUtils.AddTo calls Reset after reparenting.
 */
using UnityEngine;

public static class TransformUtils
{

  /// <summary>
  /// Converts a point from one transform to the state of another.
  /// </summary>
  /// <param name="p">Point should be in local space relative to the transform.</param>
  /// <param name="fromTrans">Old local space.</param>
  /// <param name="toTrans">New local space.</param>
  public static Vector3 ConvertPoint(Vector3 p, Transform fromTrans, Transform toTrans)
  {
    // The point moves from fromTrans's local space to world space, then into toTrans's local
    // space.
    p = fromTrans.TransformPoint(p);
    return toTrans.InverseTransformPoint(p);
  }

  public static Bounds ConvertBounds(Bounds b, Transform fromTrans, Transform toTrans)
  {
    // Only the min and max corners are converted, and SetMinMax rebuilds center and extents from
    // them.
    Vector3 min = ConvertPoint(b.min, fromTrans, toTrans);
    Vector3 max = ConvertPoint(b.max, fromTrans, toTrans);
    b.SetMinMax(min, max);
    return b;
  }

  /// <summary>
  /// Convert bounds from world space to another transform.
  /// </summary>
  /// <param name="b">World space bounds.</param>
  /// <param name="toTrans">New local space.</param>
  public static Bounds ConvertBounds(Bounds b, Transform toTrans)
  {
    Vector3 min = toTrans.InverseTransformPoint(b.min);
    Vector3 max = toTrans.InverseTransformPoint(b.max);
    b.SetMinMax(min, max);
    return b;
  }

  public static void Reset(this Transform t)
  {
    t.localPosition = Vector3.zero;
    t.localRotation = Quaternion.identity;
    t.localScale = Vector3.one;
  }

  public static void SetRotation2D(this Transform t, float rot)
  {
    t.localRotation = Quaternion.Euler(0, 0, rot);
  }

  public static void SetPos2D(this Transform t, float x, float y)
  {
    // localPosition returns a struct copy, so the component is changed on a local variable and
    // assigned back, as in the other setters.
    var pos = t.localPosition;
    pos.x = x;
    pos.y = y;
    t.localPosition = pos;
  }

  public static void Scale(this Transform t, float value)
  {
    // All three axes are scaled, including z: (1, 2, 1) with value 2 becomes (2, 4, 2).
    t.localScale *= value;
  }

  public static void Flip(this Transform t, bool flipX, bool flipY)
  {
    var scale = t.localScale;

    // Abs makes the sign depend only on the flag: x of 2 or -2 gives -2 when flipX is true and 2
    // when it is false, so repeated calls don't toggle.
    if (flipX)
      scale.x = -Mathf.Abs(scale.x);
    else
      scale.x = Mathf.Abs(scale.x);

    if (flipY)
      scale.y = -Mathf.Abs(scale.y);
    else
      scale.y = Mathf.Abs(scale.y);

    t.localScale = scale;
  }

  public static void SetScaleX(this Transform t, float value)
  {
    var scale = t.localScale;
    scale.x = value;
    t.localScale = scale;
  }

  public static void SetScaleY(this Transform t, float value)
  {
    var scale = t.localScale;
    scale.y = value;
    t.localScale = scale;
  }

  public static void SetScaleXY(this Transform a_t, float a_value)
  {
    SetScaleXY(a_t, a_value, a_value);
  }

  public static void SetScaleXY(this Transform a_t, float a_x, float a_y)
  {
    var scale = a_t.localScale;
    scale.x = a_x;
    scale.y = a_y;
    a_t.localScale = scale;
  }

  public static void SetPosX(this Transform t, float value)
  {
    var pos = t.localPosition;
    pos.x = value;
    t.localPosition = pos;
  }

  public static void SetGlobalPosX(this Transform t, float value)
  {
    // Writes the world position, unlike SetPosX, so the world x becomes value.
    var pos = t.position;
    pos.x = value;
    t.position = pos;
  }

  public static void SetPosY(this Transform t, float value)
  {
    var pos = t.localPosition;
    pos.y = value;
    t.localPosition = pos;
  }

  public static void SetGlobalPosY(this Transform t, float value)
  {
    var pos = t.position;
    pos.y = value;
    t.position = pos;
  }

  public static int GetHierarchyDepth(this Transform t)
  {
    // Counts parent links up to the root, so a root gives 0 and its child gives 1.
    int result = 0;

    while (t.parent != null)
    {
      t = t.parent;
      result++;
    }

    return result;
  }

}
