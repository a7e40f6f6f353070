/*
 * Four DateTime serialization modes; Local is zero, so it is the default value.
 */
namespace Mono.Xml
{
	public enum XmlDateTimeSerializationMode
	{
		Local,
		Utc,
		Unspecified,
		RoundtripKind
	}
}
