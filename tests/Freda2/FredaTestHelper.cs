using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Freda2;

namespace Tests.Freda2
{
    // Starts Freda2 as Program.Main does, without the registry and Application.Run: a fresh
    // temporary folder is the program folder (with the shipped logo and test-book image), its
    // "temp" subfolder the tempfolder setting. Returns once the library has loaded.
    public static class FredaTestHelper
    {
        public static string ProgramFolder;
        public static string TempFolder;

        public static void Start()
        {
            StopBook();
            if (ProgramFolder != null)
            {
                try { Directory.Delete(ProgramFolder, true); } catch (Exception) { }
            }
            ProgramFolder = Path.Combine(Path.GetTempPath(), "fredatest-" + Guid.NewGuid().ToString("N"));
            TempFolder = Path.Combine(ProgramFolder, "temp");
            Directory.CreateDirectory(TempFolder);
            foreach (string name in new string[] { "freda2logo.bmp", "freda_image.jpeg" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(ProgramFolder, name));

            Program.ProgramFolder = ProgramFolder;
            lock (FredaLibrary.libraryLoadLock)
            {
                FredaLibrary.loaded = false;
            }
            Program.GreyScreen = new FormGreyScreen();
            Program.Display = new FredaDisplay();
            Program.Control = new FredaControl();
            Program.Book = new FredaBook();
            Program.LoadSettings(false);
            Program.Control.ApplySetting("tempfolder", TempFolder);
            Program.LoadBookshelf();
            URICache.Init();
            while (!FredaLibrary.loaded)
                Thread.Sleep(50);
        }

        // Stops the book thread of the previous start: it must not work on into the next start's
        // folders, nor report its own end (or the loss of its folders) in a message box.
        public static void StopBook()
        {
            if (Program.Book == null) return;
            Program.SilenceErrorReporting = true;
            Thread worker = BookThread();
            // It is stopped where it waits (or found ended), not while it opens or writes a cache
            // file: stopped there, it would leave the file open to the rest of this process.
            DateTime end = DateTime.Now.AddSeconds(60);
            while ((worker.ThreadState & (ThreadState.WaitSleepJoin | ThreadState.Stopped)) == 0 && DateTime.Now < end)
                Thread.Sleep(10);
            worker.Abort();
            worker.Join(5000);
            Program.SilenceErrorReporting = false;
        }

        public static Thread BookThread()
        {
            return (Thread)typeof(FredaBook).GetField("_mWorkerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.Book);
        }

        // Waits for condition while the program's messages are handled, at most a minute.
        public static void WaitFor(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                if (DateTime.Now >= end)
                    Xunit.Assert.Fail("timed out (line " + line + ") at " + Program.Book.position.c + "," + Program.Book.position.w + " " + Program.Book.GetWordText(Program.Book.position) + " panel " + (FredaDisplay.frmShortcuts != null && FredaDisplay.frmShortcuts.Visible));
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // Calls a method of the program's, private ones too (its forms' handlers).
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }
    }
}
