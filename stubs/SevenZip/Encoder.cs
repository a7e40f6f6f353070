// Replacement of the LZMA SDK's encoder: hands the work on to SharpCompress's LzmaStream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	/// <summary>
	/// SharpCompress takes the dictionary size, fast bytes and end marker; the other properties keep
	/// its own values (lc 3, lp 0, pb 2, bt4). The property bytes written tell which were used.
	/// Progress is not reported.
	/// </summary>
	public class Encoder : ISetCoderProperties, IWriteCoderProperties
	{
		LzmaEncoderProperties mProperties = LzmaEncoderProperties.Default;

		/// <summary>
		/// Refuses values LZMA refuses (a dictionary under 1 byte, fast bytes outside [5, 273]).
		/// </summary>
		public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
		{
			int dictionary = 1 << 20, fastBytes = 32; // SharpCompress's defaults
			bool endMarker = false;
			for (int i = 0; i < propIDs.Length; i++)
			{
				switch (propIDs[i])
				{
					case CoderPropID.DictionarySize: dictionary = (int)properties[i]; break;
					case CoderPropID.NumFastBytes: fastBytes = (int)properties[i]; break;
					case CoderPropID.EndMarker: endMarker = (bool)properties[i]; break;
				}
			}
			var encoderProperties = new LzmaEncoderProperties(endMarker, dictionary, fastBytes);
			// SharpCompress checks the values when it builds its encoder.
			new LzmaStream(encoderProperties, false, Stream.Null);
			mProperties = encoderProperties;
		}

		/// <summary>
		/// Writes the 5 property bytes: lc/lp/pb in one byte, then the dictionary size.
		/// </summary>
		public void WriteCoderProperties(Stream outStream)
		{
			var bytes = new LzmaStream(mProperties, false, Stream.Null).Properties;
			outStream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Compresses inStream to its end; the sizes are not used, as in LZMA.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			using (var lzma = new LzmaStream(mProperties, false, outStream))
			{
				inStream.CopyTo(lzma);
			}
		}
	}
}
