/*
 * Exposes a read-only sensor code, which alarm-start handlers receive.
 */
namespace IXVOTEC.MSRP.KJACommon
{
	public interface IKJSensorValueInfo
	{
		string GetSensorCode
		{ get;}
	}
}
