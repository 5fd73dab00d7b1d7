/*
 * Ties a person's sizes at one date to two result objects that point back at it. The constructor
 * makes both results with a reference to this measurement, so their CalculateScores can read
 * AgeDays, the sizes and the person's sex without further wiring. Nothing here computes scores:
 * every z and percentile stays null until a caller runs CalculateScores on each result.
 */
using System;

namespace AnthStat.Domain
{
    /// <summary>
    /// One dated set of sizes of a person, with the WHO and CDC scores derived from it.
    /// </summary>
    public class Measurement
    {
        public Measurement(string id, Person person, DateTime dateCreated, DateTime dateMeasurement)
        {
            this.GlobalRecordId = id;
            this.Person = person;
            this.DateCreated = dateCreated;
            // DateUpdated starts equal to DateCreated; only DateUpdated and DateMeasurement can
            // change after construction.
            this.DateUpdated = dateCreated;
            this.DateMeasurement = dateMeasurement;
            // Creating both results here means ResultsCDC and ResultsWHO are not null right after
            // construction.
            this.ResultsCDC = new ResultsCDC(this);
            this.ResultsWHO = new ResultsWHO(this);
        }

        public string GlobalRecordId { get; private set; }
        public Person Person { get; private set; }
        public DateTime DateCreated { get; private set; }
        public DateTime DateUpdated { get; set; }
        public DateTime DateMeasurement { get; set; }
        public bool IsDateMeasurementEstimated { get; set; }
        /// <summary>
        /// Read by the WHO scores below 1827 days to shift stature by 0.7 cm.
        /// </summary>
        public bool IsRecumbent { get; set; }
        /// <summary>
        /// When set, the WHO scores treat weight and BMI as missing.
        /// </summary>
        public bool HasOedema { get; set; }

        /// <summary>
        /// Age at the measurement in days, which the scores read.
        /// </summary>
        public double AgeDays { get; set; }

        /// <summary>
        /// BodyMassIndex is stored as given and is not derived from Height and Weight here. The BMI
        /// scores read this value, so it must be set on its own.
        /// </summary>
        public double? BodyMassIndex { get; set; }
        public double? Height { get; set; }
        public double? Weight { get; set; }
        public double? HeadCircumference { get; set; }
        public double? MidUpperArmCircumference { get; set; }
        public double? SubscapularSkinfold { get; set; }
        public double? TricepsSkinfold { get; set; }
        public string Notes { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;

        public ResultsCDC ResultsCDC { get; private set; }
        public ResultsWHO ResultsWHO { get; private set; }

        /// <summary>
        /// Replaces the results made in the constructor. The new object's Measurement is not
        /// checked against this one, so its scores read whichever measurement it was built with.
        /// </summary>
        public void AddCDCResults(ResultsCDC results)
        {
            this.ResultsCDC = results;
        }

        public void AddWHOResults(ResultsWHO results)
        {
            this.ResultsWHO = results;
        }
    }
}
