using System.Collections.Generic;

namespace AnthStat.Infrastructure
{
    /// <summary>
    /// The stored entities of one kind, read and changed one at a time.
    /// </summary>
    public interface IRepository<T>
    {
        IEnumerable<T> GetAll();
        void Insert(T entity);
        void Update(T entity);
        void Delete(T entity);
    }
}
