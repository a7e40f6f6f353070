/*
 * Cancelable object that also collects further ICancelable items through Add.
 */
namespace ALNOMEX
{
	public interface ICancelableBunch : ICancelable
	{
		void Add(ICancelable item);
	}
}
