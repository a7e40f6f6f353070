/*
 * Cancelable callback that delivers a TResult on success and nothing on failure.
 */
namespace ALNOMEX
{
	public interface IAsyncCallback<TResult> : ICancelable
	{
		void Fail();

		void Succeed(TResult result);
	}
}
