/*
 * Copies the venue, event id, printer and access-control settings from app settings into
 * BrasalioConsole. It opens the serial port only when access control is on. It then starts a
 * background thread running ReceiveBroadcast for the sign-in form and calls request.start.
 * request.stop runs after the window closes.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;
using brasalio.message;

namespace brasalio
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // A missing venue key keeps the venue value BrasalioConsole already holds.
            BrasalioConsole.venue = ConfigurationManager.AppSettings["venue"] ?? BrasalioConsole.venue;
            // TryParse writes 0 or false for a missing or invalid value, so these settings default
            // to zero or off.
            int.TryParse(ConfigurationManager.AppSettings["eventId"], out BrasalioConsole.eventId);
            bool.TryParse(ConfigurationManager.AppSettings["shared_printer"], out BrasalioConsole.shared_printer);
            bool.TryParse(ConfigurationManager.AppSettings["enable_accessControl"], out BrasalioConsole.enable_accessControl);
            if (BrasalioConsole.enable_accessControl)
                BrasalioConsole.serialPort = new SerialPortClass(ConfigurationManager.AppSettings["accessPort"], ConfigurationManager.AppSettings["accessPortBaudrate"], null);

            Application.EnableVisualStyles();
            Form1 form = new Form1();
            BrasalioConsole.signin_form = form;
            Thread listener = new Thread(() => BrasalioConsole.ReceiveBroadcast(form));
            listener.IsBackground = true;
            listener.Start();
            request.start();
            Application.Run(form);
            request.stop();
        }
    }
}
