/*
 * A control is granted only when the current role's comma-separated rights contain its Name
 * exactly; a null role or empty rights grants nothing.
 */
using System.Linq;
using System.Windows.Forms;

namespace brasalio.model
{
    public class EventRepository
    {
        /// <summary>
        /// 当前角色是否有该控件的权限
        /// </summary>
        public bool IsAuthority(Control ctr)
        {
            Role role = BrasalioConsole.role;
            if (role == null || string.IsNullOrEmpty(role.rights))
                return false;
            return role.rights.Split(',').Contains(ctr.Name);
        }
    }
}
