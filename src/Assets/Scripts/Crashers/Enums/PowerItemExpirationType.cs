/*
 * How a power item expires: by charges, by time, or permanent.
 */
namespace Crashers  
{
	public enum PowerItemExpirationType
	{
		Charges,
		Time,
		Permanent,
	}
}
