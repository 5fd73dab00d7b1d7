/*
 * Enumerates the two data capture modes, numbered 0 and 1.
 */
namespace AnthStat.Domain
{
	public enum DataCaptureMode
	{
		IndividualAssessments = 0, NutritionalSurvey=1
	}
}
