// Replacement of the LZMA SDK's SevenZip.CoderPropID: the coder properties that Digest sets.
namespace SevenZip
{
	public enum CoderPropID
	{
		DictionarySize,
		PosStateBits,
		LitContextBits,
		LitPosBits,
		Algorithm,
		NumFastBytes,
		MatchFinder,
		EndMarker
	}
}
