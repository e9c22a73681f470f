/*
 * Runs a theme switcher in which each category handler points shared fields at a folder of preview
 * JPEGs beside the program, LoadItemConfig loads them into ItemData, and stylus swipes step
 * through them via UpdateItem. Applying an item first backs up the Windows-folder files it will
 * overwrite, then deletes the files named in the category's reset list, then copies the item's
 * files in and rewrites that list with their names. The Undo entries copy a category's backup
 * folder back over the Windows folder. The whole-theme options back up, restore or delete the
 * files matching *_manila there. Before any category is picked ItemMax is 0, so applying does
 * nothing.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.IO;

using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using OpenNETCF.IO;


namespace Manilla_Customizer
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Folder the executable runs from, set in LoadConfig; every category, backup, reset-list
        /// and helper path is built under it.
        /// </summary>
        private String Whereami;
        /// <summary>
        /// Full path of Startup.jpg, the splash picture that Form1_Load puts into StartupImage.
        /// </summary>
        private String Wallpaper;
        // The device's \Windows folder: MANILLA_WINDOWS_DIR, else the folder Windows beside the program.
        private String WindowsFolder;
        /// <summary>
        /// Text file of bare file names that ResetManila deletes from WindowsFolder and ItemApply
        /// rewrites; category handlers set it, and the Rom reset points it at ResetManila.txt.
        /// </summary>
        private string ItemResetFile;
        /// <summary>
        /// Folder of the current category, holding a preview "&lt;name&gt;.jpg" and a folder
        /// "&lt;name&gt;" of files for each item.
        /// </summary>
        private string ItemLocationFolder;
        /// <summary>
        /// Folder that BackupItem fills and RemoveOldBackupFiles empties: the current category's,
        /// or the whole theme's during a full backup.
        /// </summary>
        private string ItemBackupFolder;
        /// <summary>
        /// Running row index while LoadItemConfig scans the folder; afterwards it equals ItemMax.
        /// </summary>
        private int ItemTotal;
        /// <summary>
        /// Number of items in the current category; 0 before any category is chosen or when its
        /// folder holds no images.
        /// </summary>
        private int ItemMax;
        /// <summary>
        /// 1-based row of the shown item in ItemData; UpdateItem wraps it back into 1..ItemMax.
        /// </summary>
        private int ItemCurrent;
        /// <summary>
        /// Category word used in button texts, as "Clock" in "Click to Apply Clock".
        /// </summary>
        private string ItemDescription;

        /// <summary>
        /// Backup folder that RestoreLastItem copies from; the Undo and restore handlers set it
        /// with a trailing separator.
        /// </summary>
        private string RestoreItemFolder;

        /// <summary>
        /// One row per item: column 0 is the name (preview file name without ".jpg"), column 1 the
        /// item's file folder, column 2 the preview path.
        /// </summary>
        private string[,] ItemData = new string[500, 3];

        private int MoveX;
        private int MoveY;
        /// <summary>
        /// Point where the current drag began or last stepped an item; Form_MouseMove measures the
        /// swipe from StartX.
        /// </summary>
        private int StartX;
        private int StartY;

        /// <summary>
        /// Native process launch from coredll, the Windows CE system library, used by SwitchToday.
        /// </summary>
        [DllImport("coredll.Dll")]
        private static extern int CreateProcess(string strImageName,
                                                 string strCmdLine,
                                                 IntPtr pProcessAttributes,
                                                 IntPtr pThreadAttributes,
                                                 Int32 bInheritsHandle,
                                                 Int32 dwCreationFlags,
                                                 IntPtr pEnvironment,
                                                 IntPtr pCurrentDir,
                                                 byte[] bArray,
                                                 ProcessInfo oProc);

        /// <summary>
        /// Receives what the native call writes back; sequential layout keeps the four 32-bit
        /// fields in the order of the native PROCESS_INFORMATION structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProcessInfo
        {
            public Int32 Process;
            public Int32 Thread;
            public Int32 ProcessID;
            public Int32 ThreadID;
        }

        /// <summary>
        /// The designer already routes ItemImage's mouse events to the same handlers; wiring the
        /// form's own events as well lets a swipe on bare form area step items too.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            //  Registering Functions that will be Called on Various Events
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
        }
        /// <summary>
        /// Starts NoPluginsToday.exe from the program folder with an empty command line; it runs at
        /// load and again on exit.
        /// </summary>
        private void SwitchToday()
        {
            string AppPath = Path.Combine(Whereami, "NoPluginsToday.exe");
            string CmdLine = "";
            ProcessInfo proc = new ProcessInfo();
            CreateProcess(AppPath, CmdLine, IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, new byte[128], proc);
        }
        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            //  Mouse Handling Code
            // A stylus only moves while it touches; a mouse moving with no button down is no drag.
            if (e.Button == MouseButtons.None) return;
            MoveX = e.X;
            MoveY = e.Y;
            // Dragging right by more than 200 pixels shows the previous item, dragging left the
            // next one. Example: touch down at X=10, move to X=215; 215 > 210, so ItemCurrent
            // drops by one.
            if (MoveX > (StartX + 200))
            {
                // Moving the start point to here makes one long swipe step once per 200 pixels,
                // not on every move event past the threshold.
                StartX = e.X;
                StartY = e.Y;
                ItemCurrent--;
                UpdateItem();
            }
            if (MoveX < (StartX - 200))
            {
                StartX = e.X;
                StartY = e.Y;
                ItemCurrent++;
                UpdateItem();
            }
        }
        /// <summary>
        /// Records where the stylus touched down so Form_MouseMove can measure the swipe from
        /// there.
        /// </summary>
        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            StartX = e.X;
            StartY = e.Y;
        }
        /// <summary>
        /// Returns null when the file is missing or cannot be decoded, so the PictureBox shows
        /// nothing instead of the caller throwing.
        /// </summary>
        private Bitmap CreateBitmapFromFile(Graphics g, string FILE_NAME)
        {
            //  This code Loads Images
            Bitmap tmpBmp = null;
            try
            {
                tmpBmp = new Bitmap(FILE_NAME);
            }
            catch
            {
            }
            return tmpBmp;
        }
        private void LoadConfig()
        {
            // CodeBase is a URI, so it goes through Uri.LocalPath to become a file path before its
            // directory is taken.
            Whereami = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            Wallpaper = Path.Combine(Whereami, "Startup.jpg");
            WindowsFolder = Environment.GetEnvironmentVariable("MANILLA_WINDOWS_DIR") ?? Path.Combine(Whereami, "Windows");
        }
        /// <summary>
        /// Deletes from WindowsFolder each file named in ItemResetFile, one bare name per line, and
        /// reports the count on ManilaButton; the list must exist, as File.OpenText throws
        /// otherwise.
        /// </summary>
        private void ResetManila()
        {
            int FilesRestored = 0;
            using (StreamReader sr = File.OpenText(ItemResetFile))
            {
                String fname;
                while ((fname = sr.ReadLine()) != null)
                {
                    fname = Path.Combine(WindowsFolder, fname);
                    // Setting Archive alone replaces any read-only, hidden or system flag that
                    // would stop the delete; if this throws, the delete is still tried.
                    try { FileEx.SetAttributes(fname, FileAttributes.Archive); }
                    catch { }
                    try
                    {
                        // Shows each path as it goes, as progress during a long run.
                        this.ManilaButton.Text = fname;
                        FileEx.Delete(fname);
                        // Counted only when Delete returns without throwing.
                        FilesRestored++;
                    }
                    catch
                    {
                    }
                }
                //  Reading Reset File - last Part.
                sr.Close();
                this.ManilaButton.Text = FilesRestored + " files processed";
            }
        }
        //  Loads items from its respective Dir - this Figures out how many images are in the respective DIR and shows the min and max of you item.
        private void LoadItemConfig(string Category)
        {
            // Example: a Clocks folder with Blue.jpg and Red.jpg gives rows 1 and 2 named "Blue"
            // and "Red", with file folders Clocks\Blue and Clocks\Red, and ItemMax 2; row order is
            // the order GetFiles returns.
            String[] files = Directory.GetFiles(ItemLocationFolder, "*.jpg");
            // Rows in ItemData start at index 1, and row 0 is never filled. The array has 500
            // rows, so a folder can list at most 499 images.
            // The rows of the previous category are cleared, so none is shown or applied for this one.
            Array.Clear(ItemData, 0, ItemData.Length);
            ItemTotal = 1;
            string FileName;
            foreach (String fname in files)
            {
                FileName = Path.GetFileName(fname);
                // Remove drops the last four characters, the ".jpg" that the search pattern
                // matched.
                ItemData[ItemTotal, 0] = FileName.Remove(FileName.Length - 4, 4);
                ItemData[ItemTotal, 1] = Path.Combine(ItemLocationFolder, ItemData[ItemTotal, 0]);
                ItemData[ItemTotal, 2] = Path.Combine(ItemLocationFolder, FileName);
                ItemTotal++;
            }
            // ItemTotal ends one past the last filled row: two files leave it at 3, giving a count
            // of 2; an empty folder gives 0.
            ItemTotal = ItemTotal - 1;
            ItemMax = ItemTotal;
            // Always starts at the first item; each caller then runs UpdateItem to show it.
            ItemCurrent = 1;
            CurrentItemText.Text = System.Convert.ToString(ItemCurrent) + " of " + System.Convert.ToString(ItemMax);
            ItemApplyButton.Text = "Click to Apply " + ItemDescription;
            HeaderButton.Text = Category;
        }
        //  This Updates the image upon select of new item
        public void UpdateItem()
        {
            // Wraps the index, so with ItemMax 5 a step past 5 gives 1 and a step below 1 gives 5.
            // With ItemMax 0 this sets 1, and row 1 is empty after the clear, so the name is blank
            // and the image null.
            if (ItemCurrent > ItemMax)
            {
                ItemCurrent = 1;
            }
            if (ItemCurrent < 1)
            {
                ItemCurrent = ItemMax;
            }
            ItemNameText.Text = ItemData[ItemCurrent, 0];
            CurrentItemText.Text = System.Convert.ToString(ItemCurrent) + " of " + System.Convert.ToString(ItemMax);
            Graphics g = this.CreateGraphics();
            // The old bitmap is kept until the new one is assigned, then disposed, so the box
            // never holds a disposed image and each preview's memory is released.
            Image OldImage = ItemImage.Image;
            ItemImage.Image = CreateBitmapFromFile(g, ItemData[ItemCurrent, 2]);
            if (OldImage != null) OldImage.Dispose();
            g.Dispose();
        }
        //  The main function that applies the item - Backup Files first, Remove old files and add the new one in.
        private void ItemApply(string ItemDescription)
        {
            // A category with no images has no item to apply.
            if (ItemMax == 0) return;
            //  Backup OLD Files:
            RemoveOldBackupFiles();
            // Order matters: the old backup is emptied, then the Windows copies of the files this
            // item will overwrite are saved, so Undo brings back the state from before this apply.
            BackupItem();

            //  Remove old files
            ItemApplyButton.Text = "Removing " + ItemDescription + " files ...";
            // ResetManila must read the old list before the StreamWriter below overwrites it with
            // the new item's names.
            ResetManila();

            //  Create a Reset File
            ItemApplyButton.Text = "Applying New Files";
            StreamWriter file = new StreamWriter(ItemResetFile);
            String[] files = Directory.GetFiles(ItemData[ItemCurrent, 1]);
            string FileName;
            string WriteFile;
            // Create new updated files
            foreach (String fname in files)
            {
                FileName = Path.GetFileName(fname);
                WriteFile = Path.Combine(WindowsFolder, FileName);
                // Each name is written even if its copy then fails, so the list names every file
                // in the item's folder.
                file.WriteLine(FileName);                
                try
                {
                    File.Copy(fname, WriteFile, true);        //  Copies new items onto device
                }
                catch
                {
                }
            }
            // End the Script and close the file
            file.Close();
            // Puts the prompt back once all copies are done.
            ItemApplyButton.Text = "Click to Apply " + ItemDescription;
        }
        //  Defaults and function calls up upon each respective choice in the menu.
        private void ClockSelect_Click(object sender, EventArgs e)
        {
            //  Create variables for the ItemApple (See above)
            StartupImage.Visible = false;
            // Each category handler sets ItemDescription before LoadItemConfig, which builds the
            // button text from it, and runs LoadItemConfig before UpdateItem, which reads ItemData
            // and ItemMax. Of these handlers, only this one hides ManilaButton and stretches the
            // preview.
            ManilaButton.Visible = false;
            ItemDescription = "Clock";
            ItemLocationFolder = Path.Combine(Whereami, "Clocks");
            ItemResetFile = Path.Combine(Whereami, "ResetClock.txt");
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "Clocks");
            LoadItemConfig("Slide to Select Clock");
            ItemImage.SizeMode = PictureBoxSizeMode.StretchImage;
            UpdateItem();
        }

        private void IconsSelect_Click(object sender, EventArgs e)
        {
            StartupImage.Visible = false;
            ItemDescription = "Iconset";
            ItemLocationFolder = Path.Combine(Whereami, "Icons");
            ItemResetFile = Path.Combine(Whereami, "ResetIcons.txt");
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "Icons");
            LoadItemConfig("Slide to Select IconSet");
            ItemImage.SizeMode = PictureBoxSizeMode.CenterImage;
            UpdateItem();
        }

        private void SlidersSelect_Click(object sender, EventArgs e)
        {
            StartupImage.Visible = false;
            ItemDescription = "Slider";
            ItemLocationFolder = Path.Combine(Whereami, "Sliders");
            ItemResetFile = Path.Combine(Whereami, "ResetSlider.txt");
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "Sliders");
            LoadItemConfig("Slide to Select Slider");
            ItemImage.SizeMode = PictureBoxSizeMode.CenterImage;
            UpdateItem();
        }

        private void TopBarSelect_Click(object sender, EventArgs e)
        {
            StartupImage.Visible = false;
            ItemDescription = "TopCurtain";
            ItemLocationFolder = Path.Combine(Whereami, "TopCurtains");
            ItemResetFile = Path.Combine(Whereami, "TopCurtains.txt");
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "TopCurtains");
            LoadItemConfig("Slide to Select TopCurtain");
            ItemImage.SizeMode = PictureBoxSizeMode.CenterImage;
            UpdateItem();
        }

        private void BottomBarSelect_Click(object sender, EventArgs e)
        {
            StartupImage.Visible = false;
            ItemDescription = "BottomCurtain";
            ItemLocationFolder = Path.Combine(Whereami, "BottomCurtains");
            ItemResetFile = Path.Combine(Whereami, "BottomCurtains.txt");
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "BottomCurtains");
            LoadItemConfig("Slide to Select BottomCurtain");
            ItemImage.SizeMode = PictureBoxSizeMode.CenterImage;
            UpdateItem();
        }

        private void WallPaperChange_Click(object sender, EventArgs e)
        {
            StartupImage.Visible = false;
            ItemDescription = "WallPaper";
            ItemLocationFolder = Path.Combine(Whereami, "WallPapers");
            ItemResetFile = Path.Combine(Whereami, "Wallpapers.txt");
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "WallPapers");
            LoadItemConfig("Slide to Select WallPaper");
            ItemImage.SizeMode = PictureBoxSizeMode.CenterImage;
            UpdateItem();
        }
        private void TouchFocusClick_Click(object sender, EventArgs e)
        {
            StartupImage.Visible = false;
            ItemDescription = "TouchFocus";
            ItemLocationFolder = Path.Combine(Whereami, "TouchFocus");
            ItemResetFile = Path.Combine(Whereami, "TouchFocus.txt");
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "TouchFocus");
            LoadItemConfig("Slide to Select TouchFocus");
            ItemImage.SizeMode = PictureBoxSizeMode.CenterImage;
            UpdateItem();
        }
        //  ------ The functions for the buttons  Under the image
        private void ExitSelect_Click(object sender, EventArgs e)
        {
            // The helper program is launched before the form closes.
            SwitchToday();
            this.Close();
        }
        private void ItemApplyButton_Click(object sender, EventArgs e)
        {
            // Passes the field; inside ItemApply a parameter of the same name shadows it with the
            // same value.
            ItemApply(ItemDescription);
        }
        //  ------ The functions for the buttons on the Menus
        private void HelpSelect_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Its Easy Figure it Out :-) Version 0.95");
        }

        private void AboutSelect_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Written by Jordan Example. None of these Clocks, Icons, Sliders etc was made by Myself. I Simply made this Application to make it easier to switch between Items. Full Credit goes to all people for designing of these items. ", "Manila Customizer");
        }
        private void ResetManilaButton_Click(object sender, EventArgs e)
        {
            DialogResult IsOk;
            // Button2 as default makes No the preselected answer.
            IsOk = MessageBox.Show("Are you sure you want to reset all Manila files to its default. This will remove all customizations done to Manila...",
            "Please Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (IsOk == DialogResult.Yes)
            {
                StartupImage.Visible = true;
                ManilaButton.Visible = true;
                // Update repaints now, so the splash and status show before the long synchronous
                // work holds the UI thread.
                this.Update();
                // ItemResetFile stays pointed at this list after the reset until a category
                // handler sets it again.
                ItemResetFile = Path.Combine(Whereami, "ResetManila.txt");
                this.ManilaButton.Text = "Generating File List ...";
                // GetManilaFromWindows lists each *_manila file in WindowsFolder, so ResetManila
                // then deletes all of them.
                GetManilaFromWindows();
                ResetManila();
                MessageBox.Show("Manila Restored to Rom Default!", "Success");
                ManilaButton.Visible = false; 
            }
        }
        /// <summary>
        /// Empties whatever folder ItemBackupFolder names, so that field must be set before the
        /// call, and the folder must exist for Directory.GetFiles.
        /// </summary>
        private void RemoveOldBackupFiles()
        {
            ItemApplyButton.Text = "Removing old Files";
            this.ManilaButton.Text = "Removing Last Manila Backup";
            String[] files = Directory.GetFiles(ItemBackupFolder);
            foreach (String fname in files)
            {
                try { FileEx.SetAttributes(fname, FileAttributes.Archive); }
                catch { }
                try
                {
                    FileEx.Delete(fname);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// For each file in the chosen item's folder, copies the same-named file from WindowsFolder
        /// into the backup; names with no file in WindowsFolder fail and are skipped, so the backup
        /// holds only files this apply overwrites.
        /// </summary>
        private void BackupItem()
        {
            ItemApplyButton.Text = "Backing Up Items";
            String[] files = Directory.GetFiles(ItemData[ItemCurrent, 1]);
            string FileName;
            string WindowsFile;
            string BackupFile;
            foreach (String fname in files)
            {
                FileName = Path.GetFileName(fname);
                WindowsFile = Path.Combine(WindowsFolder, FileName);
                BackupFile = Path.Combine(ItemBackupFolder, FileName);
                // Clears flags on an existing backup file of that name so the overwriting copy is
                // not blocked; if none is there this throws and is ignored.
                try { FileEx.SetAttributes(BackupFile, FileAttributes.Archive); }
                catch { }
                try
                {
                    File.Copy(WindowsFile, BackupFile, true);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// After a Yes, copies each file in RestoreItemFolder over WindowsFolder; nothing is
        /// deleted, so files an apply added that had no backed-up counterpart stay in place.
        /// </summary>
        private void RestoreLastItem()
        {
            DialogResult IsOk;
            IsOk = MessageBox.Show("Restore Last Saved?", "Please Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (IsOk == DialogResult.Yes)
            {
                // Repaints the form once the dialog has closed.
                Refresh();
                int Count = 0;
                ItemApplyButton.Text = "Restoring Files ...";
                ManilaButton.Text = "Restoring Files...";
                String[] files = Directory.GetFiles(RestoreItemFolder);
                foreach (String fname in files)
                {
                    string FileName;
                    string SourceName;
                    string WriteName;
                    FileName = Path.GetFileName(fname);
                    // RestoreItemFolder always ends in a separator, as every caller sets it, so a
                    // plain concatenation gives a valid path.
                    SourceName = RestoreItemFolder + FileName;
                    WriteName = Path.Combine(WindowsFolder, FileName);
                    // Clears read-only and similar flags on the target so the overwrite is not
                    // blocked.
                    try { FileEx.SetAttributes(WriteName, FileAttributes.Archive); }
                    catch { }
                    try
                    {
                        File.Copy(SourceName, WriteName, true);        //  Copies new items onto device
                        ManilaButton.Text = WriteName;
                        Count = Count + 1;
                    }
                    catch
                    {
                    }
                }
                ItemApplyButton.Text = "Click to Apply " + ItemDescription;
                // Count holds only the copies that did not throw.
                ManilaButton.Text = Count + " files Restored";
            }
        }
        /// <summary>
        /// Redirects ItemBackupFolder before RemoveOldBackupFiles, which empties whatever that
        /// field names; the field keeps pointing at Backups\Manila afterwards.
        /// </summary>
        private void BackupCompleteManila()
        {
            StartupImage.Visible = true;
            ManilaButton.Visible = true;
            this.Update();
            ItemBackupFolder = Path.Combine(Whereami, "Backups", "Manila");
            RemoveOldBackupFiles();
            this.ManilaButton.Text = "Generating File List" ;
            DateTime TodaysDate;
            string FileName;
            DateTime FileDate;
            string FromName;
            string ToName;
            // The creation time of mode9.dll is the reference: a *_manila file with exactly that
            // creation time is skipped, any other is copied. Example: if clock_manila was created
            // at the same instant as mode9.dll, it is left out of the backup.
            TodaysDate = File.GetCreationTime(Path.Combine(WindowsFolder, "mode9.dll"));
            String[] files = Directory.GetFiles(WindowsFolder, "*_manila");
            foreach (String fname in files)
            {
                FileName = fname;
                FileDate = File.GetCreationTime(FileName);
                if (FileDate != TodaysDate)
                {
                    // This keeps only the file name, so "clock_manila" is copied under its own name.
                    FileName = Path.GetFileName(fname);
                    FromName = Path.Combine(WindowsFolder, FileName);
                    ToName = Path.Combine(ItemBackupFolder, FileName);
                    ManilaButton.Text = FromName;
                    try
                    {
                        File.Copy(FromName, ToName, true);
                    }
                    catch
                    {
                    }
                }
            }
            ManilaButton.Visible = false;
        }
        /// <summary>
        /// Overwrites ItemResetFile with the name of every *_manila file in WindowsFolder;
        /// ResetManila runs right after and reads it.
        /// </summary>
        private void GetManilaFromWindows()
        {
            StreamWriter file = new StreamWriter(ItemResetFile);
            String[] files = Directory.GetFiles(WindowsFolder, "*_manila");
            string FileName;
            foreach (String fname in files)
            {
                // As in the full backup, only bare file names go into the reset file. ResetManila
                // adds the \Windows folder back when it reads them.
                FileName = Path.GetFileName(fname);
                file.WriteLine(FileName);
            }
            file.Close();
        }
        /// <summary>
        /// ManilaButton is hidden, the paths are set, the splash is loaded, and the helper program
        /// starts.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            ManilaButton.Visible = false;
            LoadConfig();
            Graphics g = this.CreateGraphics();

            //  This Base image is used to hide the file functions
            StartupImage.Image = CreateBitmapFromFile(g, Wallpaper);
            g.Dispose();
            SwitchToday();
            // BringToFront lifts the splash, then the status button above it, over the item
            // controls, which stay covered until a category handler hides the splash; tapping the
            // splash runs ClockSelect_Click.
            StartupImage.BringToFront();
            ManilaButton.BringToFront();
        }
        private void CompleteManilaBackup_Click(object sender, EventArgs e)
        {
            DialogResult IsOk;
            IsOk = MessageBox.Show("This Option will Backup Current Theme and Overwrite old Backup. Are you sure this is what you want to do?", "Please Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            // Comparing the text "OK" matches DialogResult.OK.
            if (IsOk.ToString() == "OK")
            {
                BackupCompleteManila();
            }
        }
        /// <summary>
        /// Each Undo handler points at the backup folder that the matching category's BackupItem
        /// filled.
        /// </summary>
        private void UndoClock_Click(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "Clocks") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }
        private void UndoIcons_Click(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "Icons") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }
        private void UndoSlider_Click(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "Sliders") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }
        private void UndoTopCurtain_Click(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "TopCurtains") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }
        private void UndoBottomCurtain_Click(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "BottomCurtains") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }
        private void UndoWallpaper_Click(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "WallPapers") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }
        private void CompleteManilaRestore_Click(object sender, EventArgs e)
        {
            // Backups\Manila is the folder BackupCompleteManila fills.
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "Manila") + Path.DirectorySeparatorChar;
            StartupImage.Visible = true;
            ManilaButton.Visible = true;
            ManilaButton.Text = "Awaiting response ...";
            // Update paints the splash and status text before the modal dialog in RestoreLastItem;
            // the splash stays up afterwards, showing the restored count.
            this.Update();
            RestoreLastItem();
        }

        /// <summary>
        /// This is the handler the Wall Paper entry of the Undo menu is wired to.
        /// </summary>
        private void UndoWallpaper_Click_1(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "WallPapers") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }

        private void TouchFocusUndo_Click(object sender, EventArgs e)
        {
            RestoreItemFolder = Path.Combine(Whereami, "Backups", "TouchFocus") + Path.DirectorySeparatorChar;
            RestoreLastItem();
        }
    }
}
