using System.Collections.Generic;
using System.Threading.Tasks;
using Evbelio.Mobile.SQLite;

namespace Evbelio.Mobile
{
    public interface IContactsLoader
    {
        /// <summary>
        /// Returns a Collection of contacts
        /// </summary>
        Task<List<EvbelioContacts>> GetContacts();
    }
}
