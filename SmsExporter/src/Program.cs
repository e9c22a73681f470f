/*
 * Runs an ExportForm in the message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace SmsExporter
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new ExportForm());
        }
    }
}
