using System;
using System.Windows.Forms;

namespace Freda2
{
    // The dictionary program reads the word to look up from the clipboard.
    public static class MyClipboard
    {
        public static void SetClipboardText(string text)
        {
            if (text == null || text == "")
            {
                Clipboard.Clear();
            }
            else
            {
                Clipboard.SetDataObject(text, true);
            }
        }
    }
}
