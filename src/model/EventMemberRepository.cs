/*
 * Creates one brasalioEntities context per repository instance, kept in a private field.
 */
using System.Data.Entity;

namespace brasalio.model
{
    public class EventMemberRepository
    {
        private brasalioEntities _db = new brasalioEntities();

    }
}
