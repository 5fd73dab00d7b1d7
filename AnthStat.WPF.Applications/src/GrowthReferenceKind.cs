namespace AnthStat.WPF.Applications.Models
{
	/// <summary>
	/// The reference a growth chart draws: the WHO standards and reference, or the CDC 2000
	/// charts.
	/// </summary>
	public enum GrowthReferenceKind
	{
		WHO2006,
		CDC
	}
}
