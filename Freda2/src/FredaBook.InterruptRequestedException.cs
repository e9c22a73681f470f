using System;

namespace Freda2
{
    public partial class FredaBook
    {
        // The purpose of this exception type is to implement Interruptible paging.
        // If the application wants to change something about the layout (eg,
        // current font has changed) in the middle of a pagination process, the
        // library needs a way to skip out of the pagination procedure without
        // taking CPU time to finish the pagination.  This exception type provides
        // that mechanism.
        private class InterruptRequestedException: System.Exception
        {
            /// <summary>
            /// Thrown only to unwind a pagination pass early; it carries no data, so callers must
            /// catch it and treat the chapter as still unpaginated.
            /// </summary>
            public InterruptRequestedException() { }
        }
    }
}
