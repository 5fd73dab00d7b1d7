/*
 * Round-trips a Project through the XML text from Save, written to a temporary .apj file and read
 * back by the Project constructor that takes a path. Each test gets its own unique file path, and
 * Dispose deletes that file. The helpers build people and measurements and compute their WHO and
 * CDC scores before saving, so the stored values can be compared field by field after reopening.
 * The tests set the file location before their first save, and the second round edits the reopened
 * project before saving it again.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AnthStat.Domain;
using Xunit;

namespace AnthStat.Domain.Tests
{
    /// <summary>
    /// A project saved to its .apj file and read back, as ProjectViewModel does it.
    /// </summary>
    public class ProjectStorageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own GUID-named
        /// file and tests never share or read each other's file.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".apj");

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so tests that fail before
            // writing still dispose without error.
            File.Delete(this._path);
        }

        private static Person AddPerson(Project project, string firstName, Sex sex, DateTime dateBirth, int cluster)
        {
            // The numeric id is People.Count + 1, so it follows add order: 1 for the first person
            // and 2 for the second.
            var person = new Person(Guid.NewGuid().ToString(), DateTime.Now, project.People.Count + 1, project, false)
            {
                IsMeasureable = true,
                FirstName = firstName,
                LastName = "Doe",
                Sex = sex,
                DateBirth = dateBirth,
                Cluster = cluster
            };
            project.AddPerson(person);
            return person;
        }

        private static Measurement AddMeasurement(Person person, DateTime date, double? weight, double? height)
        {
            // AgeDays is the gap between the measurement date and the birth date, for example
            // 2025-01-01 to 2026-01-01 gives 365. DateBirth.Value throws when DateBirth is null,
            // so this helper needs a person who has a birth date.
            var measurement = new Measurement(Guid.NewGuid().ToString(), person, DateTime.Now, date)
            {
                AgeDays = (date - person.DateBirth.Value).TotalDays,
                Weight = weight,
                Height = height,
                IsRecumbent = true,
                HasOedema = false,
                Notes = "n " + weight,
                Location = "Clinic"
            };
            // Both score sets are computed before saving, so the reopened scores have saved values
            // to be compared against.
            measurement.ResultsWHO.CalculateScores();
            measurement.ResultsCDC.CalculateScores();
            person.AddMeasurement(measurement);
            return measurement;
        }

        private Project SaveAndReopen(Project project)
        {
            // Name, description and capture mode are passed in from the original object, not read
            // from the file. This is why the first test checks Author and DataCaptureMode on the
            // XML root directly.
            XDocument.Parse(project.Save()).Save(this._path);
            return new Project(project.Name, project.Description, this._path, project.DataCaptureMode);
        }

        [Fact]
        public void ProjectKeepsItsPeopleThroughSaveChangeAndReopen()
        {
            var project = new Project("Clinic", "Under fives", DataCaptureMode.NutritionalSurvey) { Author = "Ann", IndicatorSet = "WHO2006" };
            Person boy = AddPerson(project, "Tom", Sex.Male, new DateTime(2025, 1, 1), 7);
            AddMeasurement(boy, new DateTime(2026, 1, 1), 11.0, 76.0);
            // HasOedema is set after the scores were already computed. The test therefore checks
            // that the flag itself round-trips, not that the scores follow it.
            AddMeasurement(boy, new DateTime(2026, 3, 1), null, 78.5).HasOedema = true;
            Person girl = AddPerson(project, "Ann", Sex.Female, new DateTime(2024, 6, 15), 3);
            // IsRecumbent is changed after the scores are computed, so the file must keep this
            // flag independently of the scores.
            AddMeasurement(girl, new DateTime(2026, 1, 1), 10.5, 80.0).IsRecumbent = false;
            project.SetFileLocation(this._path);

            Project reopened = this.SaveAndReopen(project);

            XElement root = XDocument.Load(this._path).Root;
            Assert.Equal("Ann", root.Attribute("Author").Value);
            Assert.Equal("NutritionalSurvey", root.Attribute("DataCaptureMode").Value);
            Assert.Equal(2, reopened.People.Count);
            foreach (Person saved in project.People)
            {
                // People and measurements are matched by GlobalRecordId rather than by position,
                // so the test does not depend on the stored order.
                Person read = reopened.People.Single(p => p.GlobalRecordId == saved.GlobalRecordId);
                Assert.Equal(saved.FirstName, read.FirstName);
                Assert.Equal(saved.Sex, read.Sex);
                Assert.Equal(saved.DateBirth, read.DateBirth);
                Assert.Equal(saved.Cluster, read.Cluster);
                Assert.Equal(saved.Measurements.Count(), read.Measurements.Count());
                foreach (Measurement m in saved.Measurements)
                {
                    Measurement r = read.Measurements.Single(x => x.GlobalRecordId == m.GlobalRecordId);
                    Assert.Equal(m.DateMeasurement, r.DateMeasurement);
                    // AgeDays is compared exactly, so the stored double must read back to the same
                    // value.
                    Assert.Equal(m.AgeDays, r.AgeDays);
                    Assert.Equal(m.Weight, r.Weight);
                    Assert.Equal(m.Height, r.Height);
                    Assert.Equal(m.IsRecumbent, r.IsRecumbent);
                    Assert.Equal(m.HasOedema, r.HasOedema);
                    Assert.Equal(m.Notes, r.Notes);
                    Assert.Equal(m.ResultsWHO.WeightForAgeZ, r.ResultsWHO.WeightForAgeZ);
                    Assert.Equal(m.ResultsWHO.StatureForAgeP, r.ResultsWHO.StatureForAgeP);
                    Assert.Equal(m.ResultsCDC.WeightForStatureZ, r.ResultsCDC.WeightForStatureZ);
                }
            }

            // Second round: change Tom, remove Ann, add Bea.
            Person tom = reopened.People.Single(p => p.FirstName == "Tom");
            string tomId = tom.GlobalRecordId;
            tom.FirstName = "Thomas";
            tom.Sex = Sex.Female;
            Measurement first = tom.Measurements.First();
            first.Weight = 12.0;
            // Only the WHO scores are recomputed after the weight changes, and the assertion
            // further down compares against this new value.
            first.ResultsWHO.CalculateScores();
            // The ids were made with Guid.NewGuid().ToString(), so they parse back into the Guid
            // that RemovePerson takes.
            reopened.RemovePerson(new Guid(reopened.People.Single(p => p.FirstName == "Ann").GlobalRecordId));
            // Ann has been removed, so People.Count is 1 and Bea gets numeric id 2.
            Person bea = AddPerson(reopened, "Bea", Sex.Female, new DateTime(2023, 2, 2), 5);
            AddMeasurement(bea, new DateTime(2026, 2, 2), 13.0, 92.0);

            Project third = this.SaveAndReopen(reopened);

            // The names are sorted before comparing, so the assertion holds whatever order the
            // file stores people in.
            Assert.Equal(new[] { "Bea", "Thomas" }, third.People.Select(p => p.FirstName).OrderBy(n => n));
            Person thomas = third.People.Single(p => p.FirstName == "Thomas");
            Assert.Equal(tomId, thomas.GlobalRecordId);
            Assert.Equal(Sex.Female, thomas.Sex);
            Measurement changed = thomas.Measurements.Single(m => m.GlobalRecordId == first.GlobalRecordId);
            Assert.Equal(12.0, changed.Weight);
            Assert.Equal(first.ResultsWHO.WeightForAgeZ, changed.ResultsWHO.WeightForAgeZ);
            Assert.Equal(2, thomas.Measurements.Count());
            Assert.Single(third.People.Single(p => p.FirstName == "Bea").Measurements);
        }

        [Fact]
        public void PersonWithoutChosenSexIsStoredAsMale()
        {
            var project = new Project("P", string.Empty, DataCaptureMode.IndividualAssessments);
            Person person = AddPerson(project, "X", Sex.Male, new DateTime(2025, 1, 1), 0);
            // An empty SexString stands for "no sex chosen". The test expects "Male" after
            // reopening.
            person.SexString = string.Empty;
            project.SetFileLocation(this._path);

            Project reopened = this.SaveAndReopen(project);

            Assert.Equal("Male", reopened.People.Single().SexString);
        }

        [Fact]
        public void PersonWithoutBirthDateIsKeptThroughSaveChangeAndReopen()
        {
            var project = new Project("P", string.Empty, DataCaptureMode.IndividualAssessments);
            // DateBirth is cleared after AddPerson and no measurement is added, so the AgeDays
            // helper is never run on a null birth date.
            AddPerson(project, "X", Sex.Female, new DateTime(2025, 1, 1), 0).DateBirth = null;
            project.SetFileLocation(this._path);

            Project reopened = this.SaveAndReopen(project);
            reopened.People.Single().FirstName = "Y";
            Project third = this.SaveAndReopen(reopened);

            Assert.Equal("Y", third.People.Single().FirstName);
            Assert.Null(third.People.Single().DateBirth);
        }

        [Fact]
        public void FileWithoutPeopleOrWithAnIncompletePersonCannotBeOpened()
        {
            // A Project root with no People element is expected to make the constructor throw
            // InvalidOperationException.
            File.WriteAllText(this._path, "<Project Name=\"P\" />");
            Assert.Throws<InvalidOperationException>(() => new Project("P", string.Empty, this._path, DataCaptureMode.IndividualAssessments));

            // A Person that has only Id, DateCreated and NumericId is expected to fail with
            // NullReferenceException.
            File.WriteAllText(this._path, "<Project><People><Person Id=\"1\" DateCreated=\"01/01/2026\" NumericId=\"1\" /></People></Project>");
            Assert.Throws<NullReferenceException>(() => new Project("P", string.Empty, this._path, DataCaptureMode.IndividualAssessments));

            // This path is never created, so opening it throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new Project("P", string.Empty, this._path + ".missing", DataCaptureMode.IndividualAssessments));
        }
    }
}
