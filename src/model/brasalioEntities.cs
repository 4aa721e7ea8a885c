/*
 * Entity Framework context that takes its connection from the brasalioEntities connection string.
 */
using System.Data.Entity;

namespace brasalio.model
{
    public class brasalioEntities : DbContext
    {
        public brasalioEntities()
            : base("name=brasalioEntities")
        {
        }
    }
}
