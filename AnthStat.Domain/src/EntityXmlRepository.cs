using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AnthStat.Infrastructure
{
    /// <summary>
    /// Keeps entities as elements of an XML document loaded from a file. Subclasses say where the
    /// elements live and how an entity maps to its element; changes stay in Document until the
    /// caller writes it out.
    /// </summary>
    public abstract class EntityXmlRepository<T> : IRepository<T>
    {
        protected EntityXmlRepository(string fileName, XName entityName)
        {
            this.Document = XDocument.Load(fileName);
            this.ElementName = entityName;
        }

        /// <summary>
        /// The loaded document with every change made through the repository. Internal as well,
        /// so that the domain can return the whole file's text after saving.
        /// </summary>
        protected internal XDocument Document { get; private set; }

        protected XName ElementName { get; private set; }

        protected abstract Func<XElement, T> Selector { get; }

        protected abstract XElement CreateXElement(T entity);

        protected abstract void SetXElementValue(T entity, XElement element);

        protected abstract XElement GetParentElement();

        protected abstract object GetEntityId(T entity);

        public IEnumerable<T> GetAll()
        {
            return GetParentElement().Elements(ElementName).Select(Selector).ToList();
        }

        public void Insert(T entity)
        {
            GetParentElement().Add(CreateXElement(entity));
        }

        public void Update(T entity)
        {
            SetXElementValue(entity, GetEntityElement(entity));
        }

        public void Delete(T entity)
        {
            GetEntityElement(entity).Remove();
        }

        /// <summary>
        /// The element whose Id attribute is the entity's id; throws if there is none.
        /// </summary>
        private XElement GetEntityElement(T entity)
        {
            string id = GetEntityId(entity).ToString();
            return GetParentElement().Elements(ElementName).First(e => (string)e.Attribute("Id") == id);
        }
    }
}
