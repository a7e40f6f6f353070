// Replacement of the LZMA SDK's decoder: hands the work on to SharpCompress's Decoder.
using System.IO;

namespace SevenZip.Compression.LZMA
{
	/// <summary>
	/// Progress is not reported.
	/// </summary>
	public class Decoder : ISetDecoderProperties
	{
		readonly SharpCompress.Compressors.LZMA.Decoder mDecoder = new SharpCompress.Compressors.LZMA.Decoder();

		/// <summary>
		/// Reads the first 5 bytes: lc/lp/pb, then the dictionary size.
		/// </summary>
		public void SetDecoderProperties(byte[] properties)
		{
			mDecoder.SetDecoderProperties(properties);
		}

		/// <summary>
		/// Decodes until outSize bytes are written or the end marker is read.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			mDecoder.Code(inStream, outStream, inSize, outSize, null);
		}
	}
}
