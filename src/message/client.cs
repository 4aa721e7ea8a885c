/*
 * Keeps a static list of client names, guarded by a lock and free of duplicates, and shows it in a
 * window. While open, the window registers itself in client.manager so other code can call
 * updateForm; closing it clears that reference. updateForm copies the list under the same lock,
 * after re-posting itself to the UI thread when needed.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace brasalio.message
{
    /// <summary>
    /// 已检测到的客户端
    /// </summary>
    class client
    {
        public static List<string> list = new List<string>();

        /// <summary>
        /// 打开中的客户端列表窗口
        /// </summary>
        public static clientmanager manager = null;

        public static void add(string name)
        {
            // The lock is taken on the list itself, the same object updateForm locks while
            // copying.
            lock (list)
            {
                // Adding a name that is already present does nothing.
                if (!list.Contains(name))
                    list.Add(name);
            }
        }

        public static void del(string name)
        {
            lock (list)
            {
                // Removing a name that is not in the list does nothing.
                list.Remove(name);
            }
        }
    }

    /// <summary>
    /// 客户端列表窗口
    /// </summary>
    class clientmanager : Form
    {
        private ListBox lstClients = new ListBox();

        public clientmanager()
        {
            Name = "clientmanager";
            Text = "客户端";
            lstClients.Dock = DockStyle.Fill;
            Controls.Add(lstClients);
            Load += (sender, e) =>
            {
                client.manager = this;
                updateForm();
            };
            FormClosed += (sender, e) => client.manager = null;
        }

        public void updateForm()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(updateForm));
                return;
            }
            lstClients.Items.Clear();
            lock (client.list)
            {
                // The copy is taken under the lock, so a concurrent add or del cannot change the
                // list mid-copy.
                lstClients.Items.AddRange(client.list.ToArray());
            }
        }
    }
}
