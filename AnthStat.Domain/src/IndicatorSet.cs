/*
 * Enumerates three indicator sets; the unnumbered members take 1 and 2.
 */
namespace AnthStat.Domain
{
	public enum IndicatorSet 
	{
		WHO2006=0, 
		WHO2007, 
		WHO20062007
	}  
}
