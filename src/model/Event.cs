/*
 * Model types: Event and CustomSetting have no members, and Role carries the names of the controls
 * it grants.
 */
namespace brasalio.model
{
    public class Event
    {
    }

    public class CustomSetting
    {
    }

    public class Role
    {
        /// <summary>
        /// 有权限的控件名称，以逗号分隔
        /// </summary>
        public string rights { get; set; }
    }
}
