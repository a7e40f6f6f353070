/*
 * Progress sink that receives the input and output sizes reached so far, as longs.
 */
namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}
}
