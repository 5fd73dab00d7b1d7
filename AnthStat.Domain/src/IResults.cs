/*
 * Contract for an object that calculates scores for the Measurement it holds.
 */
namespace AnthStat.Domain
{
    public interface IResults
	{
		Measurement Measurement {get;}
	    void CalculateScores();	    
	}
}
