/*
 * Defines the fixed-size header written before saved data, and the parameter objects that carry a
 * BinaryWriter or BinaryReader, a format version and an optional context to save and load code.
 * The header stores its own size first, so a reader can skip fields it does not know.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Rect = UnityEngine.Rect;
using Vector3 = UnityEngine.Vector3;
using Debug = UnityEngine.Debug;
using Color = UnityEngine.Color;
namespace ALNOMEX.Saveable
{
    public abstract class ISaveableContext
    {
    }

    public class SaveableHeader
    {
        public int version = 0;
        /// <summary>
        /// Total header bytes, this size field included. The default 16 holds 4 bytes of size, 4 of
        /// version and 8 zero padding bytes.
        /// </summary>
        public int headerSize = 16;

        public void Save(BinaryWriter writer)
        {
            writer.Write(headerSize);
            writer.Write(version);
            const int writeCount = 4 + 4;
            var bytesToSkip = headerSize - writeCount;
            if (bytesToSkip > 0)
            {
                writer.Write(new byte[bytesToSkip]);
            }
        }


        public static SaveableHeader FromReader(BinaryReader reader)
        {
            var header = new SaveableHeader();
            header.headerSize = reader.ReadInt32();
            var bytesToRead = header.headerSize - 4;
            // Reads the rest of the header as one block, so the stream ends up at the data. With
            // headerSize 16 it reads 12 bytes, takes the version from the first 4 and skips the
            // other 8.
            var buffer = reader.ReadBytes(bytesToRead);
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                using (BinaryReader binReader = new BinaryReader(ms))
                {
                    header.version = binReader.ReadInt32();
                }
            }


            return header;
        }
    }

    public class SaveableParamSaveDefault : ISaveableParamSave
    {
        protected BinaryWriter writer;
        public SaveableParamSaveDefault(BinaryWriter writer, int version)
        {
            this.writer = writer;
            Version = version;
        }

        public BinaryWriter Writer
        {
            get { return writer; }
        }


        public int Version { get; set; }
        public ISaveableContext Context { get; set; }
    }

    public class SaveableParamLoadDefault : ISaveableParamLoad
    {
        protected BinaryReader reader;
        public SaveableParamLoadDefault(BinaryReader reader, int version)
        {
            this.reader = reader;
            Version = version;
        }

        public BinaryReader Reader
        {
            get { return reader; }
        }

        public int Version { get; set; }
        public ISaveableContext Context { get; set; }
    }
}
