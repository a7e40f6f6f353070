/*
 * Cancelable callback whose success delivers two results of separate types; failure carries
 * nothing.
 */
namespace ALNOMEX
{
	public interface IAsyncCallbackS2<TResult, TResult2> : ICancelable
	{
		void Fail();

		void Succeed(TResult result, TResult2 result2);
	}
}
