/*
 * Checks the z-scores and percentiles that ResultsWHO and ResultsCDC compute against fixed
 * expected values, rounded to two and one decimals. Each measurement belongs to a lone new person.
 * The cases cover which reference table applies by age and position, null scores for missing or
 * out-of-table input, oedema, and values beyond ±3.
 */
using System;
using AnthStat.Domain;
using Xunit;

namespace AnthStat.Domain.Tests
{
    /// <summary>
    /// Scores computed from the WHO and CDC tables that the build links into App_Data/References.
    /// </summary>
    public class ScoresTests
    {
        /// <summary>
        /// BMI is weight divided by the square of height in metres; 11.0 kg at 76.0 cm gives 11 /
        /// 0.5776 ≈ 19.04. A null weight makes the BMI null.
        /// </summary>
        private static Measurement Measure(Sex sex, double ageDays, double? weight, double? height, bool isRecumbent = true)
        {
            var person = new Person(Guid.NewGuid().ToString(), DateTime.Now, 1) { Sex = sex };
            var measurement = new Measurement(Guid.NewGuid().ToString(), person, DateTime.Now, DateTime.Today)
            {
                AgeDays = ageDays,
                Weight = weight,
                Height = height,
                IsRecumbent = isRecumbent,
                BodyMassIndex = weight / Math.Pow(height.GetValueOrDefault() / 100, 2)
            };
            person.AddMeasurement(measurement);
            return measurement;
        }

        /// <summary>
        /// Value throws on a null score, so this helper is used only where a score is expected.
        /// </summary>
        private static void AssertScore(double z, double p, double? actualZ, double? actualP)
        {
            Assert.Equal(z, Math.Round(actualZ.Value, 2));
            Assert.Equal(p, Math.Round(actualP.Value, 1));
        }

        /// <summary>
        /// A one-year-old boy, 365 days old, measured lying down, with head and arm circumference
        /// set so that those WHO scores can be computed.
        /// </summary>
        private static Measurement Infant()
        {
            Measurement m = Measure(Sex.Male, 365, 11.0, 76.0);
            m.HeadCircumference = 46.0;
            m.MidUpperArmCircumference = 15.0;
            return m;
        }

        [Fact]
        public void WHO2006ScoresOfAOneYearOldBoy()
        {
            ResultsWHO r = Infant().ResultsWHO;
            r.CalculateScores();

            AssertScore(1.21, 88.6, r.WeightForAgeZ, r.WeightForAgeP);
            AssertScore(0.11, 54.4, r.StatureForAgeZ, r.StatureForAgeP);
            AssertScore(1.53, 93.7, r.BMIForAgeZ, r.BMIForAgeP);
            AssertScore(1.48, 93.0, r.WeightForStatureZ, r.WeightForStatureP);
            AssertScore(-0.05, 48.0, r.HeadCircumferenceForAgeZ, r.HeadCircumferenceForAgeP);
            AssertScore(0.31, 62.3, r.MidUpperArmCircumferenceForAgeZ, r.MidUpperArmCircumferenceForAgeP);
            // No skinfolds are set, so the skinfold scores stay null.
            Assert.Null(r.SSFForAgeZ);
            Assert.Null(r.TSFForAgeP);
        }

        [Fact]
        public void CDCInfantScoresOfAOneYearOldBoy()
        {
            ResultsCDC r = Infant().ResultsCDC;
            r.CalculateScores();

            AssertScore(0.59, 72.1, r.WeightForAgeZ, r.WeightForAgeP);
            AssertScore(0.17, 56.6, r.StatureForAgeZ, r.StatureForAgeP);
            AssertScore(1.33, 90.9, r.WeightForStatureZ, r.WeightForStatureP);
            AssertScore(-0.27, 39.4, r.HeadCircumferenceForAgeZ, r.HeadCircumferenceForAgeP);
            // The test expects no CDC BMI-for-age for this 365-day-old, even though BMI is set.
            Assert.Null(r.BMIForAgeZ);
        }

        [Fact]
        public void WHO2007ScoresOfATenYearOldGirl()
        {
            // 3653 days is about ten years, and the girl is measured standing.
            Measurement m = Measure(Sex.Female, 3653, 32.0, 140.0, false);
            m.HeadCircumference = 52.0;
            m.SubscapularSkinfold = 8.0;
            m.ResultsWHO.CalculateScores();
            ResultsWHO r = m.ResultsWHO;

            AssertScore(0.03, 51.0, r.WeightForAgeZ, r.WeightForAgeP);
            AssertScore(0.21, 58.4, r.StatureForAgeZ, r.StatureForAgeP);
            AssertScore(-0.14, 44.3, r.BMIForAgeZ, r.BMIForAgeP);
            // Head circumference is set, yet the test expects no WHO head score at ten years.
            Assert.Null(r.HeadCircumferenceForAgeZ);
            Assert.Null(r.SSFForAgeZ);
            Assert.Null(r.WeightForStatureZ);
        }

        [Fact]
        public void CDCScoresOfATenYearOldGirl()
        {
            ResultsCDC r = Measure(Sex.Female, 3653, 32.0, 140.0, false).ResultsCDC;
            r.CalculateScores();

            AssertScore(-0.14, 44.3, r.WeightForAgeZ, r.WeightForAgeP);
            AssertScore(0.30, 61.7, r.StatureForAgeZ, r.StatureForAgeP);
            AssertScore(-0.23, 40.8, r.BMIForAgeZ, r.BMIForAgeP);
            Assert.Null(r.WeightForStatureZ);
            Assert.Null(r.HeadCircumferenceForAgeZ);
        }

        [Fact]
        public void WHOTakesZBeyondThreeByTheDistanceBetweenSD3AndSD2()
        {
            Measurement heavy = Measure(Sex.Male, 365, 16.0, 76.0);
            Measurement light = Measure(Sex.Male, 365, 6.0, 76.0);
            heavy.ResultsWHO.CalculateScores();
            light.ResultsWHO.CalculateScores();
            heavy.ResultsCDC.CalculateScores();

            // 16 kg and 6 kg at one year put the WHO weight z beyond ±3, at 4.96 and -4.14.
            Assert.Equal(4.96, Math.Round(heavy.ResultsWHO.WeightForAgeZ.Value, 2));
            Assert.Equal(-4.14, Math.Round(light.ResultsWHO.WeightForAgeZ.Value, 2));
            // The same heavy boy gets 3.83 from CDC, so the two references are expected to differ
            // beyond +3.
            Assert.Equal(3.83, Math.Round(heavy.ResultsCDC.WeightForAgeZ.Value, 2));
        }

        [Fact]
        public void OedemaLeavesWHOWeightScoresNull()
        {
            Measurement m = Infant();
            // With oedema, the weight-based WHO scores are expected to be null, while
            // stature-for-age is still computed.
            m.HasOedema = true;
            m.ResultsWHO.CalculateScores();

            Assert.Null(m.ResultsWHO.WeightForAgeZ);
            Assert.Null(m.ResultsWHO.WeightForAgeP);
            Assert.Null(m.ResultsWHO.WeightForStatureZ);
            Assert.Null(m.ResultsWHO.BMIForAgeZ);
            Assert.NotNull(m.ResultsWHO.StatureForAgeZ);
        }

        [Fact]
        public void WHOStatureIsLengthBelow731DaysAndHeightFromThen()
        {
            Measurement lying = Measure(Sex.Male, 1000, null, 90.0, true);
            Measurement standing = Measure(Sex.Male, 1000, null, 90.0, false);
            Measurement standingInfant = Measure(Sex.Male, 365, null, 75.3, false);
            lying.ResultsWHO.CalculateScores();
            standing.ResultsWHO.CalculateScores();
            standingInfant.ResultsWHO.CalculateScores();

            // At 1000 days the same 90 cm gives a lower z lying (-1.31) than standing (-1.12).
            Assert.Equal(-1.31, Math.Round(lying.ResultsWHO.StatureForAgeZ.Value, 2));
            Assert.Equal(-1.12, Math.Round(standing.ResultsWHO.StatureForAgeZ.Value, 2));
            // The standing 75.3 cm infant gets the same 0.11 as the lying 76.0 cm boy in the first
            // test, 0.7 cm apart.
            Assert.Equal(0.11, Math.Round(standingInfant.ResultsWHO.StatureForAgeZ.Value, 2));
        }

        [Fact]
        public void MissingSizeOrAgeOrSizeOutsideTheTableGivesNull()
        {
            Measurement noWeight = Measure(Sex.Male, 365, null, 76.0);
            // 241 × 30.4375 days is 241 months, one past 240 months (20 years), and both stature
            // scores are expected to be null.
            Measurement adult = Measure(Sex.Male, 241 * 30.4375, 70.0, 175.0, false);
            Measurement tall = Measure(Sex.Male, 365, 11.0, 111.0);
            // 1200 days is about 39 months; the test expects a WHO head score here but no CDC one.
            Measurement preschoolHead = Measure(Sex.Male, 1200, 14.0, 95.0, false);
            preschoolHead.HeadCircumference = 49.0;
            foreach (Measurement m in new[] { noWeight, adult, tall, preschoolHead })
            {
                m.ResultsWHO.CalculateScores();
                m.ResultsCDC.CalculateScores();
            }

            Assert.Null(noWeight.ResultsWHO.WeightForAgeZ);
            Assert.Null(noWeight.ResultsCDC.WeightForStatureZ);
            Assert.NotNull(noWeight.ResultsWHO.StatureForAgeZ);
            Assert.Null(adult.ResultsWHO.StatureForAgeZ);
            Assert.Null(adult.ResultsCDC.StatureForAgeZ);
            Assert.Null(tall.ResultsWHO.WeightForStatureZ);
            Assert.Null(tall.ResultsCDC.WeightForStatureZ);
            Assert.NotNull(preschoolHead.ResultsWHO.HeadCircumferenceForAgeZ);
            Assert.Null(preschoolHead.ResultsCDC.HeadCircumferenceForAgeZ);
        }
    }
}
