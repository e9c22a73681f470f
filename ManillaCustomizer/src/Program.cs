/*
 * Runs Form1 as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace Manilla_Customizer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
