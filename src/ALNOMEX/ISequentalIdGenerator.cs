/*
 * Source of long identifiers, handed out one per GetNextId call.
 */
namespace ALNOMEX
{
	public interface ISequentalIdGenerator
	{
		long GetNextId();
	}
}
