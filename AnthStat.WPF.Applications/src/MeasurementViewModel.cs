/*
 * Wraps one domain Measurement for binding. Every property reads and writes straight through to
 * it, and nothing is copied. The setters for the date, the sizes and the two flags write the new
 * value and then call Recalculate. Recalculate rewrites the measurement's age and BMI, asks its
 * WHO and CDC results to recompute when a birth date is known, sets or clears the date error, and
 * raises one change for all properties at once. The read-only age, BMI and score properties are
 * refreshed only by that blanket change, so they keep old values until Recalculate runs.
 */
namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;
	using System;

	/// <summary>
	/// One measurement of a person. Changing its date, a size, IsRecumbent or HasOedema
	/// recomputes its age, BMI and WHO and CDC scores.
	/// </summary>
	public sealed class MeasurementViewModel : ViewModelBase
	{
		#region Public Methods

		/// <summary>
		/// The constructor does not call Recalculate, so age, BMI and scores show whatever the
		/// measurement already holds until a setter or the owner calls it.
		/// </summary>
		public MeasurementViewModel(Measurement measurement)
		{
			this.Measurement = measurement;
		}

		/// <summary>
		/// Recomputes the age from the person's birth date, the BMI from weight and height, and
		/// both results' scores, then refreshes every property. Without a birth date the age is 0
		/// and the scores are left as they are. A measurement dated before birth is an error.
		/// </summary>
		public void Recalculate()
		{
			DateTime? dateBirth = this.Measurement.Person.DateBirth;
			// TotalDays keeps fractions, so the time of day counts. For example, birth on 1 Jan
			// 2020 and a measurement on 1 Mar 2020 give 60 days, and a measurement before birth
			// gives a negative age.
			this.Measurement.AgeDays = dateBirth.HasValue ? (this.Measurement.DateMeasurement - dateBirth.Value).TotalDays : 0;
			// Height is in centimetres, so 110 becomes 1.1. A null height stays null through the
			// division.
			double? heightMetres = this.Measurement.Height / 100;
			// A null or zero height fails the lifted comparison and gives a null BMI instead of a
			// division by zero, and a null weight also gives null. For example, 20 kg at 1.1 m
			// gives 20 / 1.21 = 16.53.
			this.Measurement.BodyMassIndex = heightMetres > 0 ? this.Measurement.Weight / (heightMetres * heightMetres) : null;

			// This runs after AgeDays and BodyMassIndex are stored on the measurement, so both
			// score calls find this pass's values already in place.
			if (dateBirth.HasValue)
			{
				this.Measurement.ResultsWHO.CalculateScores();
				this.Measurement.ResultsCDC.CalculateScores();
			}

			// With no birth date the lifted comparison is false and the error is cleared. A
			// measurement on the birth date itself is not an error. SetError also raises
			// ErrorsChanged and a HasErrors change.
			this.SetError("DateMeasurement", this.Measurement.DateMeasurement < dateBirth ? "The measurement is dated before the birth date." : null);
			// An empty name refreshes every binding on this view model.
			this.RaisePropertyChanged(string.Empty);
		}

		#endregion Public Methods

		#region Public Properties

		private Measurement Measurement { get; set; }

		public DateTime DateMeasurement
		{
			get
			{
				return this.Measurement.DateMeasurement;
			}
			set
			{
				this.Measurement.DateMeasurement = value;
				this.Recalculate();
			}
		}

		public double AgeDays { get { return this.Measurement.AgeDays; } }
		public double AgeMonths { get { return this.Measurement.AgeDays / LmsReference.DaysPerMonth; } }
		/// <summary>
		/// 365.25 averages in leap years, so 730.5 days give exactly 2.0 years.
		/// </summary>
		public double AgeYears { get { return this.Measurement.AgeDays / 365.25; } }
		public double? BodyMassIndex { get { return this.Measurement.BodyMassIndex; } }

		public double? Weight
		{
			get
			{
				return this.Measurement.Weight;
			}
			set
			{
				this.Measurement.Weight = value;
				this.Recalculate();
			}
		}

		public double? Height
		{
			get
			{
				return this.Measurement.Height;
			}
			set
			{
				this.Measurement.Height = value;
				this.Recalculate();
			}
		}

		public double? HeadCircumference
		{
			get
			{
				return this.Measurement.HeadCircumference;
			}
			set
			{
				this.Measurement.HeadCircumference = value;
				this.Recalculate();
			}
		}

		public double? MidUpperArmCircumference
		{
			get
			{
				return this.Measurement.MidUpperArmCircumference;
			}
			set
			{
				this.Measurement.MidUpperArmCircumference = value;
				this.Recalculate();
			}
		}

		public double? SubscapularSkinfold
		{
			get
			{
				return this.Measurement.SubscapularSkinfold;
			}
			set
			{
				this.Measurement.SubscapularSkinfold = value;
				this.Recalculate();
			}
		}

		public double? TricepsSkinfold
		{
			get
			{
				return this.Measurement.TricepsSkinfold;
			}
			set
			{
				this.Measurement.TricepsSkinfold = value;
				this.Recalculate();
			}
		}

		public bool IsRecumbent
		{
			get
			{
				return this.Measurement.IsRecumbent;
			}
			set
			{
				this.Measurement.IsRecumbent = value;
				this.Recalculate();
			}
		}

		public bool HasOedema
		{
			get
			{
				return this.Measurement.HasOedema;
			}
			set
			{
				this.Measurement.HasOedema = value;
				this.Recalculate();
			}
		}

		/// <summary>
		/// This setter and those of Notes and Location raise only their own name and skip
		/// Recalculate, which reads none of these three values.
		/// </summary>
		public bool IsDateMeasurementEstimated
		{
			get
			{
				return this.Measurement.IsDateMeasurementEstimated;
			}
			set
			{
				this.Measurement.IsDateMeasurementEstimated = value;
				this.RaisePropertyChanged("IsDateMeasurementEstimated");
			}
		}

		public string Notes
		{
			get
			{
				return this.Measurement.Notes;
			}
			set
			{
				this.Measurement.Notes = value;
				this.RaisePropertyChanged("Notes");
			}
		}

		public string Location
		{
			get
			{
				return this.Measurement.Location;
			}
			set
			{
				this.Measurement.Location = value;
				this.RaisePropertyChanged("Location");
			}
		}

		#endregion Public Properties

		#region Results

		/// <summary>
		/// Each Z and P value passes straight through from the results object, nulls included. They
		/// get no change notice of their own, only the empty-name one raised in Recalculate.
		/// </summary>
		public double? WHOBMIZ { get { return this.Measurement.ResultsWHO.BMIForAgeZ; } }
		public double? WHOBMIP { get { return this.Measurement.ResultsWHO.BMIForAgeP; } }
		public double? WHOHAZ { get { return this.Measurement.ResultsWHO.StatureForAgeZ; } }
		public double? WHOHAP { get { return this.Measurement.ResultsWHO.StatureForAgeP; } }
		public double? WHOHCZ { get { return this.Measurement.ResultsWHO.HeadCircumferenceForAgeZ; } }
		public double? WHOHCP { get { return this.Measurement.ResultsWHO.HeadCircumferenceForAgeP; } }
		public double? WHOMUACZ { get { return this.Measurement.ResultsWHO.MidUpperArmCircumferenceForAgeZ; } }
		public double? WHOMUACP { get { return this.Measurement.ResultsWHO.MidUpperArmCircumferenceForAgeP; } }
		public double? WHOSSFZ { get { return this.Measurement.ResultsWHO.SSFForAgeZ; } }
		public double? WHOSSFP { get { return this.Measurement.ResultsWHO.SSFForAgeP; } }
		public double? WHOTSFZ { get { return this.Measurement.ResultsWHO.TSFForAgeZ; } }
		public double? WHOTSFP { get { return this.Measurement.ResultsWHO.TSFForAgeP; } }
		public double? WHOWAZ { get { return this.Measurement.ResultsWHO.WeightForAgeZ; } }
		public double? WHOWAP { get { return this.Measurement.ResultsWHO.WeightForAgeP; } }
		public double? WHOWHZ { get { return this.Measurement.ResultsWHO.WeightForStatureZ; } }
		public double? WHOWHP { get { return this.Measurement.ResultsWHO.WeightForStatureP; } }

		/// <summary>
		/// The CDC set has pairs only for BMI, stature, head circumference, weight-for-age and
		/// weight-for-stature, and none for arm circumference or skinfolds.
		/// </summary>
		public double? CDCBMIZ { get { return this.Measurement.ResultsCDC.BMIForAgeZ; } }
		public double? CDCBMIP { get { return this.Measurement.ResultsCDC.BMIForAgeP; } }
		public double? CDCHAZ { get { return this.Measurement.ResultsCDC.StatureForAgeZ; } }
		public double? CDCHAP { get { return this.Measurement.ResultsCDC.StatureForAgeP; } }
		public double? CDCHCZ { get { return this.Measurement.ResultsCDC.HeadCircumferenceForAgeZ; } }
		public double? CDCHCP { get { return this.Measurement.ResultsCDC.HeadCircumferenceForAgeP; } }
		public double? CDCWAZ { get { return this.Measurement.ResultsCDC.WeightForAgeZ; } }
		public double? CDCWAP { get { return this.Measurement.ResultsCDC.WeightForAgeP; } }
		public double? CDCWHZ { get { return this.Measurement.ResultsCDC.WeightForStatureZ; } }
		public double? CDCWHP { get { return this.Measurement.ResultsCDC.WeightForStatureP; } }

		#endregion Results
	}
}
