using System;
using System.Windows.Forms;

namespace Freda2
{
    // A context menu item that carries the word it was opened on.
    public class WordDetailsMenuItem : MenuItem
    {
        public WordDetails wd;
    }
}
