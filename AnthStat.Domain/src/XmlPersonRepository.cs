/*
 * Converts Person records, with their nested measurements and CDC and WHO growth scores, to and
 * from XML elements kept under a People element of the repository's document. Reading runs
 * Selector to CreatePerson, which builds each Measurement through CreateMeasurement and then each
 * score set through CreateCDCResults and CreateWHOResults. Every child is built after its parent,
 * so the parent can be passed to it as owner. A new person is written whole by CreateXElement,
 * which uses CreateMeasurementXElement for each measurement. An existing element is updated in
 * place by SetXElementValue, which matches measurement children to the model by Id and reuses
 * CreateMeasurementXElement for the score blocks. In both directions an empty string stands for an
 * unset optional number or birth date.
 */
using System;
using System.Linq;
using AnthStat.Infrastructure;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;

namespace AnthStat.Domain
{
    /// <summary>
    /// Supplies the Person-specific overrides of the base repository: element parsing, element
    /// creation, in-place update, the parent element that holds all people, and the entity id.
    /// </summary>
    public class XmlPersonRepository : EntityXmlRepository<Person>
    {
        protected override Func<XElement, Person> Selector
        {
            // Each call returns a new stateless lambda, so the function keeps no state between
            // elements and every element is parsed by CreatePerson on its own.
            get { return (x => CreatePerson(x)); }
        }

        /// <summary>
        /// Rebuilds a Person, with all its measurements, from one person element. Any missing
        /// attribute or child element makes .Value run on null and throw NullReferenceException,
        /// and text that does not parse as a date, bool or int throws FormatException, so one bad
        /// element stops the whole read.
        /// </summary>
        private static Person CreatePerson(XElement x)
        {
            // Id, DateCreated and NumericId go through the constructor and the rest through the
            // initializer. DateTime.Parse with the invariant culture reads both the "MM/dd/yyyy"
            // form written by CreateXElement and the "MM/dd/yyyy HH:mm:ss" form written by
            // SetXElementValue, month first: "03/07/2015" is 7 March, not 3 July.
            var person = new Person(
                                    x.Attribute("Id").Value,
                                    DateTime.Parse(x.Attribute("DateCreated").Value, CultureInfo.InvariantCulture),
                                    int.Parse(x.Attribute("NumericId").Value))
            {
                // bool.Parse ignores case, so both "true" (written by XAttribute from a bool) and
                // "True" (written by bool.ToString) read back. Below, an empty DateBirth becomes
                // null, and an empty Cluster becomes int.MinValue instead of throwing in
                // Convert.ToInt32.
                IsMeasureable = bool.Parse(x.Attribute("IsMeasureable").Value),

                DateUpdated = DateTime.Parse(x.Attribute("DateUpdated").Value, CultureInfo.InvariantCulture),
                UserCreated = x.Attribute("UserCreated").Value,
                UserUpdated = x.Attribute("UserUpdated").Value,

                FirstName = x.Element("FirstName").Value,
                LastName = x.Element("LastName").Value,
                SexString = x.Element("Sex").Value,
                DateBirth = string.IsNullOrEmpty(x.Element("DateBirth").Value) ? (DateTime?)null : DateTime.Parse(x.Element("DateBirth").Value, CultureInfo.InvariantCulture),
                IsDateBirthEstimated = bool.Parse(x.Element("IsDateBirthEstimated").Value),
                StreetAddress = x.Element("StreetAddress").Value,
                City = x.Element("City").Value,
                Adm1 = x.Element("Adm1").Value,
                Adm2 = x.Element("Adm2").Value,
                Adm3 = x.Element("Adm3").Value,
                PostalCode = x.Element("PostalCode").Value,
                Country = x.Element("Country").Value,
                HomePhoneNumber = x.Element("HomePhoneNumber").Value,
                WorkPhoneNumber = x.Element("WorkPhoneNumber").Value,
                CellPhoneNumber = x.Element("CellPhoneNumber").Value,
                Email = x.Element("Email").Value,
                Race = x.Element("Race").Value,
                Ethnicity = x.Element("Ethnicity").Value,
                Team = x.Element("Team").Value,
                Cluster = string.IsNullOrEmpty(x.Element("Cluster").Value) ? int.MinValue : Convert.ToInt32(x.Element("Cluster").Value),
                Household = x.Element("Household").Value
            };

            // Elements on a sequence yields nothing when the person has no Measurements element,
            // so that person loads with zero measurements instead of failing. The person already
            // exists here, so each measurement can be given it as owner. Measurements are added in
            // document order.
            foreach (var m in x.Elements("Measurements").Elements("Measurement"))
            {
                person.AddMeasurement(CreateMeasurement(m, person));
            }

            return person;
        }

        /// <summary>
        /// Rebuilds one measurement.
        /// </summary>
        private static Measurement CreateMeasurement(XElement x, Person person)
        {
            // The Id and DateCreated attributes and the DateMeasurement element are required.
            // Unlike the numeric fields below, an empty DateMeasurement has no fallback and throws
            // FormatException.
            var measurement = new Measurement(x.Attribute("Id").Value,
                                              person,
                                              DateTime.Parse(x.Attribute("DateCreated").Value, CultureInfo.InvariantCulture),
                                              DateTime.Parse(x.Element("DateMeasurement").Value, CultureInfo.InvariantCulture))
            {
                // These flags are written with bool.ToString ("True"/"False") and read back with
                // the case-insensitive bool.Parse.
                IsDateMeasurementEstimated = bool.Parse(x.Element("IsDateMeasurementEstimated").Value),
                IsRecumbent = bool.Parse(x.Element("IsRecumbent").Value),
                HasOedema = bool.Parse(x.Element("HasOedema").Value),

                DateUpdated = DateTime.Parse(x.Attribute("DateUpdated").Value, CultureInfo.InvariantCulture),

                Notes = x.Element("Notes").Value,
                Location = x.Element("Location").Value
            };

            // One out variable is reused for every optional number. It is read only when its
            // TryParse succeeded.
            double numeric;
            // Each optional number uses TryParse. An empty element, which is how a null value is
            // written, or unreadable text leaves the property as the constructor set it, instead
            // of throwing. NumberStyles.Any with the invariant culture always treats '.' as the
            // decimal point whatever the machine locale, and accepts forms such as "12.5",
            // "1,234.5" (1234.5) or "1E-05".
            bool success = double.TryParse(x.Element("AgeDays").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.AgeDays = numeric;
            }

            // XML tags and model properties differ in name: BMI to BodyMassIndex, Ht to Height, Wt
            // to Weight, Hc to HeadCircumference, Muac to MidUpperArmCircumference, Ssf to
            // SubscapularSkinfold, Tsf to TricepsSkinfold.
            success = double.TryParse(x.Element("BMI").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.BodyMassIndex = numeric;
            }

            success = double.TryParse(x.Element("Ht").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.Height = numeric;
            }

            success = double.TryParse(x.Element("Wt").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.Weight = numeric;
            }

            success = double.TryParse(x.Element("Hc").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.HeadCircumference = numeric;
            }

            success = double.TryParse(x.Element("Muac").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.MidUpperArmCircumference = numeric;
            }

            success = double.TryParse(x.Element("Ssf").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.SubscapularSkinfold = numeric;
            }

            success = double.TryParse(x.Element("Tsf").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                measurement.TricepsSkinfold = numeric;
            }

            // Unlike Measurements, the score blocks are required. If CDCResults is absent, x is
            // null and the first Element call in CreateCDCResults throws NullReferenceException.
            XElement cdcResults = x.Element("CDCResults");
            // The results object is created with this measurement as owner and then attached, so
            // the measurement must be fully constructed first.
            measurement.AddCDCResults(CreateCDCResults(cdcResults, measurement));

            XElement whoResults = x.Element("WHOResults");
            // WHOResults is read the same way and is required in the same way.
            measurement.AddWHOResults(CreateWHOResults(whoResults, measurement));

            return measurement;
        }

        /// <summary>
        /// Reads five CDC score pairs, each a Z-score and a percentile, ten values in all. Each
        /// child is looked up by name, so the order in which CreateMeasurementXElement writes them
        /// (all Z values first, then all P values) does not matter. Every one of the ten tags must
        /// exist, but an empty one leaves that score unset.
        /// </summary>
        private static ResultsCDC CreateCDCResults(XElement x, Measurement measurement)
        {
            var r = new ResultsCDC(measurement);

            double numeric;
            // Tag pairs map as follows: BMIZ/BMIP to BMIForAge, HAZ/HAP to StatureForAge, WAZ/WAP
            // to WeightForAge, WHZ/WHP to WeightForStature, HCAZ/HCAP to HeadCircumferenceForAge.
            bool success = double.TryParse(x.Element("BMIZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.BMIForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("BMIP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.BMIForAgeP = numeric;
            }
            success = double.TryParse(x.Element("HAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.StatureForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("HAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.StatureForAgeP = numeric;
            }
            success = double.TryParse(x.Element("WAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("WAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForAgeP = numeric;
            }
            success = double.TryParse(x.Element("WHZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForStatureZ = numeric;
            }
            success = double.TryParse(x.Element("WHP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForStatureP = numeric;
            }
            success = double.TryParse(x.Element("HCAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.HeadCircumferenceForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("HCAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.HeadCircumferenceForAgeP = numeric;
            }

            return r;
        }

        /// <summary>
        /// Reads the same ten tags as CreateCDCResults plus SSFAZ/SSFAP, TSFAZ/TSFAP and
        /// MUACZ/MUACP, sixteen values in all. A WHOResults element that holds only the CDC set of
        /// tags makes x.Element return null for the first extra tag and throws.
        /// </summary>
        private static ResultsWHO CreateWHOResults(XElement x, Measurement measurement)
        {
            var r = new ResultsWHO(measurement);

            double numeric;
            bool success = double.TryParse(x.Element("BMIZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.BMIForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("BMIP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.BMIForAgeP = numeric;
            }
            success = double.TryParse(x.Element("HAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.StatureForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("HAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.StatureForAgeP = numeric;
            }
            success = double.TryParse(x.Element("WAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("WAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForAgeP = numeric;
            }
            success = double.TryParse(x.Element("WHZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForStatureZ = numeric;
            }
            success = double.TryParse(x.Element("WHP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.WeightForStatureP = numeric;
            }
            success = double.TryParse(x.Element("HCAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.HeadCircumferenceForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("HCAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.HeadCircumferenceForAgeP = numeric;
            }

            // SSFAZ and SSFAP fill the SSFForAge pair.
            success = double.TryParse(x.Element("SSFAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.SSFForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("SSFAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.SSFForAgeP = numeric;
            }

            // TSFAZ and TSFAP fill the TSFForAge pair.
            success = double.TryParse(x.Element("TSFAZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.TSFForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("TSFAP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.TSFForAgeP = numeric;
            }

            // MUACZ and MUACP fill the MidUpperArmCircumferenceForAge pair.
            success = double.TryParse(x.Element("MUACZ").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.MidUpperArmCircumferenceForAgeZ = numeric;
            }
            success = double.TryParse(x.Element("MUACP").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out numeric);
            if (success)
            {
                r.MidUpperArmCircumferenceForAgeP = numeric;
            }

            return r;
        }

        /// <summary>
        /// Builds a complete new person element named ElementName. It holds every field, a
        /// Measurements container and one child per measurement, in the layout CreatePerson reads.
        /// </summary>
        protected override XElement CreateXElement(Person model)
        {
            if (model == null) throw new ArgumentNullException("model");

            // Every call overwrites the model's GlobalRecordId with a fresh GUID, so any id the
            // person held is discarded. The Id attribute and GetEntityId then carry the new value,
            // and calling this twice for one person yields two different ids. Measurement ids are
            // not regenerated.
            model.GlobalRecordId = Guid.NewGuid().ToString();

            // Dates are written as "MM/dd/yyyy", so the time of day is dropped: 7 March 2015 14:30
            // is stored as "03/07/2015" and reads back at midnight. A null DateBirth is written as
            // empty text, which CreatePerson turns back into null. The Measurements container is
            // always created, even when empty, because SetXElementValue syncs measurements only
            // when that element exists.
            var personElement = new XElement(ElementName,
                                        new XAttribute("Id", model.GlobalRecordId),
                                        new XAttribute("DateCreated", model.DateCreated.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                                        new XAttribute("DateUpdated", model.DateUpdated.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                                        new XAttribute("UserCreated", model.UserCreated),
                                        new XAttribute("UserUpdated", model.UserUpdated),
                                        new XAttribute("IsMeasureable", model.IsMeasureable),
                                        new XAttribute("NumericId", model.NumericId.ToString()),
                                        new XElement("FirstName", model.FirstName),
                                        new XElement("LastName", model.LastName),
                                        new XElement("Sex", model.Sex),
                                        new XElement("DateBirth", model.DateBirth.HasValue ? model.DateBirth.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("IsDateBirthEstimated", model.IsDateBirthEstimated.ToString()),
                                        new XElement("StreetAddress", model.StreetAddress),
                                        new XElement("City", model.City),
                                        new XElement("Adm1", model.Adm1),
                                        new XElement("Adm2", model.Adm2),
                                        new XElement("Adm3", model.Adm3),
                                        new XElement("PostalCode", model.PostalCode),
                                        new XElement("Country", model.Country),
                                        new XElement("HomePhoneNumber", model.HomePhoneNumber),
                                        new XElement("WorkPhoneNumber", model.WorkPhoneNumber),
                                        new XElement("CellPhoneNumber", model.CellPhoneNumber),
                                        new XElement("Email", model.Email),
                                        new XElement("Race", model.Race),
                                        new XElement("Ethnicity", model.Ethnicity),
                                        new XElement("Team", model.Team),
                                        new XElement("Cluster", model.Cluster.ToString()),
                                        new XElement("Household", model.Household),
                                        new XElement("Measurements")
                                        );

            if (model.Measurements.Count() > 0) {
                // The container was added just above, so this lookup always finds it.
                var measurementsElement = personElement.Element("Measurements");
                foreach (Measurement m in model.Measurements)
                {
                    measurementsElement.Add(CreateMeasurementXElement(m));
                }
            }

            return personElement;
        }

        /// <summary>
        /// Builds a full Measurement element and keeps the model's existing GlobalRecordId as its
        /// Id. Each null optional value becomes empty text, which CreateMeasurement reads back as
        /// unset. ResultsCDC and ResultsWHO are dereferenced without checks, so both must be set.
        /// SetMeasurementXElementValue also calls this method, only to get freshly formatted score
        /// blocks.
        /// </summary>
        protected XElement CreateMeasurementXElement(Measurement model)
        {
            if (model == null) throw new ArgumentNullException("model");

            // AgeDays is written with no HasValue check, unlike the other measures, so it always
            // produces text. The empty CDCResults and WHOResults placeholders are filled in below.
            var measurementElement = new XElement("Measurement",
                                        new XAttribute("Id", model.GlobalRecordId),
                                        new XAttribute("DateCreated", model.DateCreated.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                                        new XAttribute("DateUpdated", model.DateUpdated.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                                        new XElement("DateMeasurement", model.DateMeasurement.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                                        new XElement("IsDateMeasurementEstimated", model.IsDateMeasurementEstimated.ToString()),
                                        new XElement("IsRecumbent", model.IsRecumbent.ToString()),
                                        new XElement("HasOedema", model.HasOedema.ToString()),
                                        new XElement("AgeDays", model.AgeDays.ToString(CultureInfo.InvariantCulture)),
                                        new XElement("BMI", model.BodyMassIndex.HasValue ? model.BodyMassIndex.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("Ht", model.Height.HasValue ? model.Height.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("Wt", model.Weight.HasValue ? model.Weight.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("Hc", model.HeadCircumference.HasValue ? model.HeadCircumference.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("Muac", model.MidUpperArmCircumference.HasValue ? model.MidUpperArmCircumference.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("Ssf", model.SubscapularSkinfold.HasValue ? model.SubscapularSkinfold.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("Tsf", model.TricepsSkinfold.HasValue ? model.TricepsSkinfold.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                                        new XElement("Notes", model.Notes.ToString()),
                                        new XElement("Location", model.Location.ToString()),
                                        new XElement("CDCResults"),
                                        new XElement("WHOResults")
                                        );

            // CDC scores are written all Z values first, then all P values. CreateCDCResults looks
            // them up by name, so this order can change without breaking reads.
            XElement cdcResultsElement = measurementElement.Element("CDCResults");
            cdcResultsElement.Add(
                new XElement("BMIZ", model.ResultsCDC.BMIForAgeZ.HasValue ? model.ResultsCDC.BMIForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HAZ", model.ResultsCDC.StatureForAgeZ.HasValue ? model.ResultsCDC.StatureForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WAZ", model.ResultsCDC.WeightForAgeZ.HasValue ? model.ResultsCDC.WeightForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WHZ", model.ResultsCDC.WeightForStatureZ.HasValue ? model.ResultsCDC.WeightForStatureZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HCAZ", model.ResultsCDC.HeadCircumferenceForAgeZ.HasValue ? model.ResultsCDC.HeadCircumferenceForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("BMIP", model.ResultsCDC.BMIForAgeP.HasValue ? model.ResultsCDC.BMIForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HAP", model.ResultsCDC.StatureForAgeP.HasValue ? model.ResultsCDC.StatureForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WAP", model.ResultsCDC.WeightForAgeP.HasValue ? model.ResultsCDC.WeightForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WHP", model.ResultsCDC.WeightForStatureP.HasValue ? model.ResultsCDC.WeightForStatureP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HCAP", model.ResultsCDC.HeadCircumferenceForAgeP.HasValue ? model.ResultsCDC.HeadCircumferenceForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty)
                );

            // The WHO block adds the skinfold and arm-circumference pairs to the CDC set: sixteen
            // children against ten, all of which CreateWHOResults requires.
            XElement whoResultsElement = measurementElement.Element("WHOResults");
            whoResultsElement.Add(
                new XElement("BMIZ", model.ResultsWHO.BMIForAgeZ.HasValue ? model.ResultsWHO.BMIForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HAZ", model.ResultsWHO.StatureForAgeZ.HasValue ? model.ResultsWHO.StatureForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WAZ", model.ResultsWHO.WeightForAgeZ.HasValue ? model.ResultsWHO.WeightForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WHZ", model.ResultsWHO.WeightForStatureZ.HasValue ? model.ResultsWHO.WeightForStatureZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HCAZ", model.ResultsWHO.HeadCircumferenceForAgeZ.HasValue ? model.ResultsWHO.HeadCircumferenceForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("SSFAZ", model.ResultsWHO.SSFForAgeZ.HasValue ? model.ResultsWHO.SSFForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("TSFAZ", model.ResultsWHO.TSFForAgeZ.HasValue ? model.ResultsWHO.TSFForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("MUACZ", model.ResultsWHO.MidUpperArmCircumferenceForAgeZ.HasValue ? model.ResultsWHO.MidUpperArmCircumferenceForAgeZ.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("BMIP", model.ResultsWHO.BMIForAgeP.HasValue ? model.ResultsWHO.BMIForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HAP", model.ResultsWHO.StatureForAgeP.HasValue ? model.ResultsWHO.StatureForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WAP", model.ResultsWHO.WeightForAgeP.HasValue ? model.ResultsWHO.WeightForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("WHP", model.ResultsWHO.WeightForStatureP.HasValue ? model.ResultsWHO.WeightForStatureP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("HCAP", model.ResultsWHO.HeadCircumferenceForAgeP.HasValue ? model.ResultsWHO.HeadCircumferenceForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("SSFAP", model.ResultsWHO.SSFForAgeP.HasValue ? model.ResultsWHO.SSFForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("TSFAP", model.ResultsWHO.TSFForAgeP.HasValue ? model.ResultsWHO.TSFForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                new XElement("MUACP", model.ResultsWHO.MidUpperArmCircumferenceForAgeP.HasValue ? model.ResultsWHO.MidUpperArmCircumferenceForAgeP.Value.ToString(CultureInfo.InvariantCulture) : string.Empty)
                );

            return measurementElement;
        }

        /// <summary>
        /// Rewrites an existing person element in place instead of replacing it, so the element
        /// keeps its position in the document. The NumericId attribute is left untouched. Every
        /// attribute and child written here must already exist, or Element/Attribute returns null
        /// and SetValue throws.
        /// </summary>
        protected override void SetXElementValue(Person model, XElement element)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (element == null) throw new ArgumentNullException("element");

            element.Attribute("Id").SetValue(model.GlobalRecordId);
            // Unlike CreateXElement, dates here use DateTime.ToString with the invariant culture,
            // "MM/dd/yyyy HH:mm:ss", which keeps the time of day. CreatePerson parses both forms.
            element.Attribute("DateCreated").SetValue(model.DateCreated.ToString(CultureInfo.InvariantCulture));
            element.Attribute("DateUpdated").SetValue(model.DateUpdated.ToString(CultureInfo.InvariantCulture));
            element.Attribute("UserCreated").SetValue(model.UserCreated);
            element.Attribute("UserUpdated").SetValue(model.UserUpdated);
            // SetValue with a bool writes "true"/"false", which bool.Parse reads back.
            element.Attribute("IsMeasureable").SetValue(model.IsMeasureable);

            element.Element("FirstName").SetValue(model.FirstName);
            element.Element("LastName").SetValue(model.LastName);
            // Sex is written from SexString, the same property CreatePerson fills from this
            // element.
            element.Element("Sex").SetValue(model.SexString);
            // An unset birth date is written as an empty string, as CreateXElement writes it.
            element.Element("DateBirth").SetValue(model.DateBirth.HasValue ? model.DateBirth.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            // SetValue turns the bool into "true"/"false" text.
            element.Element("IsDateBirthEstimated").SetValue(model.IsDateBirthEstimated);
            element.Element("StreetAddress").SetValue(model.StreetAddress);
            element.Element("City").SetValue(model.City);
            element.Element("Adm1").SetValue(model.Adm1);
            element.Element("Adm2").SetValue(model.Adm2);
            element.Element("Adm3").SetValue(model.Adm3);
            element.Element("PostalCode").SetValue(model.PostalCode);
            element.Element("Country").SetValue(model.Country);
            element.Element("HomePhoneNumber").SetValue(model.HomePhoneNumber);
            element.Element("WorkPhoneNumber").SetValue(model.WorkPhoneNumber);
            element.Element("CellPhoneNumber").SetValue(model.CellPhoneNumber);
            element.Element("Email").SetValue(model.Email);
            element.Element("Race").SetValue(model.Race);
            element.Element("Ethnicity").SetValue(model.Ethnicity);
            element.Element("Team").SetValue(model.Team);
            // Cluster is passed as is and converted to text by SetValue. The int.MinValue that
            // CreatePerson makes of empty text is therefore written as "-2147483648" and reads
            // back as int.MinValue, not as empty.
            element.Element("Cluster").SetValue(model.Cluster);
            element.Element("Household").SetValue(model.Household);

            // Measurements are synced to the model by Id. For example, if the XML holds A and B
            // and the model holds B and C, B is updated in place, A is removed and C is appended
            // at the end.
            XElement measurements = element.Element("Measurements");
            // When the person element has no Measurements child, its measurements are left as they
            // are and new ones are not written.
            if (measurements != null)
            {
                // Unmatched elements are collected first and removed after the loop, because
                // removing them while enumerating the lazy Elements sequence would disturb that
                // enumeration.
                List<XElement> deleteItems = new List<XElement>();
                foreach (XElement em in measurements.Elements("Measurement"))
                {
                    bool found = false;
                    foreach (Measurement m in model.Measurements)
                    {
                        // Ids are compared ordinally and ignoring case. An XML measurement without
                        // an Id attribute makes Attribute return null and throws here.
                        if (m.GlobalRecordId.Equals(em.Attribute("Id").Value, StringComparison.OrdinalIgnoreCase))
                        {
                            SetMeasurementXElementValue(m, em);
                            found = true;
                            // The first model measurement with a matching id wins, so if two share
                            // an id only the first is written.
                            break;
                        }
                    }
                    if (!found)
                    {
                        deleteItems.Add(em);
                    }
                }

                // The unmatched elements are removed only now, once the enumeration above has
                // finished.
                foreach (XElement item in deleteItems)
                {
                    item.Remove();
                }

                // This second pass runs after the removals, so it scans only the kept elements.
                // Both passes are nested loops, costing measurements times elements comparisons.
                foreach (Measurement m in model.Measurements)
                {
                    bool found = false;
                    foreach (XElement em in measurements.Elements("Measurement"))
                    {
                        if (m.GlobalRecordId.Equals(em.Attribute("Id").Value, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // New measurement elements go after the existing ones, so the document
                        // order is the kept elements followed by the new ones in model order.
                        measurements.Add(CreateMeasurementXElement(m));
                    }
                }

            }
        }

        /// <summary>
        /// Updates the measurement's own fields and replaces its stored CDCResults and WHOResults
        /// with the current scores.
        /// </summary>
        private void SetMeasurementXElementValue(Measurement model, XElement element)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (element == null) throw new ArgumentNullException("element");

            // As for the person, dates are written with the time of day included. DateMeasurement
            // below follows the same rule.
            element.Attribute("Id").SetValue(model.GlobalRecordId);
            element.Attribute("DateCreated").SetValue(model.DateCreated.ToString(CultureInfo.InvariantCulture));
            element.Attribute("DateUpdated").SetValue(model.DateUpdated.ToString(CultureInfo.InvariantCulture));

            element.Element("DateMeasurement").SetValue(model.DateMeasurement.ToString(CultureInfo.InvariantCulture));
            element.Element("IsDateMeasurementEstimated").SetValue(model.IsDateMeasurementEstimated);
            // AgeDays is always written as a number, never as empty text.
            element.Element("AgeDays").SetValue(model.AgeDays.ToString(CultureInfo.InvariantCulture));
            element.Element("IsRecumbent").SetValue(model.IsRecumbent);
            element.Element("HasOedema").SetValue(model.HasOedema);
            // Null optional measures become empty text, matching CreateMeasurementXElement and the
            // TryParse fallback in CreateMeasurement.
            element.Element("BMI").SetValue(model.BodyMassIndex.HasValue ? model.BodyMassIndex.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            element.Element("Ht").SetValue(model.Height.HasValue ? model.Height.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            element.Element("Wt").SetValue(model.Weight.HasValue ? model.Weight.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            element.Element("Hc").SetValue(model.HeadCircumference.HasValue ? model.HeadCircumference.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            element.Element("Muac").SetValue(model.MidUpperArmCircumference.HasValue ? model.MidUpperArmCircumference.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            element.Element("Ssf").SetValue(model.SubscapularSkinfold.HasValue ? model.SubscapularSkinfold.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            element.Element("Tsf").SetValue(model.TricepsSkinfold.HasValue ? model.TricepsSkinfold.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            // Notes and Location are passed straight to SetValue.
            element.Element("Notes").SetValue(model.Notes);
            element.Element("Location").SetValue(model.Location);

            // A throwaway full element is built only to get the score blocks in exactly the format
            // CreateMeasurementXElement writes, so score formatting lives in one place. Whole
            // blocks are replaced, so score children missing from the old element are added too.
            // The taken elements still belong to current, so LINQ to XML inserts copies of them.
            XElement current = CreateMeasurementXElement(model);
            element.Element("CDCResults").ReplaceWith(current.Element("CDCResults"));
            element.Element("WHOResults").ReplaceWith(current.Element("WHOResults"));
        }

        public XmlPersonRepository(string fileName, XName entityName)
            : base(fileName, entityName) { }

        protected override XElement GetParentElement()
        {
            // Uses the first People element under the document root and ignores any later ones.
            // First throws InvalidOperationException when the root has no People element.
            return Document.Root.Elements("People").First();
        }

        protected override object GetEntityId(Person entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");
            // Returns GlobalRecordId, the value stored in the Id attribute. Because CreateXElement
            // replaces it, read it after an element has been created if it must match that
            // element.
            return entity.GlobalRecordId;
        }
    }
}
