/*
 * Enumerates sex, with Male as 0 and Female as 1.
 */
namespace AnthStat.Domain
{
	public enum Sex {
		Male=0, Female=1
	}
}
