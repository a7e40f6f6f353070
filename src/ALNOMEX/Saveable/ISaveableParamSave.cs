/*
 * Save-side state: a BinaryWriter plus a settable context and format version number.
 */
using System.IO;

namespace ALNOMEX.Saveable
{
	public interface ISaveableParamSave
	{
		ISaveableContext Context { get; set; }

		BinaryWriter Writer { get; }

		int Version { get; set; }
	}
}
