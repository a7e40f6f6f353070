/*
 * Extension helpers for Unity objects and binary streams: hierarchy walks, type ancestry, layer
 * setting and rectangle overlap. It also has BinaryWriter/BinaryReader pairs for Guid, vectors,
 * UTF-8 strings and a fixed fence marker. Each Read method expects exactly the byte layout its
 * Write counterpart produces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.IO;
public static class UnityExtension
{
    /// <summary>
    /// The bytes written and checked as a fence between sections. Writer and reader must use the
    /// same pattern.
    /// </summary>
    static byte[] mFencePattern = new byte[] { 1, 25, 231, 34, 13, 4, 0, 15 };

    /// <summary>
    /// Walks depth-first, each parent before its children. For a root with children A (which has
    /// child A1) and B, it yields root, A, A1, B. The child count is read once, before the first
    /// child is visited.
    /// </summary>
    public static IEnumerable<Transform> AllSubTransforms(this Transform root, bool returnRoot = true)
    {
        if (returnRoot)
        {
            yield return root;
        }

        var child = 0;
        var childTop = root.childCount;
        while (child < childTop)
        {
            var tr = root.GetChild(child);
            yield return tr;

            foreach (var subChild in AllSubTransforms(tr, false))
            {
                yield return subChild;
            }
            child++;
        }
    }

    public static bool IsChildOf(this Type type, Type typeParent)
    {
        var isSubclass = false;
        // Walks base types and includes type itself. Interfaces are never matched, and an
        // interface type ends at null instead of object.
        for (var parent = type; parent != null && parent != typeof(object); parent = parent.GetBaseType())
        {
            if (parent == typeParent)
            {
                isSubclass = true;
                break;
            }
        }
        return isSubclass;

    }

    public static void Write(this BinaryWriter Writer, Guid guid)
    {
        // Guid.ToByteArray gives 16 bytes, which ReadGuid reads back.
        Writer.Write(guid.ToByteArray());
    }
    public static Guid ReadGuid(this BinaryReader Reader)
    {
        return new Guid(Reader.ReadBytes(16));
    }


    public static void WriteFence(this BinaryWriter Writer)
    {
        Writer.WriteFence(mFencePattern);
    }

    public static void WriteFence(this BinaryWriter Writer, byte[] pattern)
    {
        Writer.Write(pattern);
    }

    public static void ReadFence(this BinaryReader Reader)
    {
        Reader.ReadFence(mFencePattern);
    }

    public static void ReadFence(this BinaryReader Reader, byte[] pattern)
    {
        // A mismatch only logs an error and does not throw. The pattern's length in bytes is
        // consumed either way.
        var bytes = Reader.ReadBytes(pattern.Length);

        var matched = true;
        for (var i = 0; i < pattern.Length; i++)
        {
            matched = matched && bytes[i] == pattern[i];
        }
        if (!matched)
        {
            Debug.LogError("ReadFence Error");
        }
    }

    public static void WriteVector2(this BinaryWriter Writer, Vector2 param)
    {
        Writer.Write(param.x);
        Writer.Write(param.y);
    }
    public static void WriteVector3(this BinaryWriter Writer, Vector3 param)
    {
        Writer.Write(param.x);
        Writer.Write(param.y);
        Writer.Write(param.z);
    }
    public static void WriteUTF8String(this BinaryWriter Writer, String param)
    {
        var bytes = Encoding.UTF8.GetBytes(param);
        // The length prefix is a 4-byte int holding the byte count, not BinaryWriter's own 7-bit
        // encoded string length, so read it back with ReadUTF8String.
        Writer.Write(bytes.Length);
        Writer.Write(bytes);
    }

    public static Vector2 ReadVector2(this BinaryReader Reader)
    {
        return new Vector2
        (
            Reader.ReadSingle(),
            Reader.ReadSingle()
        );
    }
    public static Vector3 ReadVector3(this BinaryReader Reader)
    {
        return new Vector3(
                                Reader.ReadSingle(),
                                Reader.ReadSingle(),
                                Reader.ReadSingle()
                                );
    }
    public static string ReadUTF8String(this BinaryReader Reader)
    {
        var byteCount = Reader.ReadInt32();
        // A zero or negative length reads no bytes and returns the empty string.
        if (byteCount > 0)
        {
            return new string(Encoding.UTF8.GetChars(Reader.ReadBytes(byteCount)));
        }
        else
        {
            return string.Empty;
        }
    }

    public static bool Intersect(this Rect a, Rect b)
    {
        // Touching edges do not count: a with xMax 5 and b with xMin 5 do not intersect.
        return
            (!(a.xMin >= b.xMax
            || a.xMax <= b.xMin
            || a.yMin >= b.yMax
            || a.yMax <= b.yMin));
    }

    public static void SetLayerRecursively(this GameObject RootGameObject, int Layer)
    {
        if (RootGameObject == null) return;
        RootGameObject.layer = Layer;
        // The array includes inactive objects and the root itself, so the root's layer is set
        // again here.
        var trs = RootGameObject.GetComponentsInChildren<Transform>(true);
        foreach (var tr in trs)
        {
            tr.gameObject.layer = Layer;
        }
    }
}
