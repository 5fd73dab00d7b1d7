/*
 * Computes CDC z-scores from a measurement's sizes, its age and the person's sex. For each
 * indicator it picks a table name by age band and passes it to LmsReference, then turns each z
 * into a percentile. The percentiles read the z values set just before them, so the z assignments
 * must run first. A null z gives a null percentile.
 */
namespace AnthStat.Domain
{
    /// <summary>
    /// The CDC 2000 z-scores and percentiles of a measurement.
    /// </summary>
    public class ResultsCDC : IResults
    {
        /// <summary>
        /// The Measurement constructor passes itself here, so the scores always read that
        /// measurement's current fields.
        /// </summary>
        public ResultsCDC(Measurement measurement)
        {
            this.Measurement = measurement;
        }

        public Measurement Measurement { get; private set; }

        public double? BMIForAgeZ { get; set; }
        public double? BMIForAgeP { get; set; }
        public double? StatureForAgeZ { get; set; }
        public double? StatureForAgeP { get; set; }
        public double? WeightForAgeZ { get; set; }
        public double? WeightForAgeP { get; set; }
        public double? WeightForStatureZ { get; set; }
        public double? WeightForStatureP { get; set; }
        public double? HeadCircumferenceForAgeZ { get; set; }
        public double? HeadCircumferenceForAgeP { get; set; }

        /// <summary>
        /// Infant tables below 24 months, the 2 to 20 year tables from then on; BMI only from 24
        /// months. A missing size, or an age or size outside its table, gives null.
        /// </summary>
        public void CalculateScores()
        {
            Measurement m = this.Measurement;
            Sex sex = m.Person.Sex;
            // Dividing by the average month length gives the age in months. For example, 730.5
            // days / 30.4375 = 24.0 months, which is not infant, so the 2 to 20 year tables are
            // used.
            double months = m.AgeDays / LmsReference.DaysPerMonth;
            bool isInfant = months < 24;

            this.WeightForAgeZ = LmsReference.GetZScore(isInfant ? "wtageinf" : "wtage", sex, months, m.Weight);
            this.StatureForAgeZ = LmsReference.GetZScore(isInfant ? "lenageinf" : "statage", sex, months, m.Height);
            // Here the table's x is the height rather than the age. With Height missing, the
            // result is null without any table lookup.
            this.WeightForStatureZ = m.Height.HasValue ? LmsReference.GetZScore(isInfant ? "wtleninf" : "wtstat", sex, m.Height.Value, m.Weight) : null;
            // Below 24 months BMI stays null even when BodyMassIndex is set.
            this.BMIForAgeZ = isInfant ? null : LmsReference.GetZScore("bmiagerev", sex, months, m.BodyMassIndex);
            // Head circumference uses the same table name at every age. An age past the table's
            // last row makes GetLms return null, so the z is null.
            this.HeadCircumferenceForAgeZ = LmsReference.GetZScore("hcageinf", sex, months, m.HeadCircumference);

            // Each percentile comes from the z assigned above.
            this.WeightForAgeP = LmsReference.GetPercentile(this.WeightForAgeZ);
            this.StatureForAgeP = LmsReference.GetPercentile(this.StatureForAgeZ);
            this.WeightForStatureP = LmsReference.GetPercentile(this.WeightForStatureZ);
            this.BMIForAgeP = LmsReference.GetPercentile(this.BMIForAgeZ);
            this.HeadCircumferenceForAgeP = LmsReference.GetPercentile(this.HeadCircumferenceForAgeZ);
        }
    }
}
