/*
 * Result codes for backend commands, stored as long: 0 is success, -1 undefined, 1 to 5 name
 * network and response-format failures, and the 300, 400 and 500 ranges name further errors.
 */
namespace ALNOMEX
{
	public enum CommandCode : long
	{
		ERR_UNDEFINED = -1L,
		ERR_SUCCESS = 0L,
		ERR_NETWORK_ERROR = 1L,
		ERR_RESPONCE_FORMAT_NOT_JSON = 2L,
		ERR_RESPONCE_FORMAT_CMD_ID = 3L,
		ERR_RESPONCE_FORMAT_DATA_NOT_SET = 4L,
		ERR_RESPONCE_FORMAT_NOT_OBJECT = 5L,
		ERR_VERSION = 400L,
		ERR_AUTHORIZATION_REQUIRED_FOR_METHOD = 401L,
		ERR_REQUEST_FORMAT = 411L,
		ERR_DEVICE_CHANGED = 450L,
		ERR_SESSION_EXPIRED = 451L,
		ERR_OLD_API_VERSION = 452L,
		ERR_MAINTENANCE_MODE = 453L,
		ERR_USER_CREATE_SIGN = 454L,
		ERR_USER_CREATE_EXISTS = 455L,
		ERR_CMD_EXISTS = 550L,
		ERR_AUTH_REQUIRED = 551L,
		ERR_INVALID_METHOD = 552L,
		ERR_NO_PARAM = 553L,
		/// <summary>
		/// Listed last, but this 300 range is numerically the lowest.
		/// </summary>
		ERR_BUILDING = 300L,
		ERR_QUEST_NOT_FOUND = 301L,
		ERR_NOTICE_NOT_FOUND = 302L,
		ERR_USER_NOT_FOUND = 303L,
		ERR_OS = 304L
	}
}
