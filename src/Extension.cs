/*
 * General extension methods: enumeration and grid-neighbour helpers, random picks, null-or-empty
 * checks, and a binary format for string dictionaries. Store writes a count fence and a 7-bit
 * encoded count, then, for a nonzero count, a begin fence, key/value string pairs and an end
 * fence. Restore reads the same sequence back, so the two must stay in step. The IInfo overloads
 * pass an IInfo object through an InfoStorage wrapped around a temporary dictionary, and that
 * dictionary is what gets written or read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public static class Extension {
    public static void ForEach<T>( this IEnumerable<T> ie, Action<T> action )
    {
        foreach (var i in ie) {
            action( i );
        }
    }

    /// <summary>
    /// Yields the four side neighbours in a fixed order: y minus step, x plus step, y plus step, x
    /// minus step.
    /// </summary>
    public static IEnumerable<Vector2> GetNeighbors4( this Vector2 v, float step_x = 1, float step_y = 1 )
	{
		yield return new Vector2( v.x, v.y - step_y );
		yield return new Vector2( v.x + step_x, v.y );
		yield return new Vector2( v.x, v.y + step_y );
		yield return new Vector2( v.x - step_x, v.y );
	}
	
	/// <summary>
	/// Yields the eight neighbours, starting at y minus step and passing through each diagonal in
	/// between, in the same rotation as GetNeighbors4.
	/// </summary>
	public static IEnumerable<Vector2> GetNeighbors8( this Vector2 v, float step_x = 1, float step_y = 1 )
	{
		yield return new Vector2( v.x, v.y - step_y );
		yield return new Vector2( v.x + step_x, v.y - step_y );

		yield return new Vector2( v.x + step_x, v.y );
		yield return new Vector2( v.x + step_x, v.y + step_y );

		yield return new Vector2( v.x, v.y + step_y );
		yield return new Vector2( v.x - step_x, v.y + step_y );

		yield return new Vector2( v.x - step_x, v.y );
		yield return new Vector2( v.x - step_x, v.y - step_y );
	}

    #region Info 

    private static readonly byte[] dictionaryCountFence = Encoding.ASCII.GetBytes( "!" );
    private static readonly byte[] beginDictionaryFence = Encoding.ASCII.GetBytes( "<dict>" );
    private static readonly byte[] endDictionaryFence = Encoding.ASCII.GetBytes( "</dict>" );

    public static void Store( this IDictionary<string,string> info, BinaryWriter writer )
    {
        writer.WriteFence( dictionaryCountFence );
        // Counts only non-null values, matching the entries the loop below writes, since null
        // values are logged and skipped.
        var count = info.Count( el => el.Value != null );
        writer.Write7BitEncodedInt( count );

        if (count == 0) {
            return;
        }

        writer.WriteFence( beginDictionaryFence );

        foreach (var el in info) {
            if (el.Value == null) {
                ALNOMEX.Log.Error( "null-value for key " + el.Key + " skipped" );
            } else {
                writer.Write( el.Key );
                writer.Write( el.Value );
            }
        }

        writer.WriteFence( endDictionaryFence );
    }

    static readonly InfoStorage EmptyReadonlyStorage = new InfoStorage( null, null, true );

    public static void Restore( this IDictionary<string, string> info, BinaryReader reader )
    {
        // Cleared first, so the result holds only entries read here; a duplicate key in the stream
        // makes Add throw.
        info.Clear();
        reader.ReadFence( dictionaryCountFence );

        int count = reader.Read7BitEncodedInt();

        // A zero count was written without begin and end fences, so none are read.
        if (count == 0) {
            return;
        }

        reader.ReadFence( beginDictionaryFence );

        for (int i = 0; i != count; ++i) {
            var key = reader.ReadString();
            var value = reader.ReadString();
            info.Add( key, value );
        }

        reader.ReadFence( endDictionaryFence );
    }

    public static void Store( this IInfo info, BinaryWriter writer )
    {
        var t = new Dictionary<string, string>();
        var w = new InfoStorage( t, null, false );
        info.Store( w );
        t.Store( writer );
    }

    public static void Restore( this IInfo info, BinaryReader reader )
    {
        // With no reader, the IInfo restores from a shared empty storage instead of reading a
        // stream.
        if (reader == null) {
            info.Restore( EmptyReadonlyStorage );
            return;
        }

        var t = new Dictionary<string, string>();
        var w = new InfoStorage( t, null, true );
        t.Restore( reader );
        info.Restore( w );
    }

    #endregion Info
    
    public static void Write7BitEncodedInt( this BinaryWriter writer, int value )
    {
        // Works on the unsigned value, so a negative int is written as five bytes. Each byte
        // carries seven low bits, with the high bit set when more bytes follow; for 300 it writes
        // 0xAC, then 0x02.
        uint rest = (uint)value;
        while (rest >= 0x80u) {
            writer.Write( (byte)(rest | 0x80u) );
            rest = rest >> 7;
        }
        writer.Write( (byte)rest );
    }

    public static int Read7BitEncodedInt( this BinaryReader reader )
    {
        byte b;
        int value = 0;
        int shift = 0;
        do {
            // After five bytes (35 bits), another continuation bit means the input is not a valid
            // encoded int.
            if (shift == 35) {
                throw new FormatException( "Format_Bad7BitInt32" );
            }
            b = reader.ReadByte();
            value |= (b & 127) << shift;
            shift += 7;
        } while ((b & 128) != 0);
        return value;
    }

    public static bool TryGetRandomElement<T>( this IList<T> collection, out T element )
    {
        if (collection == null || collection.Count == 0) {
            element = default( T );
            return false;
        }
        // Unity's integer Random.Range excludes the upper bound, so every index from 0 to Count-1
        // can be chosen.
        element = collection[UnityEngine.Random.Range( 0, collection.Count )];
        return true;
    }

    public static T GetRandomElement<T>( this IList<T> list, [Optional] T defValue )
    {
        T value;
        return TryGetRandomElement( list, out value ) ? value : defValue;
    }



    public static bool IsNullOrEmpty( this string text )
    {
        return string.IsNullOrEmpty( text );
    }

    public static bool IsNullOrEmpty<T>( this IList<T> text )
    {
        return text == null || text.Count == 0;
    }

    public static void Fire( this CancelAction action )
    {
        if (action != null) {
            action();
        }
    }

}
