/*
 * Cancelable callback whose failure carries a TError but whose success carries nothing.
 */
namespace ALNOMEX
{
	public interface IAsyncCallbackNoResult<TError> : ICancelable
	{
		void Fail(TError error);

		void Succeed();
	}
}
