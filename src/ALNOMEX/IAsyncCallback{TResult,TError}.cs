/*
 * Cancelable callback that delivers a TResult on success or a TError on failure.
 */
namespace ALNOMEX
{
	public interface IAsyncCallback<TResult, TError> : ICancelable
	{
		void Fail(TError error);

		void Succeed(TResult result);
	}
}
