/*
 * Starts the program and holds the static state and helpers that the rest of it shares. Main joins
 * the command-line arguments into one string and creates the shared display, control and book
 * objects. It then reads install and dictionary locations from the registry, loads settings and
 * the bookshelf, and opens a book named by the argument (a URI, a rooted path or a book id) or the
 * most recent book. Finally it runs the display's message loop, restarting it after an
 * out-of-memory error once memory is released. Alongside sit an append-only log, an error handler
 * that marshals to the display thread and checks for missing or full storage, and path properties
 * that build folders under the program folder or the configured temp folder.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using System.Drawing;
using Microsoft.Win32;

namespace Freda2
{
    static class Program
    {
        //
        // Version numbers, eg '2.0.8' for version 2 release 0 modification 8.
        // 

        public static int VersionMajor = 2;
        public static int VersionMinor = 0;
        /// <summary>
        /// Together with the other version fields, this is written into the log line once
        /// initialisation succeeds; with the values here that line reads "Version=2.0 104 2003SE".
        /// </summary>
        public static int BuildNumber = 104;
        public static string BuildTarget = "2003SE";

        //
        // Shared objects, such as main form, app library, bookshelf, etc ...
        //

        public static FredaDisplay Display = null;
        /// <summary>
        /// These are set once in Main, in the order Display, Control, Book, before any
        /// initialisation step runs, because settings and the bookshelf are applied through them.
        /// HandleUnexpectedError checks Display and Control for null before relying on them.
        /// </summary>
        public static FredaControl Control = null;
        public static FredaBook Book = null;
        /// <summary>
        /// Created first in Main, before anything else that can fail, and hidden each time the
        /// message loop starts or restarts.
        /// </summary>
        public static FormGreyScreen GreyScreen = null;

        //
        // Meta information, from registry or wherever
        //

        public static string ProgramFolder = "";
        /// <summary>
        /// LoadRegistryInfo sets this to null when no file exists at the path it found; a null
        /// value marks the dictionary lookup as unavailable.
        /// </summary>
        public static string SlovoEdPath = "";

        //
        // Command-line parameters
        //

        public static string CommandLineArgs = "";

        /// <summary>
        /// Set to true only in Main, at the point where the last book is opened automatically at
        /// start-up and the stored autoopenlastbook setting is switched off.
        /// </summary>
        public static bool setAutoOpenLastBook = false;


        //
        // -------------------------------------------------------
        // Application Entry Point
        // -------------------------------------------------------
        //

        [MTAThread]
        static void Main(string[] args)
        {

            // --------------------------------------------------
            // Process Command Line Arguments
            // --------------------------------------------------

            CommandLineArgs = null;
            // All arguments are joined with single spaces, so a path that was split at its spaces
            // is rebuilt. For example, the arguments \My and Books\a.htm give "\My Books\a.htm". A
            // single argument is used as is, and no arguments give an empty string.
            if (args.Length == 1)
            {
                CommandLineArgs = args[0];
            }
            else if (args.Length == 0)
            {
                CommandLineArgs = "";
            }
            else
            {
                CommandLineArgs = args[0];
                for (int i = 1; i < args.Length; ++i)
                {
                    CommandLineArgs += " ";
                    CommandLineArgs += args[i];
                }
            }
            // Whitespace is trimmed first and then any quote characters at either end, so
            // "\books\a.htm"  becomes \books\a.htm. Quotes inside the string are kept.
            CommandLineArgs = CommandLineArgs.Trim();
            CommandLineArgs = CommandLineArgs.Trim(new Char[] { '\"', '\'' });

            // --------------------------------------------------
            // Prepare Error-Handling
            // --------------------------------------------------

            GreyScreen = new FormGreyScreen();

            // --------------------------------------------------
            // Create Primary Objects
            // --------------------------------------------------

            Display = new FredaDisplay();
            Control = new FredaControl();
            Book = new FredaBook();
            OomThreshold = -1;

            // --------------------------------------------------
            // Initialisation
            // --------------------------------------------------

            try
            {
                // This must run first, because it sets ProgramFolder, which LoadSettings needs
                // through SettingsFolder and LogMessage needs to place the log file. An exception
                // in any of these four steps skips the rest of them and goes to
                // HandleUnexpectedError with exitIfUndiagnosed true. Main itself then carries on
                // with the startup argument and the message loop.
                LoadRegistryInfo();
                LoadSettings(false);
                LoadBookshelf();
                URICache.Init();
                LogMessage("Initialisation completed.  Version=" + VersionMajor + "." + VersionMinor + " " + BuildNumber + " " + BuildTarget);
            }
            catch (Exception e)
            {
                HandleUnexpectedError("while initialising", e);
            }

            // --------------------------------------------------
            // Process Startup Arguments
            // --------------------------------------------------

            if ((CommandLineArgs != null) && (CommandLineArgs != ""))
            {
                try
                {
                    if (CommandLineArgs.StartsWith("http:") || CommandLineArgs.StartsWith("file:"))
                    {
                        // OpenBook specified by URI
                        LogMessage("Main: attempting to open URI pointed at by command line argument: " + CommandLineArgs);
                        Control.OpenBookURI(CommandLineArgs);
                    }
                    else if (CommandLineArgs.StartsWith("/") || CommandLineArgs.StartsWith("\\"))
                    {
                        // OpenBook specified as a filename
                        string bookUri = "file://" + CommandLineArgs.Replace('\\', '/');
                        LogMessage("Main: attempting to open file pointed at by command line argument: " + CommandLineArgs + " : opening book URI " + bookUri);
                        Control.OpenBookURI(bookUri);
                    }
                    else
                    {
                        // OpenBook specified by BookId
                        LogMessage("Main: attempting to open Book ID specified as command line argument: " + CommandLineArgs);
                        string bookId = CommandLineArgs;
                        // Library loading is requested only if it has not happened yet. The loop
                        // below then polls loaded every 100 ms, and entering and leaving
                        // libraryLoadLock at once makes each pass first block until any holder of
                        // that lock lets it go. The loop has no time limit, so Main waits here
                        // until loaded becomes true.
                        if (!FredaLibrary.loaded)
                        {
                            Book.NotifyLibraryNeedsLoading();
                        }
                        while (!FredaLibrary.loaded)
                        {
                            lock (FredaLibrary.libraryLoadLock)
                            {
                            }

                            if (!FredaLibrary.loaded)
                            {
                                Thread.Sleep(100);
                            }
                        }
                        // Get fills these by ref, but Main uses only its bool result, to confirm
                        // the id exists, before opening the book by id. An unknown id is logged
                        // and no book is opened.
                        string uri = "";
                        string thumbnail = "";
                        string title = "(library not loaded)";
                        string author = "";
                        string series = "";
                        string source = "";
                        string language = "";
                        string metadata = "";
                        if (!FredaLibrary.Get(bookId, ref uri, ref thumbnail, ref title, ref author, ref series, ref source, ref language, ref metadata))
                        {
                            LogMessage("Main cannot find a book with id '" + bookId + "'");
                        }
                        else
                        {
                            Control.OpenBook(bookId);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure while opening a book from the argument is logged together with
                    // the argument string, and start-up continues into the message loop.
                    LogMessage("Exception while processing command line arg string '" + CommandLineArgs + "'.", e);
                }
            }
            else if ((bool)Control.GetSettingValue("autoopenlastbook"))
            {
                // The setting is switched off and saved before the book is opened. If start-up
                // breaks down while opening that book, the setting is therefore already off on the
                // next start.
                Control.ApplySetting("autoopenlastbook", false);
                Control.SaveSettings();
                Control.OpenMostRecentBook();
                setAutoOpenLastBook = true;
            }

            // --------------------------------------------------
            // Main Application Loop
            // --------------------------------------------------

            bool loopAgain = true;
            // Application.Run returns when the display closes, and that ends the loop. An
            // OutOfMemoryException escaping the loop releases memory through
            // FredaBook.OomReleaseMemory and runs the display again. A second OutOfMemoryException
            // during the release stops the loop, and Main returns. Other exceptions are not caught
            // here.
            while (loopAgain)
            {
                try
                {
                    GreyScreen.Hide();
                    Application.Run(Display);
                    loopAgain = false;
                }
                catch (System.OutOfMemoryException)
                {
                    LogMessage("Application loop has thrown an OOM exception; trying to release memory and restart.");
                    try
                    {
                        FredaBook.OomReleaseMemory();
                        LogMessage("Application loop has finished releasing memory");
                    }
                    catch (System.OutOfMemoryException)
                    {
                        LogMessage("Application loop has been unable to free enough memory.  Exiting.");
                        loopAgain = false;
                    }
                    if (loopAgain)
                    {
                        LogMessage("Application loop will now restart ... ");
                    }
                }
            }
        }

        // -------------------------------------------------------
        // Logging
        // -------------------------------------------------------

        private static BookLock LogFileLock = new BookLock();

        /// <summary>
        /// Each call opens logfile.txt in ProgramFolder for appending, writes one line and closes
        /// the file again, so nothing stays open between messages. LogFileLock keeps writers on
        /// different threads from mixing their lines. Failures in opening or writing are swallowed,
        /// so a log call does not throw to its caller. Before ProgramFolder is set, combining the
        /// empty string gives just logfile.txt, relative to the current folder. Timestamps use the
        /// short date and time formats, so they only resolve to the minute.
        /// </summary>
        public static void LogMessage(string s)
        {
            string timestamp=DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            lock (LogFileLock)
            {
                StreamWriter o = null;
                try
                {
                    o = new StreamWriter(Path.Combine(ProgramFolder, "logfile.txt"), true);
                    o.WriteLine(timestamp + ": " + s);
                }
                catch { }
                finally
                {
                    if (o != null) { o.Close(); }
                }
            }
        }

        /// <summary>
        /// Works like the one-argument overload but adds the exception's message and stack trace on
        /// their own lines, and takes the timestamp inside the lock. If ex is null, the exception
        /// arises after the first line has been written and is swallowed, so the message line is
        /// still kept.
        /// </summary>
        public static void LogMessage(string s, Exception ex)
        {
            lock (LogFileLock)
            {
                StreamWriter o = null;
                try
                {
                    string timestamp = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    o = new StreamWriter(Path.Combine(ProgramFolder, "logfile.txt"), true);
                    o.WriteLine(timestamp + ": " + s);
                    o.WriteLine(ex.Message);
                    o.WriteLine(ex.StackTrace);
                }
                catch { }
                finally
                {
                    if (o != null) { o.Close(); }
                }
            }
        }

        // -------------------------------------------------------
        // Exit
        // -------------------------------------------------------

        public static void Exit()
        {
            // Application.Exit ends the running message loop. Application.Run in Main then returns
            // normally, which sets loopAgain to false, so the loop does not restart.
            LogMessage("Exit() called; application will halt.");
            Application.Exit();
        }

        // -------------------------------------------------------
        // Registry
        // -------------------------------------------------------

        private static void LoadRegistryInfo()
        {
            // program folder
            try
            {
                // Reads InstallDir under HKLM\Software\Freda. OpenSubKey returns null for a
                // missing key, so a missing key throws on the next call and lands in the catch. A
                // missing value instead gives a null ProgramFolder without reaching the catch.
                RegistryKey LM = Microsoft.Win32.Registry.LocalMachine;
                RegistryKey swKey = LM.OpenSubKey("Software");
                RegistryKey freda = swKey.OpenSubKey("Freda");
                string prgfile = (string)freda.GetValue("InstallDir");
                ProgramFolder = prgfile;
                LogMessage("Read from registry: program file is in folder " + prgfile);
            }
            catch (Exception e)
            {
                // The second call below passes e again, so the exception is logged twice.
                // ProgramFolder is then set to the program's own folder (the local path of the
                // assembly's CodeBase URI). The earlier assignment of "\" is overwritten straight away.
                ProgramFolder = @"\";
                LogMessage("Unexpected exception reading program folder from registry:", e);
                LogMessage("Assuming program folder is the folder of Freda2.exe", e);
                ProgramFolder = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            }
            // SlovoEd path
            try
            {
                /* HKEY_LOCAL_MACHINE\Software\Paragon\Resident 7\Brands    SlovoEd: "\Program Files\SlovoEd 7\SlovoEd.exe" */
                RegistryKey LM = Microsoft.Win32.Registry.LocalMachine;
                // Walks four key levels down to Brands in the same way, and reads the dictionary
                // program's path from a named value there. A missing level throws, and the catch
                // falls back to a fixed path.
                RegistryKey swKey = LM.OpenSubKey("Software");
                RegistryKey par = swKey.OpenSubKey("Paragon");
                RegistryKey res7 = par.OpenSubKey("Resident 7");
                RegistryKey brands = res7.OpenSubKey("Brands");
                SlovoEdPath = (string)brands.GetValue("SlovoEd");
            }
            catch (Exception e)
            {
                //
                // SlovoEd 7 is now supported
                // 
                SlovoEdPath = @"\Program Files\SlovoEd 7\SlovoEd.exe";
                LogMessage("Exception reading SlovoEd dictionary location from registry:", e);
                LogMessage("Assuming SlovoEd is at \\Program Files\\SlovoEd 7\\SlovoEd.exe");
            }
            // The path is checked whether it came from the registry or from the fallback. A null
            // path, from a missing value, also fails File.Exists and so ends as null.
            if (!File.Exists(SlovoEdPath))
            {
                LogMessage("SlovoEd program not found at " + SlovoEdPath);
                LogMessage("SlovoEd dictionary will not be available for lookup");
                SlovoEdPath = null;
            }
        }

        // -------------------------------------------------------
        // Settings
        // -------------------------------------------------------

        public static void LoadSettings(bool resetToFactorySettings)
        {
            // Factory values are loaded in both cases. With resetToFactorySettings true they are
            // written over freda.fst in SettingsFolder; otherwise that file is read into the same
            // object. Either way the result goes to Control.ApplySettings, so Control must already
            // exist. Reading SettingsFolder throws if ProgramFolder does not exist.
            Settings settings = new Settings();
            settings.LoadFactorySettings();
            string settingsFile = Path.Combine(SettingsFolder, "freda.fst");
            if (resetToFactorySettings)
            {
                settings.SaveToFile(settingsFile);
            }
            else
            {
                settings.LoadFromFile(settingsFile);
            }
            Control.ApplySettings(settings);
        }

        // -------------------------------------------------------
        // Bookshelf
        // -------------------------------------------------------

        public static void LoadBookshelf()
        {
            Bookshelf.Load();
        }

        // -------------------------------------------------------
        // Error-handling:
        // 
        // SilenceErrorReporting is because we need to be able to
        // close a book between showing a messagebox and returning.
        // If we don't silence messages during book closure, then
        // recursive errors will be displayed.
        // 
        // -------------------------------------------------------

        static public bool SilenceErrorReporting = false;

        /// <summary>
        /// Has the same signature as the three-argument HandleUnexpectedError, so Display.Invoke
        /// can run that method on the display thread.
        /// </summary>
        private delegate void ErrorInvoker(string context, Exception e, bool exitIfUndiagnosed);

        /// <summary>
        /// An error that the handler cannot diagnose ends the program through this overload, rather
        /// than only closing the book.
        /// </summary>
        static public void HandleUnexpectedError(string context, Exception e)
        {
            HandleUnexpectedError(context, e, true);
        }

        static public void HandleUnexpectedError(string context, Exception e, bool exitIfUndiagnosed)
        {
            // An error on another thread (the book's) is handled on the display's thread, where
            // the message box waits for the user and Exit ends the application's loop.
            if (Display != null && Display.InvokeRequired)
            {
                // Invoke blocks until the handler has finished on the display thread, so the
                // IsDisposed check below sees its outcome, such as a display closed by Exit.
                Display.Invoke(new ErrorInvoker(HandleUnexpectedError), context, e, exitIfUndiagnosed);
                // Once the program has exited, this thread has nothing left to do.
                if (Display.IsDisposed)
                {
                    Thread.CurrentThread.Abort();
                }
                return;
            }
            // SilenceErrorReporting guards against re-entry. A second error raised while this one
            // is being handled, for instance from CloseBook, does nothing, and only the call that
            // set the flag clears it again at its end. Around each message box the
            // flag is briefly set to false so the box can be shown, then set back to true before
            // the book is closed or the program exits.
            if (!SilenceErrorReporting)
            {
                SilenceErrorReporting = true;
                try
                {
                    if (Control != null)
                    {
                        // Both folders are checked first. If either one is gone, the book is
                        // closed after a message, without probing for space.
                        string tempFolder = (string)Control.GetSettingValue("tempfolder");
                        if (!Directory.Exists(ProgramFolder) || !Directory.Exists(tempFolder))
                        {
                            // program folder or temp folder missing, ==> user has removed card or reset device
                            SilenceErrorReporting = false;
                            Display.ShowMessageBox("Freda's working files have become inaccessible.  Have you removed a storage card?  If so, please re-insert it.");
                            SilenceErrorReporting = true;
                            Control.CloseBook();
                        }
                        else
                        {
                            // check whether temp folder is full .... alternatively check whether program folder is full
                            string testFileName = Path.Combine(tempFolder, "testfile1.dat");
                            // Free space is probed by writing 1000 four-byte values, 4000 bytes in
                            // all, to a test file, first in the temp folder and then in the
                            // program folder. Any exception while creating or writing the file
                            // counts as full.
                            bool tempIsFull = false;
                            bool progIsFull = false;
                            try
                            {
                                FileStream tmpStream = File.Open(testFileName, FileMode.Create);
                                using (BinaryWriter tmpWriter = new BinaryWriter(tmpStream))
                                {
                                    for (int i = 0; i < 1000; ++i)
                                    {
                                        tmpWriter.Write(0xDEADBEEF);
                                    }
                                }
                            }
                            catch
                            {
                                tempIsFull = true;
                            }
                            // The test file is deleted whether or not the write worked. An
                            // exception from the delete goes to the outer catch, which logs the
                            // original error and exits.
                            File.Delete(testFileName);
                            testFileName = Path.Combine(ProgramFolder, "testfile1.dat");
                            try
                            {
                                FileStream tmpStream = File.Open(testFileName, FileMode.Create);
                                using (BinaryWriter tmpWriter = new BinaryWriter(tmpStream))
                                {
                                    for (int i = 0; i < 1000; ++i)
                                    {
                                        tmpWriter.Write(0xDEADBEEF);
                                    }
                                }
                            }
                            catch
                            {
                                progIsFull = true;
                            }
                            File.Delete(testFileName);
                            // When storage is full, the book is closed. Otherwise
                            // exitIfUndiagnosed chooses between exiting and closing the book. Only
                            // these undiagnosed cases write e to the log.
                            if (tempIsFull || progIsFull)
                            {
                                SilenceErrorReporting = false;
                                Display.ShowMessageBox("Freda cannot create its working files.  It looks like your device has run out of memory or storage card space.  Please delete some files.");
                                SilenceErrorReporting = true;
                                Control.CloseBook();
                            }
                            else if (exitIfUndiagnosed)
                            {
                                SilenceErrorReporting = false;
                                Display.ShowMessageBox("Sorry: Freda has encountered an unexpected problem and has to exit.");
                                // The log entry is written after the message box, so it appears
                                // only once the user has dismissed the box.
                                LogMessage("HandleUnexpectedError is exiting from context '" + context + "', following exception:", e);
                                SilenceErrorReporting = true;
                                Exit();
                            }
                            else
                            {
                                SilenceErrorReporting = false;
                                Display.ShowMessageBox("Sorry: Freda has encountered an unexpected problem and has closed your book.");
                                LogMessage("HandleUnexpectedError is closing book from context '" + context + "', following exception:", e);
                                SilenceErrorReporting = true;
                                Control.CloseBook();
                            }
                        }
                    }
                    else if (exitIfUndiagnosed)
                    {
                        // This branch is reached only when Control is null, so no folder or space
                        // checks are made and exitIfUndiagnosed alone decides what happens.
                        SilenceErrorReporting = false;
                        Display.ShowMessageBox("Sorry: Freda has encountered an unexpected problem and has to exit.");
                        LogMessage("HandleUnexpectedError is exiting from context '" + context + "', following exception:", e);
                        SilenceErrorReporting = true;
                        Exit();
                    }
                    else
                    {
                        SilenceErrorReporting = false;
                        Display.ShowMessageBox("Sorry: Freda has encountered an unexpected problem and has closed your book.");
                        LogMessage("HandleUnexpectedError is closing book from context '" + context + "', following exception:", e);
                        SilenceErrorReporting = true;
                        Control.CloseBook();
                    }
                }
                catch
                {
                    // Handling if nothing else!
                    SilenceErrorReporting = false;
                    // Any exception inside the handler ends here, whether it comes from a message
                    // box, CloseBook or the probes. The original exception e is logged and the
                    // program exits without a message box.
                    LogMessage("HandleUnexpectedError has failed while trying to diagnose exception:", e);
                    Exit();
                }
                // This also runs after the catch above, because the catch does not rethrow, so the
                // flag is always cleared by the call that set it.
                SilenceErrorReporting = false;
            }
        }

        // -------------------------------------------------------
        // Paths
        // -------------------------------------------------------

        public static string PresetsFolder
        {
            // Each read checks ProgramFolder and throws if it is missing, then creates presets2
            // beneath it if needed. A failed create is only logged, and the path is still
            // returned, so a caller may get a folder that does not exist.
            get
            {
                if (!Directory.Exists(ProgramFolder))
                {
                    LogMessage("Problem with presets folder: Program Folder '" + ProgramFolder + "' is missing.");
                    throw new Exception("Program folder is missing");
                }
                string path = Path.Combine(ProgramFolder, "presets2");
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception e)
                    {
                        LogMessage("Problem creating presets folder " + path, e);
                    }
                }
                return path;
            }
        }
        public static string SettingsFolder
        {
            // Uses the same pattern as PresetsFolder, with settings2. LoadSettings reads and
            // writes freda.fst here, and BookSettingsFileName puts its booksettings subfolder
            // beneath it.
            get
            {
                if (!Directory.Exists(ProgramFolder))
                {
                    LogMessage("Problem with settings folder: Program Folder '" + ProgramFolder + "' is missing.");
                    throw new Exception("Program folder is missing");
                }
                string path = Path.Combine(ProgramFolder, "settings2");
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception e)
                    {
                        LogMessage("Problem creating settings folder " + path, e);
                    }
                }
                return path;
            }
        }
        public static string TempFolder
        {
            get
            {
                // Comes from the tempfolder setting, so settings must already have been applied to
                // Control. Unlike the program-folder properties, this never creates the folder; a
                // missing folder throws.
                string path = (string)Control.GetSettingValue("tempfolder");
                if (!Directory.Exists(path))
                {
                    LogMessage("Problem with temp folder: folder '" + path + "' is missing.");
                    throw new Exception("Temp folder is missing");
                }
                return path;
            }
        }
        public static string BookTempFolder(string bookId)
        {
            /* This function will fall over if the program folder or temp folder are missing.
             * Its users might wish to protect against that before calling this function.
             */
            string f = FredaBook.BookIdToFolderName(bookId);
            // Reading TempFolder already throws when the folder is missing, so the check below
            // only matters if the folder disappears between the two checks. The book's subfolder
            // name comes from BookIdToFolderName and is created if needed. A failed create is
            // logged, and the path is still returned.
            string t = TempFolder;
            if (!Directory.Exists(t))
            {
                LogMessage("Problem with book temp folder: Temp Folder '" + t + "' is missing.");
                throw new Exception("Temp folder is missing");
            }
            string path = Path.Combine(t, f);
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (System.Exception e)
                {
                    LogMessage("Problem creating book temporary folder " + path, e);
                }
            }
            return path;
        }
        public static string BookSettingsFileName(string bookId)
        {
            // SettingsFolder is read two or three times here, and each read may create settings2.
            // The result is settings2\booksettings\ plus the folder name for the id plus .fst; for
            // a folder name abc that gives settings2\booksettings\abc.fst under ProgramFolder.
            // Only the booksettings folder is created here, not the file.
            if (!Directory.Exists(Program.SettingsFolder))
            {
                LogMessage("Problem with book settings folder: Settings Folder '" + Program.SettingsFolder + "' is missing.");
                throw new Exception("Settings folder is missing");
            }
            string f = FredaBook.BookIdToFolderName(bookId);
            string sp = Path.Combine(Program.SettingsFolder, "booksettings");
            if (!Directory.Exists(sp))
            {
                try
                {
                    Directory.CreateDirectory(sp);
                }
                catch (Exception e)
                {
                    LogMessage("Problem creating book settings folder " + sp, e);
                }
            }
            return Path.Combine(sp, f + ".fst");
        }
        public static string URICacheFolder
        {
            get
            {
                // Reads the tempfolder setting directly rather than through TempFolder, throws if
                // that folder is missing, and creates the !!fredacache subfolder beneath it if
                // needed.
                string t = (string)Program.Control.GetSettingValue("tempfolder");
                if (!Directory.Exists(t))
                {
                    LogMessage("Problem with URI cache temp folder: Temp Folder '" + t + "' is missing.");
                    throw new Exception("Temp folder is missing");
                }
                string path = Path.Combine(t, "!!fredacache");
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (System.Exception e)
                    {
                        LogMessage("Problem creating uri cache temporary folder " + path, e);
                    }
                }
                return path;
            }
        }
        public static string TexturesFolder
        {
            get
            {
                // Uses the same pattern as PresetsFolder, with textures2 under ProgramFolder. A
                // failed create is logged, and the path is still returned.
                if (!Directory.Exists(ProgramFolder))
                {
                    LogMessage("Problem with textures folder: Program Folder '" + ProgramFolder + "' is missing.");
                    throw new Exception("Program folder is missing");
                }
                string path = Path.Combine(ProgramFolder, "textures2");
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception e)
                    {
                        LogMessage("Problem creating textures folder " + path, e);
                    }
                }
                return path;
            }
        }

        // -------------------------------------------------------
        // Out-of-memory error handling
        // -------------------------------------------------------

        public static long OomThreshold = -1;
    }
}
