/*
 * Cancelable callback that reports only Fail or Succeed, with no data.
 */
namespace ALNOMEX
{
	public interface IAsyncCallback : ICancelable
	{
		void Fail();

		void Succeed();
	}
}
