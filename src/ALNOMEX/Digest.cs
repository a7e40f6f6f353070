/*
 * Adds byte-array and string extensions for hashing to lowercase hex, Base64 conversion, stream
 * copying and two compression formats. The string hash overloads encode the text as UTF-8 and pass
 * the bytes to the byte overloads, which hash them and format the result with ToHexString. Null
 * text or data is hashed as zero bytes rather than throwing. Deflate and Inflate wrap
 * System.IO.Compression. CompressLZMA and DecompressLZMA use the SevenZip LZMA coder with their
 * own header: five property bytes, a four-byte original length, then the compressed stream, so
 * DecompressLZMA expects exactly the layout CompressLZMA writes.
 */
using ALNOMEX;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using UnitTest;
using SevenZip;
using SevenZip.Compression.LZMA;
using Encoder = SevenZip.Compression.LZMA.Encoder;
using Decoder = SevenZip.Compression.LZMA.Decoder;


namespace ALNOMEX
{
    public static class Digest
    {
        /// <summary>
        /// Zero-length array used in place of null input, so hashing and hex formatting treat null
        /// like empty data.
        /// </summary>
        static byte[] EmptyData = new byte[0];

        public static string MD5(this string text)
        {
            // Null text hashes the same as an empty string, so both give the digest of zero bytes.
            var data = Encoding.UTF8.GetBytes(text ?? String.Empty);
            return MD5(data);
        }

        public static string SHA1(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? String.Empty);
            return SHA1(data);
        }

        public static string SHA256(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? String.Empty);
            return SHA256(data);
        }

        public static string SHA384(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? String.Empty);
            return SHA384(data);
        }

        public static string SHA512(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? String.Empty);
            return SHA512(data);
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte with no separators, e.g. { 0x0A, 0xFF } becomes
        /// "0aff"; a null array yields an empty string.
        /// </summary>
        public static string ToHexString(this byte[] data)
        {
            data = data ?? EmptyData;
            // The capacity covers exactly two characters per byte plus one spare, so the builder
            // never has to grow.
            var builder = new StringBuilder(data.Length * 2 + 1);
            foreach (var b in data)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }

        public static string MD5(this byte[] data)
        {
            // Each call creates a new hash object instead of sharing one. The hex result is 32
            // characters for MD5's 16 bytes, 40 for SHA1, 64 for SHA256, 96 for SHA384 and 128 for
            // SHA512.
            var hash = MD5CryptoServiceProvider.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA1(this byte[] data)
        {
            var hash = SHA1Managed.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA256(this byte[] data)
        {
            var hash = SHA256Managed.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA384(this byte[] data)
        {
            var hash = SHA384Managed.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA512(this byte[] data)
        {
            var hash = SHA512Managed.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string ToBase64(this byte[] data)
        {
            // Unlike the hash methods, null is passed through as null instead of being treated as
            // empty.
            if (data == null) return null;
            return Convert.ToBase64String(data);
        }

        public static byte[] FromBase64(this string base64)
        {
            if (base64 == null) return null;
            // Text that is not valid Base64 makes Convert.FromBase64String throw FormatException.
            return Convert.FromBase64String(base64);
        }

        /// <summary>
        /// Copies in chunks of up to bufferSize bytes until Read returns 0, then returns the total
        /// written; e.g. 25000 bytes with the default 10240 buffer take writes of 10240, 10240 and
        /// 4520. Where Stream has its own CopyTo(Stream) instance method, a call without a buffer
        /// size binds to that method instead of this extension.
        /// </summary>
        public static long CopyTo(this Stream input, Stream output, int bufferSize = 10240)
        {
            var buffer = new byte[bufferSize];
            long total = 0;

            while (true)
            {
                var count = input.Read(buffer, 0, buffer.Length);
                if (count == 0) return total;

                output.Write(buffer, 0, count);
                total += count;
            }
        }

        /// <summary>
        /// Callers get a compiler warning carrying this message; the result is raw Deflate data
        /// with no zlib or gzip header.
        /// </summary>
        [Obsolete("DONT_USE_ON_UNITY")]
        public static byte[] Deflate(this byte[] data)
        {
            if (data == null) return null;

            using (var output = new MemoryStream())
            {
                // Both streams are disposed at the end of this inner block, so DeflateStream
                // writes out its final buffered block before output.ToArray reads the bytes.
                // ToArray still works after DeflateStream has closed the MemoryStream.
                using (var zip = new DeflateStream(output, CompressionMode.Compress))
                using (var input = new MemoryStream(data, 0, data.Length, false, true))
                {
                    input.CopyTo(zip);
                }
                return output.ToArray();
            }
        }

        [Obsolete("DONT_USE_ON_UNITY")]
        public static byte[] Inflate(this byte[] data)
        {
            if (data == null) return null;

            // Expects raw Deflate data such as Deflate produces; the DeflateStream owns the inner
            // MemoryStream and disposes it along with itself.
            using (var input = new DeflateStream(new MemoryStream(data, 0, data.Length, false, true), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// Because of ConditionalAttribute, calls to this method are compiled only when
        /// UNITY_EDITOR is defined. The input is three 128-character SHA512 hex strings, 384 UTF-8
        /// bytes, checked for a byte-exact LZMA round trip.
        /// </summary>
        [ConditionalAttribute("UNITY_EDITOR")]
        [TestMethod]
        static void TestLZMA()
        {
            var test = Encoding.UTF8.GetBytes("test".SHA512() + "asd".SHA512() + "zz".SHA512());
            Assert.Equal(test, CompressLZMA(test).DecompressLZMA());

        }
        /// <summary>
        /// Configures the encoder for a single buffer: a dictionary size scaled to the input, an
        /// end-of-stream marker, and fixed literal and position context settings.
        /// </summary>
        static void SetupLZMA(Encoder e, int dataLen)
        {
            // Rounded down to a multiple of 1024, at least 1024 (LZMA refuses 0) and capped at
            // 32768; e.g. 5000 bytes gives 4096.
            Int32 dictionary = Math.Min((1 << 15), Math.Max(1 << 10, dataLen / 1024 * 1024));
            Int32 eos = 1; // write "end of stream" marker

            Int32 lc = 2; // [0, 8], default 3
            Int32 lp = 3; // [0, 4], default 0
            Int32 pb = 0; // [0, 4], default 2

            Int32 numFastBytes = 128; // [5, 273]
            Int32 algorithm = 2; // 2 - best
            string mf = "bt4"; // "bt2", "bt3", "bt4", "hc4" - best, "hc5" - worse

            // propIDs and properties are paired by index, so pb sits second to match PosStateBits
            // and lc third to match LitContextBits; reordering one array without the other assigns
            // values to the wrong properties.
            CoderPropID[] propIDs = {
            CoderPropID.DictionarySize,
            CoderPropID.PosStateBits,
            CoderPropID.LitContextBits,
            CoderPropID.LitPosBits,
            CoderPropID.Algorithm,
            CoderPropID.NumFastBytes,
            CoderPropID.MatchFinder,
            CoderPropID.EndMarker
        };
            object[] properties = {
            dictionary,
            pb,
            lc,
            lp,
            algorithm,
            numFastBytes,
            mf,
            1 == eos
        };

            // EndMarker receives the bool produced by 1 == eos, not the int itself.
            e.SetCoderProperties(propIDs, properties);
        }

        public static byte[] CompressLZMA(this byte[] data)
        {
            if (data == null) return null;

            var encoder = new Encoder();
            SetupLZMA(encoder, data.Length);

            // The starting capacity guesses the output at 75% of the input with a floor of 16;
            // e.g. 1000 input bytes reserve 750. The stream still grows if compression does worse.
            int initialCapacity = Math.Max(16, (data.Length * 75) / 100);
            using (var output = new MemoryStream(initialCapacity))
            {
                // DecompressLZMA depends on this header order: the coder properties first (five
                // bytes), then the uncompressed length as four bytes in BitConverter's machine
                // byte order.
                encoder.WriteCoderProperties(output);
                output.Write(BitConverter.GetBytes(data.Length), 0, 4);
                // The input MemoryStream is read-only with its buffer exposed; Code compresses all
                // of it into output, after the header.
                encoder.Code(new MemoryStream(data, 0, data.Length, false, true), output, 0, 0, null);

                return output.ToArray();
            }
        }

        /// <summary>
        /// Reverses CompressLZMA. It reads the length stored after the five property bytes,
        /// configures the decoder from those property bytes and decodes the rest of the array.
        /// </summary>
        public static byte[] DecompressLZMA(this byte[] data)
        {
            if (data == null) return null;

            const int propsSize = 5;
            const int integerSize = 4;
            const int inputOffset = propsSize + integerSize;

            // Anything shorter than nine bytes cannot hold the header and is rejected with
            // ArgumentException; longer but corrupt data is left to the decoder.
            if (data.Length < inputOffset)
                throw new ArgumentException("Bad LZMA stream. Props not found.");

            int ptr = propsSize;
            // ReadInt32 reads bytes 5 to 8 and advances ptr from 5 to 9, where the compressed
            // stream begins.
            int outputLength = data.ReadInt32(ref ptr);

            var decoder = new Decoder();
            // The whole array is passed in; the decoder takes its settings from the leading five
            // property bytes.
            decoder.SetDecoderProperties(data);

            // outputLength both presizes the output buffer and tells Code how many bytes to
            // produce.
            using (var output = new MemoryStream(outputLength))
            using (var input = new MemoryStream(data, ptr, data.Length - ptr, false, true))
            {
                decoder.Code(input, output, input.Length, outputLength, null);
                return output.ToArray();
            }
        }
    }
}
