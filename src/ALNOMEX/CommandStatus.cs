/*
 * Three-state command outcome; Undefined is zero, so it is the default value.
 */
namespace ALNOMEX
{
	public enum CommandStatus
	{
		Undefined,
		Ok,
		Error
	}
}
