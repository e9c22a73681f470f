/*
 * Starts the program by running the PPC_InterfaceMonitor_Haupt form on the message loop.
 */
using System;
using System.Windows.Forms;

namespace PPC_InterfaceMonitor {
    static class Program {

        [MTAThread]
        static void Main() {
            Application.Run( new PPC_InterfaceMonitor_Haupt() );
        }
    }
}
