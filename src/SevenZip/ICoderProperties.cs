/*
 * Three separate property contracts: set coder properties by an array of IDs with matching values,
 * set decoder properties from bytes, and write properties to a stream.
 */
using System.IO;

namespace SevenZip
{
	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	}
	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}
	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(Stream outStream);
	}
}
