/*
 * Interns strings in a list so each distinct string gets a stable integer index, and hands out
 * Name values that hold the pool and that index. Write and Read stream the string table,
 * optionally followed by a list of Names stored as bare indices. In compact mode the index width
 * shrinks with the table size. Names are equal only when they share the same pool object and the
 * same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class NamePool
{

    #region IWriter IReader

    /// <summary>
    /// The reader and writer cover only the types used here: byte, UInt16 and int for counts and
    /// indices, plus strings.
    /// </summary>
    public interface IWriter
    {
        void Write(byte v);
        void Write(UInt16 v);
        void Write(int v);
        void Write(string v);
    }

    public interface IReader
    {
        byte ReadByte();
        UInt16 ReadUInt16();
        int ReadInt32();
        String ReadString();
    }
    #endregion

    public enum ReadWriteModeEnum
    {
        Full,
        Compact
    }


    public class Name
    {
        #region public interface
        private NamePool poolRef;
        private int index;

        public Name(NamePool pool, string str)
        {
            poolRef = pool;
            // Interning returns the existing index for a string already in the pool, so two Names
            // made from "a" compare equal.
            index = poolRef.FindOrCreateStringIndex(str);

        }

        public Name(NamePool pool, int index)
        {
            poolRef = pool;
            // The index is stored as given, and ToString later looks it up in the pool's list.
            this.index = index;
        }

        public int Index
        {
            get { return index; }
        }


        #region Operator Overrides.
        private static bool IsValueEqual(Name a, Name b)
        {
            bool IsANull = ReferenceEquals(a, null);
            bool IsBNull = ReferenceEquals(b, null);

            // Two nulls count as equal, while a single null does not.
            if (IsANull)
            {
                if (IsBNull) return true;
            }
            if (IsANull || IsBNull) return false;

            return
            ReferenceEquals(a.poolRef, b.poolRef) &&
            a.Index == b.Index;
        }

        public override string ToString()
        {
            return poolRef.strings[this.index];
        }

        public override bool Equals(object obj)
        {
            Name n = obj as Name;
            if (ReferenceEquals(n, null)) return false;
            return IsValueEqual(this, n);
        }


        public bool Equals(Name obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            return IsValueEqual(this, obj);
        }

        public override int GetHashCode()
        {
            // Combines the index with the pool's hash to match the equality rule, so equal Names
            // always hash alike.
            return index.GetHashCode() ^ poolRef.GetHashCode();
        }

        /// <summary>
        /// A null Name throws here, since ToString is called on it.
        /// </summary>
        public static implicit operator string(Name n) { return n.ToString(); }

        public static bool operator ==(Name first, Name second) { return IsValueEqual(first, second); }

        public static bool operator !=(Name first, Name second) { return !IsValueEqual(first, second); }


        #endregion


        #endregion
    }



    //streaming and pooling info
    List<string> strings = new List<string>();
    /// <summary>
    /// Lookup for interning. Read fills it too, so a loaded string interns to its loaded index.
    /// </summary>
    Dictionary<string, int> stringToIntMap = new Dictionary<string, int>();


    public NamePool()
    {


    }

    /// <summary>
    /// Full layout: an int count, then each string in index order. Reading this back into an empty
    /// pool restores the same indices.
    /// </summary>
    public void Write(IWriter writer)
    {
        int count = strings.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            writer.Write(strings[i]);
        }
    }

    public void Write(IWriter writer, ReadWriteModeEnum mode, List<Name> linkedNames)
    {
        int count = strings.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            writer.Write(strings[i]);
        }


        //Select writer
        Action<int> indexwriter = (val) => { writer.Write(val); };
        switch (mode)
        {
            //for compact mode(dynamic size)
            case ReadWriteModeEnum.Compact:
                // The width follows the string count, not the largest index written. For example,
                // 300 strings use UInt16 for every index, while 70,000 fall through to the 4-byte
                // int.
                if (count <= byte.MaxValue)
                    indexwriter = (val) => { writer.Write((byte)val); };
                else if (count <= UInt16.MaxValue)
                    indexwriter = (val) => { writer.Write((UInt16)val); };
                break;
        }

        // The linked-name count is always a 4-byte int, whatever the mode.
        writer.Write(linkedNames.Count);
        for (int i = 0; i < linkedNames.Count; i++)
        {
            indexwriter(linkedNames[i].Index);
        }
    }

    public void Read(IReader reader)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string str = reader.ReadString();
            FindOrCreateStringIndex(str);
        }
    }

    /// <summary>
    /// Mirrors the compact Write. Strings are interned after any already in the pool, so reading
    /// into a pool that is not empty shifts the indices.
    /// </summary>
    public void Read(IReader reader, ReadWriteModeEnum mode, List<Name> linkedNames)
    {
        // The string count read here sets the index width, the same way the writer chose it.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string str = reader.ReadString();
            FindOrCreateStringIndex(str);
        }

        Func<int> indexreader = () => { return reader.ReadInt32(); };
        switch (mode)
        {
            case ReadWriteModeEnum.Compact:
                if (count <= byte.MaxValue)
                    indexreader = () => { return reader.ReadByte(); };
                else if (count <= UInt16.MaxValue)
                    indexreader = () => { return reader.ReadUInt16(); };
                break;
        }


        int linkedNameCount = reader.ReadInt32();
        for (int i = 0; i < linkedNameCount; i++)
        {
            int index = indexreader();
            // These Names are bound to this pool, so they equal only Names from this same pool.
            Name n = new Name(this, index);
            linkedNames.Add(n);
        }
    }


    // Find or create string index
    int FindOrCreateStringIndex(string nameString)
    {
        int index = 0;
        // A string already present returns its existing index and is not added again.
        if (stringToIntMap.ContainsKey(nameString))
        {
            index = stringToIntMap[nameString];
        }
        else
        {
            index = strings.Count;
            strings.Add(nameString);
            stringToIntMap.Add(nameString, index);
        }
        return index;
    }

    public Name CreateName(string str)
    {
        return new Name(this, str);
    }
}
