/*
 * Declares three forms and one user control, none with members of its own.
 */
using System.Windows.Forms;

namespace brasalio
{
    public class Form1_n : Form
    {
    }

    public class AddUser2 : Form
    {
    }

    public class Display : Form
    {
    }

    public class ucSignin : UserControl
    {
    }
}
