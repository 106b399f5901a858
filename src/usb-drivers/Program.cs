/*
 * Runs mainForm on an STA thread until the form closes.
 */
using System;
using System.Windows.Forms;

namespace USB_INSTALL_DRIVERS
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new mainForm());
        }
    }
}
