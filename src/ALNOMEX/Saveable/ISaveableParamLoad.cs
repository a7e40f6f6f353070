/*
 * Load-side state: a BinaryReader plus a settable context and format version number.
 */
using System.IO;

namespace ALNOMEX.Saveable
{
	public interface ISaveableParamLoad
	{
		ISaveableContext Context { get; set; }

		BinaryReader Reader { get; }

		int Version { get; set; }
	}
}
