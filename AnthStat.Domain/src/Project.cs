using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AnthStat.Domain
{
    /// <summary>
    /// A named set of people kept in one project file (.apj): a Project element whose attributes
    /// are the header, holding a People element with one Person element per person.
    /// </summary>
    public class Project
    {
        private readonly List<Person> _people = new List<Person>();
        private XmlPersonRepository _repository;

        /// <summary>
        /// A project not yet on disk, with no people.
        /// </summary>
        public Project(string name, string description, DataCaptureMode dataCaptureMode)
        {
            this.Name = name;
            this.Description = description;
            this.DataCaptureMode = dataCaptureMode;
        }

        /// <summary>
        /// A project read from its file, with the people stored there.
        /// </summary>
        public Project(string name, string description, string filePath, DataCaptureMode dataCaptureMode)
            : this(name, description, dataCaptureMode)
        {
            this.LocationOnDisk = filePath;
            this._repository = new XmlPersonRepository(filePath, "Person");
            this._people.AddRange(this._repository.GetAll());
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; } = string.Empty;
        public string IndicatorSet { get; set; } = string.Empty;
        public DataCaptureMode DataCaptureMode { get; private set; }
        public string LocationOnDisk { get; private set; }

        public IReadOnlyCollection<Person> People
        {
            get { return this._people; }
        }

        public void AddPerson(Person person)
        {
            this._people.Add(person);
        }

        public void RemovePerson(Guid id)
        {
            this._people.RemoveAll(p => p.GlobalRecordId.Equals(id.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        public void SetFileLocation(string filePath)
        {
            this.LocationOnDisk = filePath;
        }

        /// <summary>
        /// Brings the stored document up to date and returns it as XML text for the caller to
        /// write: the header from the properties, and exactly the people of People, stored ones
        /// updated, new ones inserted and removed ones deleted. A project not yet on disk first
        /// gets an empty file at LocationOnDisk to hold them.
        /// </summary>
        public string Save()
        {
            if (this._repository == null)
            {
                new XDocument(new XElement("Project", new XElement("People"))).Save(this.LocationOnDisk);
                this._repository = new XmlPersonRepository(this.LocationOnDisk, "Person");
            }

            var storedIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Person stored in this._repository.GetAll())
            {
                if (this._people.Any(p => p.GlobalRecordId.Equals(stored.GlobalRecordId, StringComparison.OrdinalIgnoreCase)))
                {
                    storedIds.Add(stored.GlobalRecordId);
                }
                else
                {
                    this._repository.Delete(stored);
                }
            }

            foreach (Person person in this._people)
            {
                if (storedIds.Contains(person.GlobalRecordId))
                {
                    this._repository.Update(person);
                }
                else
                {
                    this._repository.Insert(person);
                }
            }

            XElement root = this._repository.Document.Root;
            root.SetAttributeValue("Name", this.Name);
            root.SetAttributeValue("Description", this.Description);
            root.SetAttributeValue("Author", this.Author);
            root.SetAttributeValue("IndicatorSet", this.IndicatorSet);
            root.SetAttributeValue("DataCaptureMode", this.DataCaptureMode);
            return this._repository.Document.ToString();
        }
    }
}
