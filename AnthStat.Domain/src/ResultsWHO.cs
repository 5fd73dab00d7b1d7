/*
 * Computes WHO z-scores for a measurement. Below 1827 days it uses tables indexed by age in days.
 * From 1827 days on it uses tables indexed in months. Each z is then turned into a percentile.
 * Most indicators go through GetRestrictedZScore, which rescales z beyond ±3, while
 * stature-for-age and head circumference use the plain LMS z. Every z is written on each call, so
 * rerunning after the age crosses 1827 days leaves no stale values from the other branch.
 */
namespace AnthStat.Domain
{
    /// <summary>
    /// The WHO z-scores and percentiles of a measurement: the 2006 standards below 1827 days, the
    /// 2007 reference from then to 228 months.
    /// </summary>
    public class ResultsWHO : IResults
    {
        public ResultsWHO(Measurement measurement)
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
        public double? SSFForAgeZ { get; set; }
        public double? SSFForAgeP { get; set; }
        public double? TSFForAgeZ { get; set; }
        public double? TSFForAgeP { get; set; }
        public double? MidUpperArmCircumferenceForAgeZ { get; set; }
        public double? MidUpperArmCircumferenceForAgeP { get; set; }

        /// <summary>
        /// With oedema, weight-for-age, weight-for-stature and BMI stay null. A missing size, or an
        /// age or size outside its table, gives null.
        /// </summary>
        public void CalculateScores()
        {
            Measurement m = this.Measurement;
            Sex sex = m.Person.Sex;
            double days = m.AgeDays;
            // A null y gives a null z, so with oedema both weight-for-age and weight-for-stature
            // come out null.
            double? weight = m.HasOedema ? null : m.Weight;

            // The branch from 1827 days on does not set these five scores, so they are cleared
            // here first.
            this.HeadCircumferenceForAgeZ = null;
            this.MidUpperArmCircumferenceForAgeZ = null;
            this.SSFForAgeZ = null;
            this.TSFForAgeZ = null;
            this.WeightForStatureZ = null;

            if (days < 1827)
            {
                // Length below 731 days, height from then on: a stature measured the other way
                // is moved by 0.7 cm.
                double? stature = m.Height;
                // For example, a standing height of 75.0 cm at 400 days becomes 75.7, and a lying
                // length of 90.0 cm at 800 days becomes 89.3. A lying length at 400 days is
                // unchanged. A null Height stays null through the nullable arithmetic.
                if (days < 731 && !m.IsRecumbent)
                {
                    stature += 0.7;
                }
                else if (days >= 731 && m.IsRecumbent)
                {
                    stature -= 0.7;
                }

                this.WeightForAgeZ = GetRestrictedZScore("weianthro", sex, days, weight);
                // Stature-for-age is not rescaled beyond ±3.
                this.StatureForAgeZ = LmsReference.GetZScore("lenanthro", sex, days, stature);
                this.BMIForAgeZ = GetRestrictedZScore("bmianthro", sex, days, m.HasOedema ? null : m.BodyMassIndex);
                this.HeadCircumferenceForAgeZ = LmsReference.GetZScore("hcanthro", sex, days, m.HeadCircumference);
                this.MidUpperArmCircumferenceForAgeZ = GetRestrictedZScore("acanthro", sex, days, m.MidUpperArmCircumference);
                this.SSFForAgeZ = GetRestrictedZScore("ssanthro", sex, days, m.SubscapularSkinfold);
                this.TSFForAgeZ = GetRestrictedZScore("tsanthro", sex, days, m.TricepsSkinfold);
                if (stature.HasValue)
                {
                    // The table is chosen at the same 731-day boundary as the stature shift. The x
                    // passed is the shifted stature, not the raw Height.
                    this.WeightForStatureZ = GetRestrictedZScore(days < 731 ? "wflanthro" : "wfhanthro", sex, stature.Value, weight);
                }
            }
            else
            {
                // For example, 1827 days / 30.4375 ≈ 60.02 months.
                double months = days / LmsReference.DaysPerMonth;
                this.WeightForAgeZ = GetRestrictedZScore("wfawho2007", sex, months, weight);
                // Height is used here as given, whatever IsRecumbent says.
                this.StatureForAgeZ = LmsReference.GetZScore("hfawho2007", sex, months, m.Height);
                this.BMIForAgeZ = GetRestrictedZScore("bfawho2007", sex, months, m.HasOedema ? null : m.BodyMassIndex);
            }

            // The percentiles read the final z values, including any that were rescaled beyond ±3.
            this.WeightForAgeP = LmsReference.GetPercentile(this.WeightForAgeZ);
            this.StatureForAgeP = LmsReference.GetPercentile(this.StatureForAgeZ);
            this.BMIForAgeP = LmsReference.GetPercentile(this.BMIForAgeZ);
            this.HeadCircumferenceForAgeP = LmsReference.GetPercentile(this.HeadCircumferenceForAgeZ);
            this.MidUpperArmCircumferenceForAgeP = LmsReference.GetPercentile(this.MidUpperArmCircumferenceForAgeZ);
            this.SSFForAgeP = LmsReference.GetPercentile(this.SSFForAgeZ);
            this.TSFForAgeP = LmsReference.GetPercentile(this.TSFForAgeZ);
            this.WeightForStatureP = LmsReference.GetPercentile(this.WeightForStatureZ);
        }

        /// <summary>
        /// A z beyond +/-3 is taken as WHO does, by the distance between the sizes at z = 3 and
        /// z = 2: 3 + (y - SD3) / (SD3 - SD2), and the mirror below -3.
        /// </summary>
        private static double? GetRestrictedZScore(string tableName, Sex sex, double x, double? y)
        {
            // Comparisons with a null z are false, so a missing size or an out-of-table x returns
            // null unchanged.
            double? z = LmsReference.GetZScore(tableName, sex, x, y);
            if (z > 3 || z < -3)
            {
                double sign = z > 3 ? 1 : -1;
                // A non-null z means the same lookup already succeeded, so lms is not null here.
                // It also means y has a value.
                double[] lms = LmsReference.GetLms(tableName, sex, x);
                double sd3 = LmsReference.GetValue(lms, 3 * sign);
                double sd2 = LmsReference.GetValue(lms, 2 * sign);
                // For example, take L = -1, M = 10 and S = 0.1. Then SD3 = 14.29 and SD2 = 12.5,
                // and y = 16 has a plain z of 3.75 that becomes 3 + 1.714 / 1.786 ≈ 3.96. Below
                // -3, SD3 = 7.69 and SD2 = 8.33, so y = 7 gives -(3 + (-0.692) / (-0.641)) ≈ -4.08
                // in place of -4.29.
                z = sign * (3 + (y.Value - sd3) / (sd3 - sd2));
            }

            return z;
        }
    }
}
