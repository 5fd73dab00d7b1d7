/*
 * Holds a child's identity, demographic fields and dated measurements. Sex is kept as a nullable
 * field behind two views: Sex yields an enum value that falls back to Male, and SexString yields
 * the stored text, which keeps an unset sex as empty. Measurements are appended through
 * AddMeasurement and handed out as the same list, typed as IEnumerable.
 */
using System;
using System.Collections.Generic;

namespace AnthStat.Domain
{
    /// <summary>
    /// A child of a project, with its demographics and dated measurements.
    /// </summary>
    public class Person
    {
        /// <summary>
        /// Measurements returns this list itself rather than a copy, so a caller sees later
        /// additions, in insertion order.
        /// </summary>
        private readonly List<Measurement> _measurements = new List<Measurement>();
        /// <summary>
        /// Null means no sex has been chosen. Keeping it nullable lets SexString write empty text
        /// rather than "Male" for such a person, while Sex still reads Male.
        /// </summary>
        private Sex? _sex;

        public Person(string id, DateTime dateCreated, int numericId)
        {
            // DateUpdated starts equal to DateCreated.
            this.GlobalRecordId = id;
            this.DateCreated = dateCreated;
            this.DateUpdated = dateCreated;
            this.NumericId = numericId;
        }

        /// <summary>
        /// The three-argument constructor leaves Project null; the calculator person in
        /// FileScreenViewModel is built that way.
        /// </summary>
        public Person(string id, DateTime dateCreated, int numericId, Project project, bool isDateBirthEstimated)
            : this(id, dateCreated, numericId)
        {
            this.Project = project;
            this.IsDateBirthEstimated = isDateBirthEstimated;
        }

        public Project Project { get; private set; }

        /// <summary>
        /// Unlike NumericId, this can be changed after construction. Project.Save matches people to
        /// stored elements by this id, ignoring case. If it changes after a save, the next Save
        /// deletes the old element and inserts the person as new.
        /// </summary>
        public string GlobalRecordId { get; set; }
        public int NumericId { get; private set; }
        public DateTime DateCreated { get; private set; }
        public DateTime DateUpdated { get; set; }
        public string UserCreated { get; set; } = string.Empty;
        public string UserUpdated { get; set; } = string.Empty;
        public bool IsMeasureable { get; set; }

        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;

        /// <summary>
        /// Male while no sex has been chosen, as the enum's default.
        /// </summary>
        public Sex Sex
        {
            get { return this._sex ?? Sex.Male; }
            set { this._sex = value; }
        }

        /// <summary>
        /// The text the file holds: the Sex name, or empty while no sex has been chosen.
        /// </summary>
        public string SexString
        {
            get { return this._sex.HasValue ? this._sex.Value.ToString() : string.Empty; }
            // Enum.Parse here is case-sensitive and throws for text that names no Sex member. For
            // example, "Male" parses, while "male" throws. Null or empty text returns the person
            // to unset.
            set { this._sex = string.IsNullOrEmpty(value) ? (Sex?)null : (Sex)Enum.Parse(typeof(Sex), value); }
        }

        public DateTime? DateBirth { get; set; }
        public bool IsDateBirthEstimated { get; set; }
        public string StreetAddress { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string Adm1 { get; set; } = string.Empty;
        public string Adm2 { get; set; } = string.Empty;
        public string Adm3 { get; set; } = string.Empty;
        public string PostalCode { get; set; } = string.Empty;
        public string Country { get; set; } = string.Empty;
        public string HomePhoneNumber { get; set; } = string.Empty;
        public string WorkPhoneNumber { get; set; } = string.Empty;
        public string CellPhoneNumber { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Race { get; set; } = string.Empty;
        public string Ethnicity { get; set; } = string.Empty;
        public string Team { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to 0 when no cluster is set.
        /// </summary>
        public int Cluster { get; set; }
        public string Household { get; set; } = string.Empty;

        public IEnumerable<Measurement> Measurements
        {
            get { return this._measurements; }
        }

        /// <summary>
        /// There is no duplicate check: adding the same measurement twice lists it twice.
        /// </summary>
        public void AddMeasurement(Measurement measurement)
        {
            this._measurements.Add(measurement);
        }
    }
}
