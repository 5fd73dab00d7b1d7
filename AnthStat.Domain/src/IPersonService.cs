/*
 * Contract for fetching, listing and deleting Person records by integer id, exposing the
 * underlying Person repository as well.
 */
using System.Collections.Generic;
using AnthStat.Infrastructure;

namespace AnthStat.Domain
{
    public interface IPersonService
    {
        Person GetPersonById(int id);
        bool DeletePerson(int id);
        IEnumerable<Person> GetAll();
		
        IRepository<Person> PersonRepository { get; }
    }
}
