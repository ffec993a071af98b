/*
 * Runs a WPF window that scans a source tree for project files, lists them as apps and
 * configurations, and clones one of them into a destination folder under a new name. A change of
 * source path runs SelectSourcePathChangedScan on a BackgroundWorker to refill AppConfDict, keyed
 * by app, then a folder-derived name, then "IAR" or "KDS". RefreshAppsAndConf and SelectConf turn
 * that dictionary into the two combo boxes. Start copies control values into the async fields for
 * a second worker, where StartTransferProject and CloneProject copy, rewrite and rename the
 * project files. A batch mode walks AppIndex and ConfIndex and starts each clone from the previous
 * clone's completion handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Windows.Threading;

namespace GenericProjectCloner
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Replaced by the loaded configuration's EnvVar whenever a source folder with settings is
        /// chosen. CloneProjectIAR wraps it as "$_" + ProtocolName + "_$" when it turns workspace
        /// paths into placeholders. Because it is static, every window shares the value.
        /// </summary>
        public static string ProtocolName = "THREAD_DIR_1_0_0";
        /// <summary>
        /// Set on the first OnContentRendered call, so the start-up detection of source and
        /// destination folders runs only once.
        /// </summary>
        public bool FirstWindowShow = false;
        /// <summary>
        /// When true, scan progress and the per-clone output of the node rewriting also go to the
        /// on-screen log. It is set from the ShowDebugLog user setting or from the stack
        /// configuration, and this class never sets it back to false.
        /// </summary>
        public bool ShowDebugLog = false;
        /// <summary>
        /// Only ever raised to true here, from the SaveLogFile user setting or from the stack
        /// configuration.
        /// </summary>
        public static bool SaveLogFile = false;
        /// <summary>
        /// Scan result: app name → folder-derived name → IDE key ("IAR" or "KDS") → project files
        /// found. SelectSourcePathChangedScan clears and refills it on a worker thread. The
        /// combo-box builders and StartTransferProject's three-key lookup then read it on the UI
        /// thread. Keys are normalised so that '+' becomes '_' and runs of '_' collapse to one.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ComboItem>>>> AppConfDict = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ComboItem>>>>();
        public List<string> FileFolderPathList = new List<string>();
        /// <summary>
        /// Binary semaphore held for the whole scan, so two scans never fill AppConfDict at once.
        /// It is released after the scan's catch block, so a scan that throws still frees it.
        /// </summary>
        private static Semaphore SemaphoreSourcePath = new Semaphore(1, 1);
        /// <summary>
        /// Set while a scan is pending or running. A scan request that finds it set returns at once
        /// instead of waiting on the semaphore.
        /// </summary>
        public static bool loadSourcePath = false;
        /// <summary>
        /// Serialises SelectConf, which is entered from the app combo's SelectionChanged and from
        /// RefreshAppsAndConf. A semaphore is not reentrant, so a SelectConf nested on the same
        /// thread would block forever.
        /// </summary>
        private static Semaphore SemaphoreConf = new Semaphore(1, 1);
        /// <summary>
        /// Mirror of the app combo's items, rebuilt with it. ComboBoxSelectApp_SelectionChanged
        /// falls back to its first entry when the combo reports no selection.
        /// </summary>
        public List<ComboItem> ComboItemApps = new List<ComboItem>();
        public List<ComboItem> ComboItemConf = new List<ComboItem>();
        /// <summary>
        /// Stack configuration. It stays an empty StackLoader until SelectSourcePathChangedEvent
        /// replaces it and loads ProjectCloner.xml. Every reader checks StackNode for null before
        /// using filters or defaults.
        /// </summary>
        public StackLoader ApplicationSettings = new StackLoader();
        /// <summary>
        /// Destination text remembered when the clone-in-original box is checked, and restored when
        /// the box is cleared.
        /// </summary>
        String oldTextBoxSelectDestPath = "";

        /// <summary>
        /// Snapshots of control state, taken on the UI thread before a BackgroundWorker starts.
        /// Worker code reads these fields instead of the controls, because WPF controls may only be
        /// touched from the thread that owns them.
        /// </summary>
        private string asyncComboBoxSelectAppSelectedItem;
        private bool asyncCheckBoxCloneInOriginalStructureIsChecked;
        private bool asyncRadioButtonCopyAppOnlyIsChecked;
        private bool asyncRadioButtonCopyFullProjIsChecked;
        private bool asyncCheckBoxOverrideFiles;
        private bool asyncCheckBoxShowIarProjects;
        private bool asyncCheckBoxShowKdsProjects;
        private string asyncTextBoxSelectDestPathText;
        private string asyncComboBoxSelectConfSelectedItem;
        private string asyncAppNameTextBoxText;
        private string asyncTextBoxSelectSourcePathText;
        /// <summary>
        /// Also updated by the combo handlers and by RefreshAppsAndConf. SelectConf reads it to
        /// decide which app's configurations to list.
        /// </summary>
        private ComboItem asyncComboAppSelectedItem;
        /// <summary>
        /// The configuration to clone. Its Conf and IDE values are the second and third AppConfDict
        /// keys in StartTransferProject, and its FileName and OriginalFileName drive the KDS
        /// renaming.
        /// </summary>
        private ComboItem asyncComboConfSelectedItem;
        /// <summary>
        /// True from ButtonStart_Click until bgWorker_RunWorkerCompleted.
        /// </summary>
        public bool ProjectIsCloning = false;
        /// <summary>
        /// Keeps a batch export going: each clone's completion handler calls ExportAllProjects
        /// again while this is true and stores the result back here.
        /// </summary>
        public bool ContinueCloning = false;
        /// <summary>
        /// Makes ExportAllArgs act only once, since it runs at the end of every RefreshAppsAndConf.
        /// ButtonStartAll_Click clears it to allow another run.
        /// </summary>
        public bool IsExportedAsArgs = false;
        /// <summary>
        /// When true, the batch export exits the process once AppIndex passes the last app. It is
        /// set from the command-line arguments.
        /// </summary>
        public bool CloseAppAfterExport = false;
        /// <summary>
        /// Cursor of the batch export, together with ConfIndex: the app combo index and conf combo
        /// index of the next clone to start.
        /// </summary>
        public int AppIndex = 0;
        public int ConfIndex = 0;

        /// <summary>
        /// Starts with the inputs disabled and the progress bar showing. Only the source-folder
        /// browse button stays usable until a scan fills the lists.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            SetEnableUI(false);
            ButtonStart.IsEnabled = false;
            ButtonSelectSourcePath.IsEnabled = true;
            Utils.AppendLog("Init App..");
        }

        /// <summary>
        /// Enables or disables the inputs as one set. False means busy: the progress bar is shown
        /// as indeterminate and the source browse button is locked. The destination browse button
        /// and the full-project radio button follow state only while clone-in-original is
        /// explicitly unchecked. While it is checked or indeterminate, they stay disabled.
        /// </summary>
        public void SetEnableUI(bool state)
        {
            if (state == false)
            {
                ProgressBarProjectLoading.Visibility = Visibility.Visible;
                ButtonSelectSourcePath.IsEnabled = false;
            }
            else
            {
                ProgressBarProjectLoading.Visibility = Visibility.Hidden;
                ButtonSelectSourcePath.IsEnabled = true;
            }
            ProgressBarProjectLoading.IsIndeterminate = !state;
            TextBoxSelectSourcePath.IsEnabled = state;
            ComboBoxSelectApp.IsEnabled = state;
            ComboBoxSelectConf.IsEnabled = state;
            TextBoxSelectDestPath.IsEnabled = state;

            if ((CheckBoxCloneInOriginalStructure.IsChecked != null) && ((bool)CheckBoxCloneInOriginalStructure.IsChecked == false))
            {
                ButtonSelectDestPath.IsEnabled = state; 
            }
            else
            {
                ButtonSelectDestPath.IsEnabled = false; 
            }
           
            RadioButtonCopyAppOnly.IsEnabled = state;
            CheckBoxCloneInOriginalStructure.IsEnabled = state;
            CheckBoxShowIarProjects.IsEnabled = state;
            CheckBoxShowKdsProjects.IsEnabled = state;

            if ((CheckBoxCloneInOriginalStructure.IsChecked != null) && ((bool)CheckBoxCloneInOriginalStructure.IsChecked == false))
            {
                RadioButtonCopyFullProj.IsEnabled = state;
            }
            else
            {
                RadioButtonCopyFullProj.IsEnabled = false;
            }

            CheckBoxOverrideFiles.IsEnabled = state;
            TextBoxAppName.IsEnabled = state;
            ButtonStart.IsEnabled = state;
            // Re-evaluates ButtonStart from the destination path, app name and conf count, so its
            // result can override the assignment above it. ButtonStartAll is assigned after this
            // call, so for that button state always wins.
            TextBoxSelectDestPath_TextChanged(null, null);
            ButtonClear.IsEnabled = state;
            ButtonSaveSourcePathAsDefault.IsEnabled = state;
            ButtonStartAll.IsEnabled = state;
        }

        /// <summary>
        /// Parameterless form used after each list refresh; it reads the command line.
        /// </summary>
        public void ExportAllArgs()
        {
           ExportAllArgs(false);
        }

        /// <summary>
        /// Acts once per reset of IsExportedAsArgs. With skipArgs set (the Start All button) it
        /// forces a fresh batch over the current lists. Otherwise args[1] picks the mode:
        /// export_iar, export_kds or export_all set the two IDE checkboxes, put "export all" in the
        /// name box and start the batch, while "/?" does nothing. Any argument makes the app exit
        /// after the batch unless args[2] is "noexit".
        /// </summary>
        public void ExportAllArgs(bool skipArgs)
        {
            if (IsExportedAsArgs == false)
            {
                IsExportedAsArgs = true;
                if (skipArgs == true)
                {
                    ExportAllProjects(true);
                    return;
                }

                String[] args = Environment.GetCommandLineArgs();
                if ((args != null) && (args.Length > 1))
                {
                    CloseAppAfterExport = true;
                    if (args.Length > 2)
                    {
                        if (args[2] == "exit")
                        {
                            CloseAppAfterExport = true;
                        }
                        else
                        if (args[2] == "noexit")
                        {
                            CloseAppAfterExport = false;
                        }
                    }

                    if (args[1] == "/?")
                    {
                        return;
                    }
                    else
                    if (args[1] == "export_iar")
                    {
                        // The name box text is the signal ExportAllProjects checks to reset its
                        // indices. IsExportedAsArgs is already true here, so any list refresh set
                        // off by these checkbox changes does not re-enter this export.
                        TextBoxAppName.Text = "export all";
                        CheckBoxShowIarProjects.IsChecked = true;
                        CheckBoxShowKdsProjects.IsChecked = false;
                        ExportAllProjects();

                        return;
                    }
                    else
                    if (args[1] == "export_kds")
                    {
                        TextBoxAppName.Text = "export all";
                        CheckBoxShowIarProjects.IsChecked = false;
                        CheckBoxShowKdsProjects.IsChecked = true;
                        ExportAllProjects();

                        return;
                    }
                    else
                    if (args[1] == "export_all")
                    {
                        TextBoxAppName.Text = "export all";
                        CheckBoxShowIarProjects.IsChecked = true;
                        CheckBoxShowKdsProjects.IsChecked = true;
                        ExportAllProjects();

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Shows whether &lt;destination&gt;\&lt;app name&gt; already exists. If it does, the two
        /// open buttons are enabled and the label turns red as "Cloned app detected:". Otherwise
        /// they are disabled and the colours reset. An empty app name counts as not existing,
        /// because Combine would return only the destination itself.
        /// </summary>
        public void CheckDestFolderExist()
        {
            try
            {
                // The null check covers calls made before the named controls are assigned.
                if (this.TextBoxAppName != null)
                {
                    string folderPath = TextBoxSelectDestPath.Text;
                    string clonedAppName = TextBoxAppName.Text;
                    folderPath = System.IO.Path.Combine(folderPath, clonedAppName);
                    if (System.IO.Directory.Exists(folderPath) && (clonedAppName != ""))
                    {
                        ButtonOpenDestPath.IsEnabled = true; 
                        ButtonOpenIARDestPath.IsEnabled = true; 
                        TextBlockSelectDestPath_Copy.Text = "Cloned app detected:";
                        TextBlockSelectDestPath_Copy.Foreground = System.Windows.Media.Brushes.Red;
                    }
                    else
                    {
                        ButtonOpenDestPath.IsEnabled = false;
                        ButtonOpenIARDestPath.IsEnabled = false;
                        TextBlockSelectDestPath_Copy.Text = "Cloned app name:";
                        TextBlockSelectDestPath_Copy.Foreground = System.Windows.Media.Brushes.Black;
                        TextBoxAppName.Foreground = System.Windows.Media.Brushes.Black;
                        TextBoxSelectDestPath.Foreground = System.Windows.Media.Brushes.Black;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged with message and stack trace; the controls keep
                // whatever state they had reached.
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }
                    
        /// <summary>
        /// Starts a background rescan of the source folder. It snapshots the source path,
        /// destination, app name and IDE checkboxes on the UI thread, then disables the lists and
        /// Start while scanning. bgWorker_DoWorkSourcePathChanged_RunWorkerCompleted later
        /// re-enables them and rebuilds the combos.
        /// </summary>
        public void SelectSourcePathChanged()
        {
            try
            {
                Utils.AppendLog("Select Source Path Changed..");
                if (ShowDebugLog == true)
                {
                    UpdateLogAsync("Select Source Path Changed..");
                }

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(bgWorker_DoWorkSourcePathChanged);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_DoWorkSourcePathChanged_RunWorkerCompleted);

                asyncCheckBoxOverrideFiles = true;
                asyncTextBoxSelectDestPathText = TextBoxSelectDestPath.Text;
                asyncAppNameTextBoxText = TextBoxAppName.Text;
                asyncTextBoxSelectSourcePathText = TextBoxSelectSourcePath.Text;

                if (CheckBoxShowIarProjects != null)
                {
                    // IsChecked.Value throws when the checkbox is in its null (indeterminate)
                    // state. The outer catch then logs the error, and no worker is started.
                    asyncCheckBoxShowIarProjects = CheckBoxShowIarProjects.IsChecked.Value;
                }

                if (CheckBoxShowKdsProjects != null)
                {
                    asyncCheckBoxShowKdsProjects = CheckBoxShowKdsProjects.IsChecked.Value;
                }


                // Dispatcher.Invoke returns only after the delegate has run, so the controls are
                // disabled before the worker starts.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    ComboBoxSelectApp.IsEnabled = false;
                    ComboBoxSelectConf.IsEnabled = false;
                    TextBoxAppName.IsEnabled = false;
                    ButtonStart.IsEnabled = false;
                    this.InvalidateVisual();
                }));

                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Worker-thread scan that rebuilds AppConfDict from the snapshot source path. Only a
        /// folder containing both 'boards' and 'middleware' is scanned, for '*.ewp' files (filed
        /// under "IAR") and '.project' files (filed under "KDS"), found through
        /// Utils.SearchFilesInDir. The stack configuration's folder filters decide which files
        /// count and which path segments form the middle key. An exception ends the scan, keeping
        /// whatever entries were added so far.
        /// </summary>
        public void SelectSourcePathChangedScan()
        {
            Utils.AppendLog("Start Scan Files..");
            if (ShowDebugLog == true)
            {
                UpdateLogAsync("Start Scan Files..");
            }

            // A request that arrives while the flag is set returns without scanning. The flag is
            // cleared only at the end of a scan that got past this point.
            if (loadSourcePath == false)
            {
                loadSourcePath = true;
            }
            else
            {
                loadSourcePath = true;
                return;
            }

            SemaphoreSourcePath.WaitOne();

            try
            {
                Utils.AppendLog("Select Source Path Changed Scan..");

                if (TextBoxSelectSourcePath != null)
                {
                    // Cleared before the folder is validated, so an invalid or empty source leaves
                    // no apps behind.
                    AppConfDict.Clear();

                    string folderPath = asyncTextBoxSelectSourcePathText;
                    Utils.AppendLog("Select Source Path Changed Scan.. " + folderPath);
                    if ((folderPath != null) && (System.IO.Directory.Exists(folderPath)))
                    {
                        // Without both subfolders nothing is added, and the combos end up empty.
                        if ((System.IO.Directory.Exists(folderPath)) && 
                            (System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "boards"))) && 
                            (System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "middleware"))))
                        {
                            List<string> fileListIAR = new List<string>();
                            List<string> fileListKDS = new List<string>();
                            Utils.SearchFilesInDir(folderPath, ref fileListIAR, @"*.ewp", true);
                            Utils.SearchFilesInDir(folderPath, ref fileListKDS, @".project", true);
                            if ((fileListIAR.Count != 0) || (fileListKDS.Count != 0))
                            {
                                // All three filter lists are stored lowercased, with '_' written
                                // as '+'. The allow and ignore lists come from
                                // TreeFilterNodesFolders; the ignore-string list comes from
                                // TreeFilterNodesStrings.
                                List<string> ValidFilterAllow = new List<string>();
                                if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                                {
                                    foreach (var filter in ApplicationSettings.StackNode.TreeFilterNodesFolders)
                                    {
                                        if (filter.Type.ToLower() == "allow".ToLower())
                                        {
                                            ValidFilterAllow.Add(filter.Name.Replace("_", "+").ToLower());
                                        }
                                    }
                                }

                                List<string> ValidFilterIgnore = new List<string>();
                                if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                                {
                                    foreach (var filter in ApplicationSettings.StackNode.TreeFilterNodesFolders)
                                    {
                                        if (filter.Type.ToLower() == "ignore".ToLower())
                                        {
                                            ValidFilterIgnore.Add(filter.Name.Replace("_", "+").ToLower());
                                        }
                                    }
                                }

                                List<string> ValidFilterIgnoreString = new List<string>();
                                if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                                {
                                    foreach (var filter in ApplicationSettings.StackNode.TreeFilterNodesStrings)
                                    {
                                        if (filter.Type.ToLower() == "ignore".ToLower())
                                        {
                                            ValidFilterIgnoreString.Add(filter.Name.Replace("_", "+").ToLower());
                                        }
                                    }
                                }

                                // A file counts only when one of its lowercased path segments
                                // equals an allow folder name. An ignore folder name among its
                                // segments then rejects it, whatever the allow test said. The
                                // filter names are turned back from '+' to '_' for this
                                // comparison.
                                foreach (string s in fileListIAR)
                                {
                                    bool allowed = false;
                                    foreach (string p in ValidFilterAllow)
                                    {
                                        if (s.ToLower().Split('\\').Contains(p.Replace("+","_").ToLower()))
                                        {
                                            allowed = true;
                                        }
                                    }

                                    foreach (string p in ValidFilterIgnore)
                                    {
                                        if (s.ToLower().Split('\\').Contains(p.Replace("+", "_").ToLower()))
                                        {
                                            allowed = false;
                                        }
                                    }

                                    if (allowed == true)
                                    {
                                        int index = s.ToLower().IndexOf(folderPath.ToLower());
                                        if (index >= 0)
                                        {
                                            // Path relative to the source root, without the
                                            // leading separator. IndexOf only confirms the root
                                            // occurs in the path; Substring takes it as the
                                            // prefix.
                                            string baseDir = s.Substring(folderPath.Length + 1);
                                            // Example: root C:\sdk, file
                                            // C:\sdk\boards\b1\demo_apps\hello\iar\hello.ewp,
                                            // allow list ['boards'], ignore strings ['iar']. Row
                                            // becomes boards, b1, demo+apps, hello, iar,
                                            // hello.ewp. The loop skips 'boards' (allowed and not
                                            // ignored), 'iar' (an ignore string) and the file
                                            // name. That gives the folder key
                                            // 'b1+demo_apps+hello', later 'b1_demo_apps_hello',
                                            // and the app 'hello'.
                                            string[] row = baseDir.Replace("_", "+").Split('\\');
                                            string currentThread = "";
                                            string currentApp = "";
                                            string confValue = System.IO.Path.GetFileName(s).Replace("_", "+");
                                            // A segment enters the key unless it is an allow
                                            // folder that is not also an ignore folder, or it is
                                            // an ignore string. The last element, the file name,
                                            // is never included.
                                            for (int indexPath = 0; indexPath < row.Length - 1; indexPath++)
                                            {
                                                if ((ValidFilterAllow.Contains(row[indexPath].ToLower()) == false) || 
                                                    (ValidFilterIgnore.Contains(row[indexPath].ToLower()) == true) )
                                                {
                                                    if (ValidFilterIgnoreString.Contains(row[indexPath].Replace("_", "+").ToLower()) == false)
                                                    {
                                                        if (currentThread == "")
                                                        {
                                                            currentThread = row[indexPath].Replace("+","_");
                                                        }
                                                        else
                                                        {
                                                            currentThread += "+" + row[indexPath].Replace("+", "_");
                                                        }
                                                    }
                                                }
                                            }

                                            // The app name is the lowercased file name without
                                            // '.ewp'. So IAR app keys are lowercase, while the
                                            // folder key keeps the path's original case.
                                            currentApp = confValue.ToLower().Replace(".ewp".ToLower(), "");

                                            if ((currentThread != "") && (currentApp != ""))
                                            {
                                                currentThread = currentThread.Replace("+", "_");
                                                currentApp = currentApp.Replace("+", "_");

                                                // Collapses any run of underscores, for example
                                                // 'a__b' or 'a___b' into 'a_b', for both keys.
                                                while (currentThread.Contains("__"))
                                                {
                                                    currentThread = currentThread.Replace("__", "_");
                                                }
                                                while (currentApp.Contains("__"))
                                                {
                                                    currentApp = currentApp.Replace("__", "_");
                                                }

                                                // Each dictionary level is created on first use.
                                                // Several .ewp files with the same app and folder
                                                // key end up in one "IAR" list.
                                                if (AppConfDict.ContainsKey(currentApp) == false)
                                                {
                                                    AppConfDict.Add(currentApp, new Dictionary<string, Dictionary<string, List<ComboItem>>>());
                                                }
                                                if (AppConfDict[currentApp].ContainsKey(currentThread) == false)
                                                {
                                                    AppConfDict[currentApp].Add(currentThread, new Dictionary<string, List<ComboItem>>());
                                                }
                                                if (AppConfDict[currentApp][currentThread].ContainsKey("IAR") == false)
                                                {
                                                    AppConfDict[currentApp][currentThread].Add("IAR", new List<ComboItem>());
                                                }

                                                ComboItem c = new ComboItem();
                                                c.FilePath = s;
                                                AppConfDict[currentApp][currentThread]["IAR"].Add(c);
                                            }
                                        }

                                    }
                                }

                                // Add KDS
                                foreach (string s in fileListKDS)
                                {
                                    // Same allow and ignore folder test as for the .ewp files.
                                    bool allowed = false;
                                    foreach (string p in ValidFilterAllow)
                                    {
                                        if (s.ToLower().Split('\\').Contains(p.Replace("+", "_").ToLower()))
                                        {
                                            allowed = true;
                                        }
                                    }

                                    foreach (string p in ValidFilterIgnore)
                                    {
                                        if (s.ToLower().Split('\\').Contains(p.Replace("+", "_").ToLower()))
                                        {
                                            allowed = false;
                                        }
                                    }

                                    if (allowed == true)
                                    {
                                        int index = s.ToLower().IndexOf(folderPath.ToLower());
                                        if (index >= 0)
                                        {
                                            // Unlike the IAR branch, the leading separator is
                                            // kept, so row starts with an empty segment, and the
                                            // whole relative path is lowercased with '_' written
                                            // as '+'. Example: C:\sdk\boards\b1\hello\kds\.project
                                            // gives '', boards, b1, hello, kds, .project.
                                            string baseDir = s.Substring(folderPath.Length);
                                            List<string> row = baseDir.ToLower().Replace("_","+").Split('\\').ToList();
                                            string currentThread = "";
                                            string currentApp = "";
                                            string currentAppPath = "";
                                            string confValue = "";
                                            string confValuePath = "";
                                            // The project name comes first from the .launch file
                                            // beside the .project, then from the name element in
                                            // the .project XML, and last from the relative path
                                            // without '.project'. confValuePath keeps the
                                            // .launch-derived name, or the final fallback if that
                                            // was empty.
                                            confValue = GetKdsProjectNameFromFilePath(s);
                                            confValuePath = confValue;

                                            if (confValue == "")
                                            {
                                                confValue = GetKdsProjectNameFromFileContent(s);
                                            }

                                         
                                            if (confValue == "")
                                            {
                                                confValue = baseDir.ToLower().Replace(".project".ToLower(), "");
                                            }

                                            if (confValuePath == "")
                                            {
                                                confValuePath = confValue;
                                            }

                                            // Strips from the project name the first path segment
                                            // that occurs inside it. Example: name 'b1_hello' with
                                            // row '', boards, b1, ...: 'boards' does not occur in
                                            // the name, 'b1' does, which leaves '_hello', and
                                            // trimming turns that into 'hello'. Only names
                                            // containing '_' are cut, and found_thread stops the
                                            // loop after the first match.
                                            currentAppPath = confValue;
                                            bool found_thread = false;
                                            foreach (string p in row)
                                            {
                                                if (found_thread == false)
                                                {
                                                    if ((p != "") && (currentAppPath.Contains("_")))
                                                    {
                                                        string cutValue = "";
                                                        if (currentAppPath.Contains(p.Replace("+", "_")))
                                                        {
                                                            cutValue = currentAppPath.Replace(p.Replace("+", "_"), "");
                                                            found_thread = true;
                                                        }
                                                        else
                                                        if (p.Contains("+"))
                                                        {
                                                            foreach (var p_single in p.Split('+'))
                                                            {
                                                                if ((p_single != "") && (currentAppPath.Contains(p_single)))
                                                                {
                                                                    cutValue = currentAppPath.Replace(p_single, "");
                                                                    if (cutValue != "")
                                                                    {
                                                                        currentAppPath = cutValue;
                                                                    }
                                                                    found_thread = true;
                                                                }
                                                            }
                                                        }

                                                        if (cutValue != "")
                                                        {
                                                            currentAppPath = cutValue;
                                                            while (currentAppPath.Contains("__"))
                                                            {
                                                                currentAppPath = currentAppPath.Replace("__", "_");
                                                            }
                                                            if (currentAppPath.StartsWith("_"))
                                                            {
                                                                currentAppPath = currentAppPath.Substring(1);
                                                            }
                                                            if (currentAppPath.EndsWith("_"))
                                                            {
                                                                currentAppPath = currentAppPath.Substring(0, currentAppPath.Length - 1);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // The stripped name becomes both the app key and the
                                            // FileName stored on the item.
                                            confValue = currentAppPath;
                                            currentAppPath = confValue;
                                            currentApp = currentAppPath;

                                            // Second
                                            for (int indexPath = 0; indexPath < row.Count - 1; indexPath++)
                                            {                                                                                                   
                                                if ((ValidFilterAllow.Contains(row[indexPath].ToLower()) == false) ||
                                                    (ValidFilterIgnore.Contains(row[indexPath].ToLower()) == true))
                                                {
                                                    if (ValidFilterIgnoreString.Contains(row[indexPath].ToLower()) == false)
                                                    {
                                                        if (currentThread == "")
                                                        {
                                                            currentThread = row[indexPath].Replace("+", "_");
                                                        }
                                                        else
                                                        {
                                                            currentThread += "+" + row[indexPath].Replace("+", "_");
                                                        }
                                                    }
                                                }
                                            }
                                            // Removes every occurrence of the app name (with '_'
                                            // written as '+') from the joined folder name, then
                                            // collapses '++'. Example: 'b1+hello+proj' with app
                                            // 'hello' becomes 'b1++proj', then 'b1+proj', and
                                            // finally the key 'b1_proj'.
                                            string currentThreadPath = "";
                                            if (currentApp != "")
                                            {
                                                currentThreadPath = currentThread.Replace(currentApp.Replace("_","+"), "").Replace("++", "+");
                                            }

                                            // If the unstripped .launch-derived name is already an
                                            // app key, for example from an earlier file, this file
                                            // is grouped under that key instead of under the
                                            // stripped name.
                                            if (confValuePath != "")
                                            {
                                                if (AppConfDict.ContainsKey(confValuePath))
                                                {
                                                    currentApp = confValuePath;
                                                }
                                            }

                                            currentThread = currentThreadPath;
                                            if ((currentThread != "") && (currentApp != ""))
                                            {
                                                currentThread = currentThread.Replace("+", "_");
                                                currentApp = currentApp.Replace("+", "_");

                                                while (currentThread.Contains("__"))
                                                {
                                                    currentThread = currentThread.Replace("__", "_");
                                                }
                                                while (currentApp.Contains("__"))
                                                {
                                                    currentApp = currentApp.Replace("__", "_");
                                                }

                                                if (AppConfDict.ContainsKey(currentApp) == false)
                                                {
                                                    AppConfDict.Add(currentApp, new Dictionary<string, Dictionary<string, List<ComboItem>>>());
                                                }
                                                // A new folder key gets its "KDS" list at once. The
                                                // check below covers folder keys that an .ewp file
                                                // created first.
                                                if (AppConfDict[currentApp].ContainsKey(currentThread) == false)
                                                {
                                                    AppConfDict[currentApp].Add(currentThread, new Dictionary<string, List<ComboItem>>());
                                                    AppConfDict[currentApp][currentThread].Add("KDS", new List<ComboItem>());
                                                }
                                                if (AppConfDict[currentApp][currentThread].ContainsKey("KDS") == false)
                                                {
                                                    AppConfDict[currentApp][currentThread].Add("KDS", new List<ComboItem>());
                                                }

                                                // KDS items also carry the launch-derived name
                                                // (OriginalFileName) and the stripped name
                                                // (FileName). CloneProjectKDS uses both when it
                                                // renames files.
                                                ComboItem c = new ComboItem();
                                                c.FilePath = s;
                                                c.OriginalFileName = confValuePath;
                                                c.FileName = confValue;
                                                AppConfDict[currentApp][currentThread]["KDS"].Add(c);
                                            }
                                        }
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }

            // Cleared here, after the catch, so a scan that threw does not keep blocking later
            // requests through the flag.
            loadSourcePath = false;
            SemaphoreSourcePath.Release();
        }

        /// <summary>
        /// Derives a project name from the first .launch file Utils.SearchFilesInDir returns for
        /// the project's folder, by dropping up to two trailing space-separated words of its base
        /// name. Examples: 'hello_b1 Debug Flash.launch' gives 'hello_b1 Debug', then 'hello_b1';
        /// 'hello_b1 Debug.launch' gives 'hello_b1'; 'hello.launch' stays 'hello'. Returns empty
        /// text when no .launch file is found or an error occurs.
        /// </summary>
        public string GetKdsProjectNameFromFilePath(string filePath)
        {
            List<string> fileListKDS = new List<string>();
            string projDir = System.IO.Path.GetDirectoryName(filePath);
            Utils.SearchFilesInDir(projDir, ref fileListKDS, @"*.launch", false);
            string value = "";
            try
            {
                foreach (string kdsPath in fileListKDS)
                {
                    value = System.IO.Path.GetFileNameWithoutExtension(kdsPath);
                    int index = value.LastIndexOf(" ");
                    if (index >= 0)
                    {
                        value = value.Substring(0, index);
                    }
                    index = value.LastIndexOf(" ");
                    if (index < 0)
                    {
                        break;
                    }

                    value = value.Substring(0, index);
                    break;
                }
                return value;
            }
            catch (Exception)
            {

            }
            return "";
        }

        /// <summary>
        /// Renames a cloned project's .launch files after newProjectName and rewrites references
        /// inside them. It searches with the last argument false first, and with true only if that
        /// finds nothing. For each file name containing a space, the text before the first space is
        /// taken as the old project name. Lines containing value=" that mention it in quotes or
        /// after '/' get every occurrence replaced. Example: 'hello Debug.launch' with 'MyProj'
        /// becomes 'MyProj Debug.launch'. An exception stops the remaining files.
        /// </summary>
        public void UpdateLaunchFiles(string folderPath, string newProjectName)
        {
            List<string> fileListKDS = new List<string>();
            Utils.SearchFilesInDir(folderPath, ref fileListKDS, @"*.launch", false);
            if (fileListKDS.Count == 0)
            {
                Utils.SearchFilesInDir(folderPath, ref fileListKDS, @"*.launch", true);
            }

            string value = "";
            string fullName = "";
            string newFullName = "";
            string oldProjName = "";
            string fileContent = "";
            List<string> fileContentLineOut = new List<string>();
            string newLine = "";
            string fileOutputValue = "";
            try
            {
                foreach (string kdsPath in fileListKDS)
                {
                    value = System.IO.Path.GetFileName(kdsPath);
                    if (value.Contains(" "))
                    {
                        oldProjName = value.Split(' ')[0];
                        fullName = System.IO.Directory.GetParent(kdsPath).FullName.ToString();
                        // Every occurrence of the old name in the file name is replaced, not only
                        // the leading one.
                        value = value.Replace(oldProjName, newProjectName);
                        newFullName = System.IO.Path.Combine(fullName, value);
                        fileContent = Utils.LoadFile(kdsPath);
                        fileOutputValue = "";
                        fileContentLineOut = new List<string>();
                        // Splits on '\n' and rejoins with '\n', so any '\r' stays at the line ends
                        // and the comparison below detects only real edits.
                        foreach (var line in fileContent.Split('\n'))
                        {
                            newLine = line;
                            if (newLine.Contains("value=\""))
                            {
                                if ((newLine.Contains("\"" + oldProjName + "\"") ||
                                    (newLine.Contains("\"/" + oldProjName + "\"")) ||
                                    (newLine.Contains("/" + oldProjName))))
                                {
                                    newLine = newLine.Replace(oldProjName, newProjectName);
                                }

                            }
                            fileContentLineOut.Add(newLine);
                        }
                        fileOutputValue = string.Join("\n", fileContentLineOut.ToArray());
                        // The file is rewritten only when a line changed; the move below happens
                        // either way.
                        if (fileContent != fileOutputValue)
                        {
                            Utils.DeleteFile(kdsPath);
                            Utils.SaveFile(kdsPath, fileOutputValue);
                        }

                        Utils.MoveFile(kdsPath, newFullName);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the project name from the .project XML: the text of a 'name' child under a
        /// top-level 'projectDescription' element, compared without regard to case, with the last
        /// match winning. XmlResolver is set to null so that loading does not resolve external
        /// resources. Any load or parse failure returns empty text, which sends the caller on to
        /// its next fallback.
        /// </summary>
        public string GetKdsProjectNameFromFileContent(string filePath)
        {
            try
            {
                string projectName = "";
                XmlDocument xPom = new XmlDocument();
                xPom.XmlResolver = null;
                xPom.Load(filePath);

                if (xPom != null)
                {
                    foreach (XmlNode chNode in xPom.ChildNodes)
                    {
                        if (chNode.Name.ToLower() == "projectDescription".ToLower())
                        {
                            foreach (XmlNode tnode in chNode.ChildNodes)
                            {
                                if (tnode.Name.ToLower() == "name".ToLower())
                                {
                                    projectName = tnode.InnerText;
                                }
                            }
                        }

                        foreach (XmlNode chNode1 in chNode.ChildNodes)
                        {
                            if (chNode1.Name.ToLower() == "projectDescription".ToLower())
                            {
                                foreach (XmlNode tnode in chNode.ChildNodes)
                                {
                                    if (tnode.Name.ToLower() == "name".ToLower())
                                    {
                                        projectName = tnode.InnerText;
                                    }
                                }
                            }
                        }
                    }
                }
                return projectName;
            }
            catch (Exception)
            {

            }
            return "";
        }

        /// <summary>
        /// Fills the conf combo with the configurations of the app in asyncComboAppSelectedItem,
        /// keeping only IDE keys whose checkbox snapshot is on. Items are grouped by their ToString
        /// text and added in sorted order of that text, so entries with equal text stay together,
        /// and then the first one is selected. With no items, the conf combo, the name box and both
        /// Start buttons are disabled. It runs under SemaphoreConf and ends by re-checking the
        /// Start buttons.
        /// </summary>
        public void SelectConf()
        {
            SemaphoreConf.WaitOne();

            try
            {
                Utils.AppendLog("Select Conf..");
                ComboBoxSelectConf.Items.Clear();

                int counter = 0;
                Dictionary<string, List<ComboItem>> confFilesDict = new Dictionary<string, List<ComboItem>>();
                List<string> confFilesDictKeys = new List<string>();
                foreach (string nodeApp in AppConfDict.Keys)
                {
                    if ((asyncComboAppSelectedItem != null) &&
                        (asyncComboAppSelectedItem.App == nodeApp))
                    {
                        foreach (string nodeExThread in AppConfDict[nodeApp].Keys)
                        {
                            foreach (string key_ide in AppConfDict[nodeApp][nodeExThread].Keys)
                            {
                                foreach (ComboItem nodeConf in AppConfDict[nodeApp][nodeExThread][key_ide])
                                {
                                    if (((key_ide == "IAR") && (asyncCheckBoxShowIarProjects == true)) ||
                                         ((key_ide == "KDS") && (asyncCheckBoxShowKdsProjects == true)))
                                    {
                                        // Each item is built from the app, folder key, IDE key and
                                        // file path, so a later selection can be looked up in
                                        // AppConfDict again without another scan.
                                        ComboItem finalCombo = new ComboItem(nodeApp, nodeExThread, key_ide, nodeConf.FilePath, "conf");
                                        finalCombo.FileName = nodeConf.FileName;
                                        finalCombo.OriginalFileName = nodeConf.OriginalFileName;
                                        string comboApp = finalCombo.ToString();
                                        // Items with equal ToString text share one bucket, and the
                                        // key order is recorded only once.
                                        if (confFilesDict.ContainsKey(comboApp) == false)
                                        {
                                            confFilesDict.Add(comboApp, new List<ComboItem>());
                                            confFilesDictKeys.Add(comboApp);
                                        }
                                        confFilesDict[comboApp].Add(finalCombo);
                                    }
                                    counter++;
                                }
                            }
                        }
                    }
                }


                // List<string>.Sort with no comparer uses the default culture-aware string
                // comparison.
                confFilesDictKeys.Sort();
                foreach (string key in confFilesDictKeys)
                {
                    foreach (var nodeConfCreated in confFilesDict[key])
                    {
                        ComboBoxSelectConf.Items.Add(nodeConfCreated);
                        ComboItemConf.Add(nodeConfCreated);

                        string default_conf = "";
                        if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null) &&
                            (ApplicationSettings.StackNode.AppDefaultConf != ""))
                        {
                            default_conf = ApplicationSettings.StackNode.AppDefaultConf;
                        }

                        // A match with AppDefaultConf sets the conf snapshot. The lowercased item
                        // text is compared with the setting exactly as it is stored.
                        if (nodeConfCreated.ToString().ToLower() == default_conf)
                        {
                            asyncComboConfSelectedItem = nodeConfCreated;
                        }

                        if ((counter == 0))
                        {
                            asyncComboConfSelectedItem = nodeConfCreated;
                        }
                    }
                }

                // The combo was emptied at the start, so setting index 0 is a real change. It
                // raises the conf combo's SelectionChanged, which refreshes
                // asyncComboConfSelectedItem and the tooltip.
                if (ComboBoxSelectConf.Items.Count != 0)
                {
                    ComboBoxSelectConf.SelectedIndex = 0;
                    ComboBoxSelectConf.IsEnabled = true;
                }
                else
                {
                    ComboBoxSelectConf.IsEnabled = false;
                    TextBoxAppName.IsEnabled = false;
                    ButtonStart.IsEnabled = false;
                    ButtonStartAll.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
            TextBoxSelectDestPath_TextChanged(null, null);
            SemaphoreConf.Release();
        }

        /// <summary>
        /// Runs RefreshAppsAndConf on the UI thread and waits for it to finish. Callers on other
        /// threads can use it, and exceptions thrown inside it are logged here.
        /// </summary>
        public void RefreshAppsAndConfAsync()
        {
            try
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    RefreshAppsAndConf();
                }));
            }

            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Rebuilds both combos from AppConfDict. An app is listed only if one of its folder keys
        /// has an IDE key whose checkbox snapshot is on, and names are sorted. The app and conf
        /// selections saved at the start are restored afterwards by matching App and FilePath, so a
        /// checkbox toggle keeps the user's choice while it still exists. Finally it lets
        /// ExportAllArgs start a command-line batch and hides the progress bar.
        /// </summary>
        public void RefreshAppsAndConf()
        {
            try
            {
                Utils.AppendLog("Refresh Apps And Conf..");

                // Saved before the lists are cleared, because clearing and re-selecting overwrite
                // the async selection fields through the selection handlers.
                ComboItem projSelectedItem = asyncComboAppSelectedItem;
                ComboItem projConfSelectedItem = asyncComboConfSelectedItem;

                // Suspends dispatcher processing until the using block ends, so queued dispatcher
                // work does not run against half-built lists.
                using (ComboBoxSelectApp.Dispatcher.DisableProcessing())
                {
                    int isSelected = 0;
                    int counter = 0;

                    {
                        ComboBoxSelectApp.Items.Clear();
                        ComboBoxSelectConf.Items.Clear();
                        ComboItemApps.Clear();
                        ComboItemConf.Clear();

                        List<string> nodeAppKeys = new List<string>();
                        foreach (string nodeApp in AppConfDict.Keys)
                        {
                            bool hasValidConf = false;
                            foreach (string nodeExThread in AppConfDict[nodeApp].Keys)
                            {
                                foreach (string key_ide in AppConfDict[nodeApp][nodeExThread].Keys)
                                {
                                    if (((key_ide == "IAR") && (asyncCheckBoxShowIarProjects == true)) ||
                                        ((key_ide == "KDS") && (asyncCheckBoxShowKdsProjects == true)))
                                    {
                                        hasValidConf = true;
                                    }
                                }
                            }
                            if (hasValidConf == true)
                            {
                                nodeAppKeys.Add(nodeApp);
                            }
                        }

                        nodeAppKeys.Sort();
                        foreach (string nodeApp in nodeAppKeys)
                        {
                            // App items carry only the app name; the other fields are empty.
                            ComboItem c = new ComboItem(nodeApp, "", "", "", "app");
                            ComboBoxSelectApp.Items.Add(c);
                            ComboItemApps.Add(c);

                            string default_app = "";
                            if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null) &&
                                (ApplicationSettings.StackNode.AppDefaultApp != ""))
                            {
                                default_app = ApplicationSettings.StackNode.AppDefaultApp;
                            }

                            // Example: sorted apps a, b, c with default 'b'. The first item sets
                            // the snapshot to a through the counter-zero branch, then b matches
                            // the default and replaces it, so SelectConf lists b's configurations.
                            // Only an exact match against the lowercased item text counts.
                            if (c.ToString().ToLower() == default_app)
                            {
                                isSelected = counter;
                                asyncComboAppSelectedItem = c;
                            }

                            if ((counter == 0))
                            {
                                asyncComboAppSelectedItem = c;
                            }
                            counter++;
                        }


                        if (ComboBoxSelectApp.Items.Count != 0)
                        {
                            ComboBoxSelectApp.IsEnabled = true;
                        }


                        // SelectConf reads asyncComboAppSelectedItem, which the loop above has
                        // just set.
                        SelectConf();

                        String default_conf = "";
                        if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null) &&
                            (ApplicationSettings.StackNode.AppDefaultApp != ""))
                        {
                            default_conf = ApplicationSettings.StackNode.AppDefaultConf;
                        }

                        // Selects the first conf whose text equals the configured default,
                        // ignoring case.
                        for (int i = 0; i < ComboBoxSelectConf.Items.Count; i++)
                        {
                            if (ComboBoxSelectConf.Items[i].ToString().ToLower() == default_conf.ToLower())
                            {
                                ComboBoxSelectConf.SelectedIndex = i;
                                break;
                            }
                            isSelected++;
                        }

                        // SetEnableUI re-enables everything when any app was found. The explicit
                        // assignments that follow then correct the lists and Start when a combo is
                        // empty.
                        if (AppConfDict.Count != 0)
                        {
                            SetEnableUI(true);
                        }
                        else
                        {
                            SetEnableUI(false);
                        }

                        if (ComboBoxSelectApp.Items.Count != 0)
                        {
                            ComboBoxSelectApp.IsEnabled = true;
                            // The combo was cleared, so selecting index 0 raises SelectionChanged.
                            // Its handler takes the selected item and calls SelectConf again.
                            ComboBoxSelectApp.SelectedIndex = 0;
                        }
                        else
                        {
                            ComboBoxSelectApp.IsEnabled = false;
                            TextBoxAppName.IsEnabled = false;
                            ButtonStart.IsEnabled = false;
                        }

                        if (ComboBoxSelectConf.Items.Count != 0)
                        {
                            ComboBoxSelectConf.IsEnabled = true;
                        }
                        else
                        {
                            ComboBoxSelectConf.IsEnabled = false;
                            TextBoxAppName.IsEnabled = false;
                            ButtonStart.IsEnabled = false;
                            ButtonStartAll.IsEnabled = false;
                        }

                    }

                    // Restoring the earlier app also raises SelectionChanged and rebuilds that
                    // app's conf list, which is why the conf restore has to come after it.
                    if (projSelectedItem != null)
                    {
                        for (int i = 0; i < ComboBoxSelectApp.Items.Count; i++)
                        {
                            if (ComboBoxSelectApp.Items[i] is ComboItem && (ComboBoxSelectApp.Items[i] as ComboItem).App == projSelectedItem.App)
                            {
                                ComboBoxSelectApp.SelectedIndex = i;
                                break;
                            }
                        }
                    }

                    // The conf is matched by file path, so the same project is re-selected even if
                    // its position in the list changed.
                    if (projConfSelectedItem != null)
                    {
                        for (int i = 0; i < ComboBoxSelectConf.Items.Count; i++)
                        {
                            if (ComboBoxSelectConf.Items[i] is ComboItem && (ComboBoxSelectConf.Items[i] as ComboItem).FilePath == projConfSelectedItem.FilePath)
                            {
                                ComboBoxSelectConf.SelectedIndex = i;
                                break;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }

            // Runs after every refresh but acts only the first time, or again after Start All
            // resets IsExportedAsArgs.
            ExportAllArgs();

            // Clears the busy state even when the refresh above threw.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                if (this.ButtonSelectSourcePath != null)
                {
                    ButtonSelectSourcePath.IsEnabled = true;
                }
                if (this.ProgressBarProjectLoading != null)
                {
                    this.ProgressBarProjectLoading.Visibility = Visibility.Hidden;
                }
            }));
        }

        /// <summary>
        /// If the process is not in the Administrators role, shows a message and calls the Windows
        /// Forms Application.Exit; exceptions are ignored. Unlike RestartAsAdmin, it does not
        /// relaunch.
        /// </summary>
        public void RequestAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            if (isAdmin == false)
            {
                try
                {
                    System.Windows.Forms.MessageBox.Show("Sorry, but this program require administrator rights! Please right-click and run this application as Administrator.");
                    System.Windows.Forms.Application.Exit();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// When not running as administrator, relaunches the executable with the 'runas' shell
        /// verb, which asks Windows for elevation, then calls the Windows Forms Application.Exit.
        /// The relaunch passes 'requireAdministrator', and that argument stops any further
        /// relaunch, so a refused or failed elevation cannot loop. Errors while starting, such as a
        /// cancelled elevation prompt, are swallowed.
        /// </summary>
        public void RestartAsAdmin()
        {
            string[] args = Environment.GetCommandLineArgs();
            string adminArg = "";
            foreach (string arg in args)
            {
                // Only an exact 'requireAdministrator' argument counts.
                if (arg == "requireAdministrator")
                {
                    adminArg = "requireAdministrator";
                }
            }

            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            if ((isAdmin == false) && (adminArg != "requireAdministrator"))
            {
                try
                {
                    System.Windows.Forms.MessageBox.Show("Sorry, but this program require administrator rights! Please right-click and run this application as Administrator.");
                    // CodeBase gives the executing assembly's location in URI form; with
                    // UseShellExecute, the shell starts it using the 'runas' verb.
                    ProcessStartInfo startInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().CodeBase);
                    startInfo.UseShellExecute = true;
                    startInfo.Verb = "runas";
                    startInfo.Arguments = "requireAdministrator";
                    Process process = new Process() { StartInfo = startInfo };
                    process.Start();
                    System.Windows.Forms.Application.Exit();
                }
                catch (Exception)
                {
                }
            }
        }

        public bool ExportAllProjects()
        {
            return ExportAllProjects(false);
        }

        /// <summary>
        /// One step of the batch export over every app and conf in the combos. It starts at most
        /// one clone through ButtonStart_Click and advances ConfIndex. bgWorker_RunWorkerCompleted
        /// calls it again when that clone finishes, so clones run one after another. When ConfIndex
        /// passes the last conf it moves on to the next app, and after the last app it exits the
        /// process if CloseAppAfterExport is set. It returns false only when clone-in-original is
        /// on or no batch is running.
        /// </summary>
        public bool ExportAllProjects(bool force)
        {
            // Reads the snapshot taken by the last ButtonStart_Click, not the live checkbox.
            if (asyncCheckBoxCloneInOriginalStructureIsChecked == true)
            {
                UpdateLogAsync(@"Warning! Unable to clone inside original source folder. Please update the tool.");
                return false;
            }

            // The sentinel name, or force, restarts the batch from app 0 and conf 0. Later steps
            // see a generated name and continue from the stored indices.
            if ((TextBoxAppName.Text == "export all") || (force == true))
            {
                AppIndex = 0;
                ConfIndex = 0;
                ContinueCloning = true;
            }

            if (ContinueCloning == false)
            {
                return false;
            }

            // ConfIndex past the end means the previous app is finished, so move on before
            // selecting.
            if (ConfIndex >= ComboBoxSelectConf.Items.Count)
            {
                AppIndex++;
                ConfIndex = 0;
            }

            if (AppIndex < ComboBoxSelectApp.Items.Count)
            {
                ComboBoxSelectApp.SelectedIndex = AppIndex;
                // Calls the handler directly, so SelectConf rebuilds the conf list for this app
                // before ConfIndex is checked against it.
                ComboBoxSelectApp_SelectionChanged(null, null);
                // Thread.Sleep blocks the calling UI thread for 10 ms.
                Thread.Sleep(10);
                string appName = ComboBoxSelectApp.Items[AppIndex].ToString();
                if (ConfIndex < ComboBoxSelectConf.Items.Count)
                {
                    ComboBoxSelectConf.SelectedIndex = ConfIndex;
                    string confName = ComboBoxSelectConf.Items[ConfIndex].ToString();
                    // The copy type in the generated name is 'full' when the full-project radio
                    // button is checked, and 'app' otherwise.
                    string copyType = "app";
                    if (RadioButtonCopyFullProj.IsChecked == true)
                    {
                        copyType = "full";
                    }

                    string newAppName = "";
                    // Generated name: the initials of the app's '_' parts, '_', the initials of
                    // the conf text's non-empty parts, '_', the copy type, '_', then the two
                    // indices. Example: app 'hello_world', conf text 'b1_demo_apps', app-only copy
                    // at indices 0 and 2 gives 'hw_bda_app_0_2'.
                    foreach (string part in appName.Split('_'))
                    {
                        newAppName += part[0].ToString();
                    }
                    newAppName += "_";

                    confName = confName.Replace("__", "_");
                    foreach (string part in confName.Split('_'))
                    {
                        if (part != "")
                        {
                            newAppName += part[0].ToString();
                        }
                    }
                    newAppName += "_";
                    newAppName += copyType + "_";
                    newAppName += AppIndex.ToString() + "_" + ConfIndex.ToString();

                    TextBoxAppName.Text = newAppName;
                    // Starts the background clone under the generated name; the next step comes
                    // from its completion handler.
                    ButtonStart_Click(null, null);
                    ConfIndex++;
                }
                else
                {
                    // No conf at this index, so move to the next app without starting a clone.
                    AppIndex++;
                    ConfIndex = 0;
                }
            }
            else
            if (CloseAppAfterExport == true)
            {
                // Environment.Exit ends the process at once with exit code 0.
                Environment.Exit(0);
            }

            return true;
        }

        /// <summary>
        /// First-render start-up. It applies user settings for button visibility and logging, then
        /// picks a destination and a source folder, and either starts loading the source or asks
        /// the user to browse. Source precedence: the saved LastSourcePath, replaced by the
        /// executable's fourth ancestor folder when that has 'boards' and 'middleware', then by
        /// args[2] if that is an existing folder. args[3], if it exists, overrides the destination.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            try
            {
                Utils.AppendLog("Show App..");
                base.OnContentRendered(e);

                if (FirstWindowShow == true)
                {
                    return;
                }
                FirstWindowShow = true;

                // Settings come from Utils.GetUserSetting. The checks below treat only 'true', in
                // any letter case, as on.
                string sourcePath = Utils.GetUserSetting("LastSourcePath");
                string destPath = Utils.GetUserSetting("LastDestPath");

                string showOpenFolder = Utils.GetUserSetting("ShowOpenFolder");
                if (showOpenFolder.ToLower() == "true")
                {
                    ButtonOpenDestPath.Visibility = Visibility.Visible;
                }
                else
                {
                    ButtonOpenDestPath.Visibility = Visibility.Collapsed;
                }

                string showCloneAll = Utils.GetUserSetting("ShowCloneAll");
                if (showCloneAll.ToLower() == "true")
                {
                    ButtonStartAll.Visibility = Visibility.Visible;
                }
                else
                {
                    ButtonStartAll.Visibility = Visibility.Collapsed;
                }

                string showDebugLog = Utils.GetUserSetting("ShowDebugLog");
                if (showDebugLog.ToLower() == "true")
                {
                    ShowDebugLog = true;
                }

                string saveLogFile = Utils.GetUserSetting("SaveLogFile");
                if (saveLogFile.ToLower() == "true")
                {
                    SaveLogFile = true;
                }

                // A saved destination wins; otherwise the 'Temp' folder on the drive of the
                // Documents folder is used.
                if (destPath != "")
                {
                    TextBoxSelectDestPath.Text = destPath;
                }
                else
                {
                    string docsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    int index = docsPath.IndexOf(":");
                    TextBoxSelectDestPath.Text = docsPath.Substring(0, index + 1) + "\\Temp";
                }

                try
                {
                    // Walks up from the executable. With the exe in R\a\b\c, dir3 is R\a and dir4
                    // is R, and R becomes the source when it has 'boards' and 'middleware'.
                    // toolsDir is dir3 itself, since combining with empty text adds nothing.
                    string appPath = System.Windows.Forms.Application.ExecutablePath;
                    string dir1 = System.IO.Directory.GetParent(appPath).FullName.ToString();
                    string dir2 = System.IO.Directory.GetParent(dir1).FullName.ToString();
                    string dir3 = System.IO.Directory.GetParent(dir2).FullName.ToString();
                    string dir4 = System.IO.Directory.GetParent(dir3).FullName.ToString();
                    if (System.IO.Directory.Exists(dir3))
                    {
                        string toolsDir = System.IO.Path.Combine(dir3, "");
                        if ((System.IO.Directory.Exists(System.IO.Path.Combine(dir4, "boards"))) &&
                            (System.IO.Directory.Exists(System.IO.Path.Combine(dir4, "middleware"))) &&
                            (System.IO.Directory.Exists(toolsDir)))
                        {
                            sourcePath = dir4;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                    Utils.AppendLog(log);
                }

                string folderPath = "";
                // With no saved or detected source, takes the fourth ancestor of the assembly
                // file, which is the same folder as dir4 above, even if it lacks 'boards'. The
                // check below then decides whether it is used.
                if (sourcePath == "")
                {
                    string assemblyPath = Assembly.GetExecutingAssembly().Location;
                    folderPath = System.IO.Directory.GetParent(assemblyPath).FullName;
                    folderPath = System.IO.Directory.GetParent(folderPath).FullName;
                    folderPath = System.IO.Directory.GetParent(folderPath).FullName;
                    folderPath = System.IO.Directory.GetParent(folderPath).FullName;
                }
                else
                {
                    folderPath = sourcePath;
                }

                String[] args = Environment.GetCommandLineArgs();
                // args[2] is used here as the source folder, while ExportAllArgs reads the same
                // position as 'exit' or 'noexit'. Only an existing directory is taken.
                if ((args != null) && (args.Length > 2) && (System.IO.Directory.Exists(args[2])))
                {
                    folderPath = args[2];
                }

                // The TextChanged handler ignores empty text, so this reset does not start a scan.
                TextBoxSelectSourcePath.Text = "";
                // Only a folder with both 'boards' and 'middleware' subfolders is loaded; the same
                // test gates the scan and SelectSourcePathChangedEvent.
                if ((System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "boards"))) &&
                    (System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "middleware"))))
                {
                    Utils.AppendLog("Select Path: " + folderPath);
                    SelectSourcePathChangedEvent(folderPath);
                    TextBoxSelectSourcePath.Text = folderPath;
                    this.InvalidateVisual();
                }
                else
                {
                    Utils.AppendLog("No Path found.. ");
                    MessageBox.Show("Please Select Connectivity Software Location.", "Select Connectivity Software Location.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // Opens the browse dialog straight away when no valid source was found.
                    ButtonSelectSourcePath_Click(null, null);
                }

                if ((args != null) && (args.Length > 3) && (System.IO.Directory.Exists(args[3])))
                {
                    TextBoxSelectDestPath.Text = args[3];
                }
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// True when the path is non-empty, settings are loaded and every 'allow' folder filter
        /// exists as a subfolder of the path. With no allow filters, any such path passes. Returns
        /// false for a null or empty path and when no StackNode is loaded.
        /// </summary>
        public bool IsValidStackFolder(string folderPath)
        {
            if ((folderPath != "") && (folderPath != null) && (ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
            {
                bool isValid = true;
                foreach (var filter in ApplicationSettings.StackNode.TreeFilterNodesFolders)
                {
                    if (filter.Type.ToLower() == "allow".ToLower())
                    {
                        string filterPath = System.IO.Path.Combine(folderPath, filter.Name);
                        if (System.IO.Directory.Exists(filterPath) == false)
                        {
                            isValid = false;
                        }
                    }
                }
                return isValid;
            }
            return false;
        }

        /// <summary>
        /// Lets the user browse, starting from the current source path, then empties both combos
        /// and hands the choice to SelectSourcePathChangedEvent, which validates it.
        /// </summary>
        private void ButtonSelectSourcePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string folderPath = TextBoxSelectSourcePath.Text;
                string newFolderPath = Utils.BrowseFolder(folderPath);
                using (ComboBoxSelectApp.Dispatcher.DisableProcessing())
                {
                    ComboBoxSelectApp.Items.Clear();
                    ComboBoxSelectApp.IsEnabled = false;
                    ComboBoxSelectConf.Items.Clear();
                    ComboBoxSelectConf.IsEnabled = false;
                }

                
                SelectSourcePathChangedEvent(newFolderPath);
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        
        /// <summary>
        /// Accepts a new source folder. A folder without 'boards' and 'middleware' is only put in
        /// the text box, and the busy state is cleared. A valid folder gets a fresh StackLoader,
        /// loaded from tools\wireless\ProjectCloner\ProjectCloner.xml under the source, or else
        /// from ProjectCloner.xml beside the executable. The configuration then sets the
        /// expert-mode controls, the logging flags, ProtocolName, the environment variable, the
        /// header and the window title. Resetting the source text then starts the scan.
        /// </summary>
        private void SelectSourcePathChangedEvent(string folderPath)
        {
            try
            { 
                if ((System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "boards")) == false) ||
                    (System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "middleware")) == false))
                {
                    // Setting the text still raises TextChanged when the value changes. The scan
                    // that follows finds no 'boards' folder and leaves AppConfDict empty.
                    TextBoxSelectSourcePath.Text = folderPath;
                    ProgressBarProjectLoading.Visibility = Visibility.Hidden;
                    ButtonSelectSourcePath.IsEnabled = true;

                    return;
                }

                if (folderPath != null)
                {
                    if (folderPath != "")
                    {
                        if (Directory.Exists(folderPath))
                        {
                            SetEnableUI(false);


                            // A new loader each time, so filters and defaults from a previous
                            // source never carry over.
                            ApplicationSettings = new StackLoader();
                            // The source folder's own configuration is tried before the copy
                            // beside the executable.
                            string configFilePath = Path.Combine(folderPath, @"tools\wireless\ProjectCloner\ProjectCloner.xml");
                            bool hasCustomXml = false;
                            if (File.Exists(configFilePath))
                            {
                                hasCustomXml = true;
                                ApplicationSettings.Load(configFilePath);
                            }
                            else
                            {
                                string appPath = System.Windows.Forms.Application.ExecutablePath;
                                string dir = System.IO.Directory.GetParent(appPath).FullName.ToString();
                                configFilePath = System.IO.Path.Combine(dir, "ProjectCloner.xml");
                                if (File.Exists(configFilePath))
                                {
                                    hasCustomXml = true;
                                    ApplicationSettings.Load(configFilePath);
                                }
                            }

                            bool expertMode = false;
                            // Expert mode shows Start All and both copy-mode radio buttons. In
                            // expert mode both buttons are set checked, the full-project one last.
                            // AppOriginalFolder also needs expert mode to show the
                            // clone-in-original box, and that box is always reset to unchecked.
                            if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                            {
                                expertMode = ApplicationSettings.StackNode.AppExpertMode;
                            }
                            if (expertMode == true)
                            {
                                ButtonStartAll.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                ButtonStartAll.Visibility = Visibility.Hidden;
                            }

                            if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                            {
                                if (ApplicationSettings.StackNode.AppExpertMode == true)
                                {
                                    RadioButtonCopyAppOnly.Visibility = Visibility.Visible;
                                    RadioButtonCopyAppOnly.IsChecked = true;
                                }
                                else
                                {
                                    RadioButtonCopyAppOnly.Visibility = Visibility.Hidden;
                                }

                                if (ApplicationSettings.StackNode.AppExpertMode == true)
                                {
                                    RadioButtonCopyFullProj.Visibility = Visibility.Visible;
                                    RadioButtonCopyFullProj.IsChecked = true;
                                }
                                else
                                {
                                    RadioButtonCopyFullProj.Visibility = Visibility.Hidden;
                                }

                                if ((ApplicationSettings.StackNode.AppExpertMode == true) && (ApplicationSettings.StackNode.AppOriginalFolder == true))
                                {
                                    CheckBoxCloneInOriginalStructure.Visibility = Visibility.Visible;
                                    CheckBoxCloneInOriginalStructure.IsChecked = false;
                                }
                                else
                                {
                                    CheckBoxCloneInOriginalStructure.Visibility = Visibility.Hidden;
                                    CheckBoxCloneInOriginalStructure.IsChecked = false;
                                }
                            }

                            

                            // Clearing and then setting the text guarantees a TextChanged with a
                            // non-empty value, even when the path is unchanged. That event is what
                            // starts the rescan through SelectSourcePathChanged.
                            TextBoxSelectSourcePath.Text = "";
                            TextBoxSelectSourcePath.Text = folderPath;

                            if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                            {
                                if (System.IO.Directory.Exists(folderPath))
                                {
                                    if (ApplicationSettings.StackNode.AppExpertMode == true)
                                    {
                                        ButtonOpenDestPath.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        ButtonOpenDestPath.Visibility = Visibility.Collapsed;
                                    }

                                    // These settings can only switch the flags on; a configuration
                                    // without them leaves the earlier values.
                                    if (ApplicationSettings.StackNode.ShowDebugLog == true)
                                    {
                                        ShowDebugLog = true;
                                    }

                                    if (ApplicationSettings.StackNode.SaveLogFile == true)
                                    {
                                        SaveLogFile = true;
                                    }

                                    // ProtocolName comes from EnvVar, and Utils.SetEnvVar receives
                                    // EnvVar and the source folder.
                                    ProtocolName = ApplicationSettings.StackNode.EnvVar;
                                    Utils.SetEnvVar(ApplicationSettings.StackNode.EnvVar, folderPath);

                                    if ((ApplicationSettings.StackNode.Header != null) && (ApplicationSettings.StackNode.Header != ""))
                                    {
                                        Assembly assemb = Assembly.GetExecutingAssembly();
                                        Version version = assemb.GetName().Version;
                                        string verStr = "v" + version.Major + "." + version.Minor + "." + version.Revision;
                                        TextBlockAppHeader.Text = ApplicationSettings.StackNode.Header;
                                        ImageObsariaLogo.ToolTip = ApplicationSettings.StackNode.Header + " " + verStr;
                                        // The title becomes 'Header - HeaderExt' when HeaderExt is
                                        // set, and just the header otherwise.
                                        if (ApplicationSettings.StackNode.HeaderExt != "")
                                        {
                                            Title = ApplicationSettings.StackNode.Header + " - " + ApplicationSettings.StackNode.HeaderExt;
                                        }
                                        else
                                        {
                                            Title = ApplicationSettings.StackNode.Header;
                                        }
                                    }

                                    Utils.SetUserSetting("LastSourcePath", folderPath);
                                }
                                else
                                {
                                    ProgressBarProjectLoading.Visibility = Visibility.Hidden;
                                    ButtonSelectSourcePath.IsEnabled = true;
                                }

                            }
                            else
                            {
                                // Without a loaded StackNode, the folder is still remembered as
                                // LastSourcePath.
                                if (System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "")))
                                {
                                    Utils.SetUserSetting("LastSourcePath", folderPath);
                                }
                                else
                                {
                                    ProgressBarProjectLoading.Visibility = Visibility.Hidden;
                                    ButtonSelectSourcePath.IsEnabled = true;
                                }
                            }

                            if (System.IO.Directory.Exists(System.IO.Path.Combine(folderPath, "")))
                            {
                                string tooltip = "";
                                if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                                {
                                    tooltip += System.Environment.NewLine;
                                    tooltip += "Stack Name:                 " + ApplicationSettings.StackNode.Name.ToUpper() + System.Environment.NewLine;
                                    tooltip += "Stack Version:              " + ApplicationSettings.StackNode.Version + System.Environment.NewLine;
                                    if (hasCustomXml)
                                    {
                                        // Shows the configuration path with the source prefix
                                        // removed, for example
                                        // '\tools\wireless\ProjectCloner\ProjectCloner.xml'. A
                                        // file beside the executable keeps its full path.
                                        tooltip += "Configuration XML:      " + configFilePath.Replace(folderPath, "") + System.Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    tooltip += System.Environment.NewLine;
                                    // Without settings, the tooltip derives a stack name by
                                    // removing a fixed prefix from the window title.
                                    tooltip += "Stack Name:                  " + Title.Replace("Kinetis Connectivity Project Cloner - ", "") + System.Environment.NewLine;
                                    tooltip += "Configuration:               Autodetected" + System.Environment.NewLine;
                                }

                                TextBlockAppHeader.ToolTip = tooltip;
                            }
                            else
                            {
                                TextBlockAppHeader.ToolTip = null;
                            }
                        }

                        // For any non-empty path passed in, the destination is reloaded from
                        // LastDestPath, or defaulted as in OnContentRendered.
                        string destPath = Utils.GetUserSetting("LastDestPath");
                        if (destPath != "")
                        {
                            TextBoxSelectDestPath.Text = destPath;
                        }
                        else
                        {
                            string docsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                            int index = docsPath.IndexOf(":");
                            TextBoxSelectDestPath.Text = docsPath.Substring(0, index + 1) + "\\Temp";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }

            try
            {
                // Final guard: if the source text is not an existing folder, the browse button
                // becomes usable and the progress bar is hidden, whatever happened above.
                if (Directory.Exists(TextBoxSelectSourcePath.Text) == false)
                {
                    ProgressBarProjectLoading.Visibility = Visibility.Hidden;
                    ButtonSelectSourcePath.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the app snapshot and rebuilds the conf list. When the combo has no selection, as
        /// right after its items are cleared, the first entry of ComboItemApps (if any) takes its
        /// place, so SelectConf still has an app.
        /// </summary>
        private void ComboBoxSelectApp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Utils.AppendLog("Selected App changed..");
                asyncComboAppSelectedItem = ComboBoxSelectApp.SelectedItem as ComboItem;
                if (asyncComboAppSelectedItem == null)
                {
                    if (ComboItemApps.Count != 0)
                    {
                        asyncComboAppSelectedItem = ComboItemApps[0];
                        Utils.AppendLog("Selected App changed.. " + asyncComboAppSelectedItem.ToString());
                    }
                }
                else
                {
                    Utils.AppendLog("Selected App changed.. " + asyncComboAppSelectedItem.ToString());
                }

                SelectConf();
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Stores the newly selected conf for the worker, fills in 'MyProject_01' when the name box
        /// is empty, and shows the project file path as the combo's tooltip.
        /// </summary>
        private void ComboBoxSelectConf_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Utils.AppendLog("Selected Conf changed..");
                // 'as' gives null for a missing or non-ComboItem selection instead of throwing.
                asyncComboConfSelectedItem = ComboBoxSelectConf.SelectedItem as ComboItem;
                var appString = "";
                string searchFile = "";
                if (ComboBoxSelectApp.SelectedItem != null)
                {
                    appString = ComboBoxSelectApp.SelectedItem.ToString();
                }

                if (ComboBoxSelectConf.SelectedItem != null)
                {
                    searchFile = ComboBoxSelectConf.SelectedItem.ToString();
                    Utils.AppendLog("Selected Conf changed.. " + searchFile);

                }

                ComboItem foundConf = new ComboItem();

                foreach (string sdkApp in this.AppConfDict.Keys)
                {
                    // Get Configurations
                    foreach (string appConf in this.AppConfDict[sdkApp].Keys)
                    {
                        if (appConf.ToLower().Contains(appString.ToLower()))
                        {
                            foundConf.IDE = sdkApp;
                            foundConf.App = appConf;
                        }
                    }
                }

                if (TextBoxAppName.Text == "")
                {
                    TextBoxAppName.Text = @"MyProject_01";
                }

                if (ComboBoxSelectConf.SelectedItem is ComboItem)
                {
                    ComboBoxSelectConf.ToolTip = (ComboBoxSelectConf.SelectedItem as ComboItem).FilePath;
                }
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Only an existing folder picked in the browse dialog replaces the destination and is
        /// saved as LastDestPath. Cancelled or invalid choices leave the destination unchanged.
        /// </summary>
        private void ButtonSelectDestPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string folderPath = TextBoxSelectDestPath.Text;
                string newFolderPath = Utils.BrowseFolder(folderPath);
                if ((newFolderPath != null) && (newFolderPath != "") && (Directory.Exists(newFolderPath)))
                {
                    TextBoxSelectDestPath.Text = newFolderPath;
                    Utils.SetUserSetting("LastDestPath", newFolderPath);
                }
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Every non-empty change, including each keystroke, requests a background rescan through
        /// SelectSourcePathChanged. Requests that overlap a running scan are dropped through
        /// loadSourcePath.
        /// </summary>
        private void TextBoxSelectSourcePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {   
                this.InvalidateVisual();

                if (TextBoxSelectSourcePath != null)
                {
                    if (TextBoxSelectSourcePath.Text != "")
                    {
                        SelectSourcePathChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Re-checks the 'cloned app detected' state first. Start and Start All are enabled only
        /// when the destination contains ':' followed by Utils.PathSeparator, the conf list is not
        /// empty and an app name is set. With an empty name only Start is disabled, and when the
        /// path test fails neither button is touched.
        /// </summary>
        private void TextBoxSelectDestPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CheckDestFolderExist();

                string destPath = TextBoxSelectDestPath.Text;

                if (destPath != null)
                {
                    // Example, with '\' as Utils.PathSeparator: 'D:\out' passes the test, while a
                    // relative 'out' does not.
                    if ((destPath != "") && (destPath.Contains(":"+ Utils.PathSeparator)) && (ComboBoxSelectConf.Items.Count != 0))
                    {
                        if (TextBoxAppName.Text != "")
                        {
                            ButtonStart.IsEnabled = true;
                            ButtonStartAll.IsEnabled = true;
                        }
                        else
                        {
                            ButtonStart.IsEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// The true branch runs when the clone-in-original box is checked: it remembers the
        /// destination, points it six folder levels above the selected project file plus
        /// 'custom_examples', locks the browse button and forces an app-only copy. Called with the
        /// box unchecked, it restores the remembered destination and unlocks the controls.
        /// </summary>
        private void CheckBoxCloneInOriginalStructure_Checked(object sender, RoutedEventArgs e)
        {
            try
            { 
                if ((CheckBoxCloneInOriginalStructure.IsChecked != null) && ((bool)CheckBoxCloneInOriginalStructure.IsChecked == true))
                {
                    oldTextBoxSelectDestPath = TextBoxSelectDestPath.Text;
                    if (asyncComboConfSelectedItem != null)
                    {
                        if (asyncComboConfSelectedItem.FilePath != "")
                        {
                            // Example: C:\s\boards\b1\demo\hello\iar\hello.ewp, six
                            // GetDirectoryName steps up, gives C:\s, and the destination becomes
                            // C:\s\custom_examples.
                            string newPath = System.IO.Path.GetDirectoryName(asyncComboConfSelectedItem.FilePath);
                            newPath = System.IO.Path.GetDirectoryName(newPath);
                            newPath = System.IO.Path.GetDirectoryName(newPath);
                            newPath = System.IO.Path.GetDirectoryName(newPath);
                            newPath = System.IO.Path.GetDirectoryName(newPath);
                            newPath = System.IO.Path.GetDirectoryName(newPath);

                            newPath = newPath + "\\" + "custom_examples";

                            TextBoxSelectDestPath.Text = newPath;
                        }
                    }

                    // Clone-in-original allows only app-only copies.
                    ButtonSelectDestPath.IsEnabled = false;
                    RadioButtonCopyAppOnly.IsEnabled = true;
                    RadioButtonCopyFullProj.IsEnabled = false;
                    RadioButtonCopyAppOnly.IsChecked = true;
                    RadioButtonCopyFullProj.IsChecked = false;
                }
                else
                {
                    TextBoxSelectDestPath.Text = oldTextBoxSelectDestPath;
                    ButtonSelectDestPath.IsEnabled = true;
                    RadioButtonCopyAppOnly.IsEnabled = true;
                    RadioButtonCopyFullProj.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void RadioButtonCopyAppOnly_Checked(object sender, RoutedEventArgs e)
        {
            CheckIDEState();
        }

        private void RadioButtonCopyFullProj_Checked(object sender, RoutedEventArgs e)
        {
            CheckIDEState();
        }

        private void CheckBoxShowIarProjects_Checked(object sender, RoutedEventArgs e)
        {
            CheckIDEState();
        }

        private void CheckBoxShowKdsProjects_Checked(object sender, RoutedEventArgs e)
        {
            CheckIDEState();
        }

        /// <summary>
        /// Copies both IDE checkboxes into their snapshots and rebuilds the lists, whose filters
        /// read those snapshots. Returns early if either checkbox field is still null. The
        /// copy-mode radio buttons also route here, so changing the copy mode rebuilds the lists
        /// too.
        /// </summary>
        public void CheckIDEState()
        {
            if (CheckBoxShowIarProjects != null)
            {
                asyncCheckBoxShowIarProjects = CheckBoxShowIarProjects.IsChecked.Value;
            }
            else
            {
                return;
            }

            if (CheckBoxShowKdsProjects != null)
            {
                asyncCheckBoxShowKdsProjects = CheckBoxShowKdsProjects.IsChecked.Value;
            }
            else
            {
                return;
            }

            RefreshAppsAndConfAsync();
        }

        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Replaces the log document with an empty one.
                RichTextBlockResultLog.Document = new FlowDocument();
                this.Focus();
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        private void ButtonSaveSourcePathAsDefault_Click(object sender, RoutedEventArgs e)
        {
            // Saves the current source text as it is, without checking that the folder exists.
            Utils.SetUserSetting("LastSourcePath", TextBoxSelectSourcePath.Text);
        }
        
        /// <summary>
        /// Opens the folder holding '&lt;name&gt;.eww' under '&lt;destination&gt;\&lt;name&gt;',
        /// found with Utils.DirSearch. If nothing matches, it opens
        /// '&lt;destination&gt;\&lt;name&gt;' itself.
        /// </summary>
        private void ButtonOpenDestPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var folderPath = TextBoxSelectDestPath.Text;
                var appName = TextBoxAppName.Text;
                string outputPath = System.IO.Path.Combine(folderPath, appName);
                string outputFullName = outputPath;
                List<string> outputFiles = Utils.DirSearch(outputPath, appName +".eww");
                foreach (string s in outputFiles)
                {
                    if (s.ToLower().EndsWith((appName + ".eww").ToLower()))
                    {
                        outputFullName = System.IO.Directory.GetParent(s).FullName.ToString();
                        break;
                    }
                }

                Utils.OpenFolder(outputFullName);
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Opens the first '&lt;name&gt;.eww' found under the cloned folder with Utils.OpenFile;
        /// nothing happens when there is none.
        /// </summary>
        private void ButtonOpenIARDestPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string workspaceName = TextBoxAppName.Text + ".eww";
                foreach (string s in Utils.DirSearch(System.IO.Path.Combine(TextBoxSelectDestPath.Text, TextBoxAppName.Text), workspaceName))
                {
                    if (s.ToLower().EndsWith(workspaceName.ToLower()))
                    {
                        Utils.OpenFile(s);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.AppendLog(Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Clears the once-only flag so ExportAllArgs runs again, with skipArgs true so it ignores
        /// the command line and forces a fresh batch.
        /// </summary>
        private void ButtonStartAll_Click(object sender, RoutedEventArgs e)
        {
            IsExportedAsArgs = false;
            ExportAllArgs(true);
            return;
        }

        /// <summary>
        /// Starts one clone on a BackgroundWorker; the sentinel name 'export all' diverts to the
        /// batch instead. Otherwise the UI is locked, every value the worker needs is copied into
        /// the async fields, and bgWorker_DoWork runs StartTransferProject.
        /// bgWorker_RunWorkerCompleted then unlocks the UI and continues a batch.
        /// </summary>
        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            if (TextBoxAppName.Text == "export all")
            {
                ExportAllProjects();
                return;
            }

            try
            {
                ProjectIsCloning = true;

                // SetEnableUI(false) also shows the progress bar; the lines after it additionally
                // lock the log and the source box.
                SetEnableUI(false);

                RichTextBlockResultLog.IsEnabled = false;
                ButtonStart.IsEnabled = false;
                ButtonOpenDestPath.IsEnabled = false;
                ButtonSelectSourcePath.IsEnabled = false;

                ProgressBarProjectLoading.Visibility = Visibility.Visible;
                ButtonSelectSourcePath.IsEnabled = false;
                TextBoxSelectSourcePath.IsEnabled = false;

                // A new worker for each clone. Because it is started from the UI thread, its
                // completion handler runs there too.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);

                // ToString on the selected items throws when either combo is empty; the catch
                // below then logs and unlocks the UI as a finished clone does.
                asyncComboBoxSelectAppSelectedItem = ComboBoxSelectApp.SelectedItem.ToString();
                asyncComboAppSelectedItem = ComboBoxSelectApp.SelectedItem as ComboItem;
                asyncComboConfSelectedItem = ComboBoxSelectConf.SelectedItem as ComboItem;

                asyncCheckBoxCloneInOriginalStructureIsChecked = CheckBoxCloneInOriginalStructure.IsChecked.Value;
                asyncRadioButtonCopyAppOnlyIsChecked = RadioButtonCopyAppOnly.IsChecked.Value;
                asyncRadioButtonCopyFullProjIsChecked = RadioButtonCopyFullProj.IsChecked.Value;
                // Override is always snapshotted as true, whatever CheckBoxOverrideFiles shows.
                asyncCheckBoxOverrideFiles = true;
                asyncTextBoxSelectDestPathText = TextBoxSelectDestPath.Text;
                asyncComboBoxSelectConfSelectedItem = ComboBoxSelectConf.SelectedItem.ToString();
                asyncAppNameTextBoxText = TextBoxAppName.Text;
                asyncTextBoxSelectSourcePathText = TextBoxSelectSourcePath.Text;
                asyncCheckBoxShowIarProjects = CheckBoxShowIarProjects.IsChecked.Value;
                asyncCheckBoxShowKdsProjects = CheckBoxShowKdsProjects.IsChecked.Value;

                worker.RunWorkerAsync(RadioButtonCopyAppOnly.IsChecked);
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
                bgWorker_RunWorkerCompleted(null, null);
            }
        }

        private void RichTextBlockResultLog_KeyDown(object sender, KeyEventArgs e)
        {
            // Swallows key presses so the log cannot be edited.
            e.Handled = true;
        }

        /// <summary>
        /// Handles keys in the preview stage and marks all of them handled, which makes the log
        /// read-only. Ctrl+C and Ctrl+Insert are therefore handled by hand, copying the selected
        /// text to the clipboard.
        /// </summary>
        private void RichTextBlockResultLog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if ((e.Key == Key.C) || ((e.Key == Key.Insert)))
                {
                    if (RichTextBlockResultLog.Selection != null)
                    {
                        string processText = RichTextBlockResultLog.Selection.Text;
                        Clipboard.SetText(processText);
                    }
                }
            }
        }

        private void MenuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (RichTextBlockResultLog.Selection != null)
            {
                string processText = RichTextBlockResultLog.Selection.Text;
                Clipboard.SetText(processText);
            }
        }

        private void MenuItemClear_Click(object sender, RoutedEventArgs e)
        {
            RichTextBlockResultLog.Document.Blocks.Clear();
        }

        /// <summary>
        /// Worker-thread body of a rescan. Errors are logged here, so they never reach
        /// RunWorkerCompleted's Error property.
        /// </summary>
        private void bgWorker_DoWorkSourcePathChanged(object sender, DoWorkEventArgs e)
        {
            try
            {
                SelectSourcePathChangedScan();
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Runs on the UI thread after a rescan. It re-enables the lists, the name box and Start,
        /// rebuilds both combos from the new AppConfDict, and clears the busy state.
        /// </summary>
        private void bgWorker_DoWorkSourcePathChanged_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Utils.AppendLog("Scan Files completed..");
                if (ShowDebugLog == true)
                {
                    UpdateLogAsync("Scan Files completed..\n");
                }

                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    ComboBoxSelectApp.IsEnabled = true;
                    ComboBoxSelectConf.IsEnabled = true;
                    TextBoxAppName.IsEnabled = true;
                    ButtonStart.IsEnabled = true;
                    this.InvalidateVisual();
                }));

                // Rebuilds both combos from the fresh AppConfDict. Any command-line batch starts
                // at the end of that rebuild.
                RefreshAppsAndConfAsync();


                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                        ButtonSelectSourcePath.IsEnabled = true;
                        ProgressBarProjectLoading.Visibility = Visibility.Hidden;
                }));
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Unlocks the UI after a clone. It is also called with null arguments when
        /// ButtonStart_Click failed before starting a worker. The batch continues only while
        /// ContinueCloning is set, and the step's return value decides whether the chain goes on.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // SetEnableUI(true) re-enables the inputs; the explicit lines after it restore the
                // controls it does not cover.
                SetEnableUI(true);

                ButtonStart.IsEnabled = true;
                RichTextBlockResultLog.IsEnabled = true;
                ButtonSelectSourcePath.IsEnabled = true;
                ButtonOpenDestPath.IsEnabled = true;

                TextBoxSelectSourcePath.IsEnabled = true;

                CheckDestFolderExist();
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }

            // Cleared before the next batch step, which sets it again through ButtonStart_Click.
            ProjectIsCloning = false;

            if (ContinueCloning)
            {
                ContinueCloning = ExportAllProjects();
            }
        }

        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Worker-thread body of a clone.
                StartTransferProject();
            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        /// <summary>
        /// Signature used to marshal UpdateLog through Dispatcher.Invoke.
        /// </summary>
        public delegate void UpdateLogCallback(System.Windows.Controls.RichTextBox richTextBox, List<LinkItem> links);

        /// <summary>
        /// UI-thread side of UpdateLogAsync: writes the items through AddComplexLink, then appends
        /// an empty paragraph and scrolls to the end. The empty paragraph always goes to
        /// RichTextBlockResultLog, whatever box was passed in.
        /// </summary>
        private void UpdateLog(System.Windows.Controls.RichTextBox richTextBox, List<LinkItem> links)
        {
            Paragraph paragraph = new Paragraph();

            AddComplexLink(richTextBox, links);

            RichTextBlockResultLog.Document.Blocks.Add(paragraph);
            RichTextBlockResultLog.ScrollToEnd();
        }

        /// <summary>
        /// A single item without a link is appended to the existing text. Anything else becomes one
        /// zero-margin paragraph of plain runs and hyperlinks. An item whose Link is not a valid
        /// absolute Uri throws in the Uri constructor, and the catch leaves that item out entirely,
        /// text included.
        /// </summary>
        public void AddComplexLink(System.Windows.Controls.RichTextBox richTextBox, List<LinkItem> links)
        {
            if ((links.Count == 1) && (links[0].Link == ""))
            {
                richTextBox.AppendText(links[0].Text);
                return;
            }

            var par = new Paragraph();
            par.LineHeight = 1;
            par.Margin = new Thickness(0);

            foreach (LinkItem linkItem in links)
            {
                if (linkItem.Link != "")
                {
                    try
                    {
                        Hyperlink linkGenerated = new Hyperlink();
                        linkGenerated.IsEnabled = true;
                        linkGenerated.Inlines.Add(linkItem.Text);
                        linkGenerated.NavigateUri = new Uri(linkItem.Link);
                        // A click starts the link's local path through the shell, with its parent
                        // folder as the working directory.
                        linkGenerated.RequestNavigate += (sender, args) =>
                        {
                            Process.Start(new ProcessStartInfo()
                            {
                                CreateNoWindow = true,
                                UseShellExecute = true,
                                RedirectStandardOutput = false,
                                WindowStyle = ProcessWindowStyle.Maximized,
                                WorkingDirectory = System.IO.Path.GetDirectoryName(args.Uri.LocalPath.ToString()),
                                FileName = args.Uri.LocalPath.ToString(),
                                Arguments = ""
                            });
                        };
                        par.Inlines.Add(linkGenerated);
                    }
                    catch(Exception)
                    {
                    }
                }
                else
                {
                    par.Inlines.Add(linkItem.Text);
                }
            }

            richTextBox.Document.Blocks.Add(par);

            richTextBox.ScrollToEnd();
        }

        protected void linkUrl_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateLogAsync(string text)
        {
            UpdateLogAsync(text, true);
        }

        /// <summary>
        /// Drops the message when showDebugLog is false; callers pass ShowDebugLog for verbose
        /// output.
        /// </summary>
        private void UpdateLogAsync(string text, bool showDebugLog)
        {
            if (showDebugLog == true)
            {
                List<LinkItem> links = new List<LinkItem>();
                // Plain text travels as one item with no link.
                links.Add(new LinkItem(text, ""));

                UpdateLogAsync(RichTextBlockResultLog, links);
            }
        }

        private void UpdateLogAsync(List<LinkItem> links)
        {
            UpdateLogAsync(RichTextBlockResultLog, links);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the UI thread has written the entry, so
        /// entries from one worker appear in call order.
        /// </summary>
        private void UpdateLogAsync(System.Windows.Controls.RichTextBox richTextBox, List<LinkItem> links)
        {
            Dispatcher.Invoke(new UpdateLogCallback(this.UpdateLog), new object[] { richTextBox, links });
        }


        /// <summary>
        /// Worker-thread checks before a clone, reading only the snapshot fields. It stops with a
        /// log warning when the source project file is gone, when clone-in-original is on, or when
        /// '&lt;destination&gt;\&lt;name&gt;' exists and is not empty. It also stops when the
        /// destination equals the source, the source equals its own parent, or the destination lies
        /// inside the source. It then looks up the project list by app, conf and IDE key and clones
        /// the first entry.
        /// </summary>
        private void StartTransferProject()
        {
            try
            {
                // A null conf skips this check; the lookup below also needs a non-null conf.
                if ((asyncComboConfSelectedItem != null) && (!System.IO.File.Exists(asyncComboConfSelectedItem.FilePath)))
                {
                    UpdateLogAsync(@"Warning! Source project missing: " + asyncComboConfSelectedItem.FilePath);
                    return;
                }

                 if (asyncCheckBoxCloneInOriginalStructureIsChecked == true)
                 {
                    UpdateLogAsync(@"Warning! Unable to clone inside original source folder. Please update the tool.");
                    return;
                 }

                // An existing but empty destination folder is accepted.
                string outputPath = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);
                if (System.IO.Directory.Exists(outputPath))
                {
                    DirectoryInfo existedFiles = new DirectoryInfo(outputPath);
                    if (existedFiles.GetFileSystemInfos().Length != 0)
                    {
                        UpdateLogAsync(@"Warning! Destination folder is not empty: " + existedFiles);
                        return;
                    }
                }

                // For a drive root, GetParent returns null, so this line throws and the outer
                // catch ends the clone with only a log entry.
                String parentFolderOfSourcePath = System.IO.Directory.GetParent(asyncTextBoxSelectSourcePathText).FullName.ToString();
                if (asyncCheckBoxCloneInOriginalStructureIsChecked == false)
                {
                    // Example, with '\' as Utils.PathSeparator: source C:\sdk rejects destination
                    // C:\sdk\out, because 'c:\sdk\out' contains 'c:\sdk\'. The appended separator
                    // lets a sibling such as C:\sdk2 pass.
                    if ((asyncTextBoxSelectSourcePathText.ToLower() == asyncTextBoxSelectDestPathText.ToLower()) ||
                        (asyncTextBoxSelectSourcePathText.ToLower() == parentFolderOfSourcePath.ToLower()) ||
                        ((asyncTextBoxSelectDestPathText.ToLower().Contains((asyncTextBoxSelectSourcePathText.TrimEnd(Utils.PathSeparatorChar) + Utils.PathSeparator).ToLower()))))
                    {
                        UpdateLogAsync(@"Clone process failed. Source and Destination paths are the same. Destination folder must be changed.");
                        return;
                    }
                }

                // appName comes from the app snapshot; confFind, keyIde, keyApp and both file
                // names come from the conf snapshot.
                if (asyncComboBoxSelectAppSelectedItem != "" && asyncComboConfSelectedItem != null)
                {
                    string appName = asyncComboAppSelectedItem.App;
                    string confFind = asyncComboConfSelectedItem.Conf;
                    string keyIde = asyncComboConfSelectedItem.IDE;
                    string keyApp = asyncComboConfSelectedItem.App;
                    string adjPathValue = asyncTextBoxSelectSourcePathText;
                    string origProjName = asyncComboConfSelectedItem.FileName;
                    string origOrigProjName = asyncComboConfSelectedItem.OriginalFileName;

                    // If any key is missing, no clone runs, and only the completion message below
                    // is logged.
                    if (this.AppConfDict.ContainsKey(appName))
                    {
                        if (this.AppConfDict[appName].ContainsKey(confFind))
                        {
                            if (this.AppConfDict[appName][confFind].ContainsKey(keyIde))
                            {
                                var confPathsSource = this.AppConfDict[appName][confFind][keyIde];

                                string confPath = "";
                                if (confPathsSource.Count != 0)
                                {
                                    // Several projects under one key are allowed, but only the
                                    // first is cloned, with a warning.
                                    if (confPathsSource.Count > 1)
                                    {
                                        UpdateLogAsync(@"Warning: Multiple projects on: " + appName + @"\" + confFind + @"\" + keyIde + "\n");
                                    }
                                    confPath = confPathsSource[0].FilePath;
                                }
                                else
                                {
                                    UpdateLogAsync(@"Warning: No projects on: " + appName + @"\" + confFind + @"\" + keyIde + "\n");
                                    return;
                                }

                                CloneProject(adjPathValue, confPath, asyncTextBoxSelectDestPathText,
                                    asyncAppNameTextBoxText, keyIde, keyApp, origProjName, origOrigProjName, asyncCheckBoxCloneInOriginalStructureIsChecked);
                            }
                        }

                    }

                    UpdateLogAsync("Cloning completed.\n");
                }

            }
            catch (Exception ex)
            {
                string log = Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                Utils.AppendLog(log);
            }
        }

        
        /// <summary>
        /// Common first stage of a clone. It deletes files matching '&lt;name&gt;.*' found in
        /// '&lt;destination&gt;\&lt;name&gt;', copies the project's folder to the same relative
        /// location beneath it, and logs the source and target as clickable links. It then runs the
        /// IAR or KDS rewrite chosen by key_ide, ignoring case. threadFolder is the source root and
        /// is used to work out that relative location.
        /// </summary>
        public void CloneProject(string threadFolder, string confSourcePath, string asyncTextBoxSelectDestPathText, string asyncAppNameTextBoxText, string key_ide, string key_app, string proj_file_name, string orig_proj_file_name, bool asyncCheckBoxCloneInOriginalStructureIsChecked)
        {
            bool force_replace = true;
            string outputPath = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);
            if ((outputPath != ""))
            {
                if (File.Exists(confSourcePath))
                {
                    // Remove pre-cloned apps
                    List<string> outputFiles = new List<string>();
                    // Existing files named after the new project are removed before the copy.
                    Utils.SearchFilesInDir(outputPath, ref outputFiles, asyncAppNameTextBoxText + ".*", false);
                    foreach (string s in outputFiles)
                    {
                        File.Delete(s);
                    }

                    if (File.Exists(confSourcePath))
                    {                        
                        string projDir = System.IO.Path.GetDirectoryName(confSourcePath);
                        string projectFile = System.IO.Path.GetFileNameWithoutExtension(confSourcePath);
                        string projectFileExt = System.IO.Path.GetFileName(confSourcePath);

                        string stepFolder = "";
                        // Example: source root C:\sdk and project folder
                        // C:\sdk\boards\b1\hello\iar give 'boards\b1\hello\iar', so the copy lands
                        // in <destination>\<name>\boards\b1\hello\iar. If the root is not part of
                        // the path, the copy goes straight into <destination>\<name>.
                        if (projDir.ToLower().Contains(threadFolder.ToLower()))
                        {
                            stepFolder = projDir.Substring(threadFolder.Length + 1);
                        }

                        string outLocation = System.IO.Path.Combine(outputPath, stepFolder);
                        // Clone-in-original copies straight into '<destination>\<name>', without
                        // the relative folders.
                        if (asyncCheckBoxCloneInOriginalStructureIsChecked == true)
                        {
                            outLocation = outputPath;
                        }

                        Utils.CopyFolder(projDir, outLocation, projectFile, force_replace, true);

                        List<LinkItem> links = new List<LinkItem>();
                        string stringMessage = "";
                        // The start time is written as month name, day, four-digit year, then
                        // zero-padded hours, minutes and seconds. Building it by hand keeps the
                        // month names in English whatever the current culture.
                        string[] months = {"January", "February", "March", "April", "May",
                             "June", "July", "August", "September", "October", "November",
                             "December"};
                        DateTime myDateTime = DateTime.Now;
                        stringMessage += months[myDateTime.Month - 1] + " ";
                        stringMessage += myDateTime.Day + " ";
                        stringMessage += myDateTime.Year.ToString("D4") + ", ";
                        stringMessage += myDateTime.Hour.ToString("D2") + ":";
                        stringMessage += myDateTime.Minute.ToString("D2") + ":";
                        stringMessage += myDateTime.Second.ToString("D2");
                        string date = stringMessage;
                        links.Add(new LinkItem(@"Start Cloning  ", ""));
                        links.Add(new LinkItem(@"  " + date + @".", ""));
                        links.Add(new LinkItem("\n  ", ""));

                        links.Add(new LinkItem(@"Source Folder: ", ""));
                        // The link text and target are the same path, so clicking it opens that
                        // folder.
                        links.Add(new LinkItem(projDir, projDir));
                        links.Add(new LinkItem("\n  ", ""));

                        links.Add(new LinkItem(@"Selected App : ", ""));
                        links.Add(new LinkItem(projectFileExt, ""));
                        links.Add(new LinkItem("\n  ", ""));

                        links.Add(new LinkItem(@"Clone to Path: ", ""));
                        links.Add(new LinkItem(outLocation, outLocation));
                        UpdateLogAsync(links);

                        // Any other key_ide value leaves just the copied folder, with no rewrite.
                        if (key_ide.ToLower() == "IAR".ToLower())
                        {
                            CloneProjectIAR(confSourcePath, asyncTextBoxSelectDestPathText,
                            asyncAppNameTextBoxText, key_ide, key_app, proj_file_name, orig_proj_file_name, asyncRadioButtonCopyFullProjIsChecked, asyncCheckBoxCloneInOriginalStructureIsChecked);
                        }
                        else
                        if (key_ide.ToLower() == "KDS".ToLower())
                        {
                            CloneProjectKDS(confSourcePath, asyncTextBoxSelectDestPathText,
                            asyncAppNameTextBoxText, key_ide, key_app, proj_file_name, orig_proj_file_name, asyncRadioButtonCopyFullProjIsChecked, asyncCheckBoxCloneInOriginalStructureIsChecked);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Second stage for .ewp projects, run after CloneProject has copied the folder.
        /// TreeNodeExReader parses the source .ewp, and the node methods CopyOnlyEwpFiles,
        /// ReplaceInEwp and CloneOnlyEwpProject run in that order. The copied .ewp and the .ewd
        /// beside the source project are then rewritten from each node's Value to its NewValue. A
        /// final pass rewrites $WS_DIR$ paths in the copied .eww and renames the .eww, .ewp and
        /// .ewd to the new name.
        /// </summary>
        public void CloneProjectIAR(string confSourcePath, string asyncTextBoxSelectDestPathText, string asyncAppNameTextBoxText, string key_ide, string key_app, string proj_file_name, string orig_proj_file_name, bool asyncRadioButtonCopyFullProjIsChecked, bool asyncCheckBoxCloneInOriginalStructureIsChecked)
        {
            bool force_replace = true;
            string outputPath = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);

            // IAR 
            if ((outputPath != ""))
            {
                if (File.Exists(confSourcePath))
                {
                    // With no root node, the rewrite is skipped, but the rename pass below still
                    // runs.
                    TreeNodeExReader tNode = new TreeNodeExReader(confSourcePath, XmlType.IAR);
                    if (tNode.Node != null)
                    {
                        string projDir = System.IO.Path.GetDirectoryName(confSourcePath);
                        string projectFileExt = System.IO.Path.GetFileName(confSourcePath);
                        // destinationProject is '<destination>\<name>'. destinationProjectCommon
                        // is the copied project folder, and destinationEwpFile is the copied .ewp
                        // under its original file name.
                        string destinationProject = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);
                        string adjPathValue = asyncTextBoxSelectSourcePathText;
                        string stepFolder = "";
                        if (projDir.ToLower().Contains(adjPathValue.ToLower()))
                        {
                            stepFolder = projDir.Substring(adjPathValue.Length + 1);
                        }

                        string destinationStepProject = System.IO.Path.Combine(outputPath, stepFolder);
                        if (asyncCheckBoxCloneInOriginalStructureIsChecked == true)
                        {
                            destinationStepProject = outputPath;
                        }
                        string destinationProjectCommon = destinationStepProject;
                        destinationStepProject = System.IO.Path.Combine(destinationStepProject, projectFileExt);
                        string destinationEwpFile = destinationStepProject;
                        string protocolName = ProtocolName;
                        string outputMessage = "";

                        List<string> selectedThreads = new List<string>();
                        List<string> selectedThreadsDest = new List<string>();
                        List<string> ValidFilterAllow = new List<string>();
                        // For app-only copies, ignore-type entries of CopyRootFilterNodes and
                        // CopyExtFilterNodes are passed on, lowercased with '_' written as '+'. A
                        // full-project copy passes both lists empty.
                        if (asyncRadioButtonCopyFullProjIsChecked == false)
                        {
                            if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                            {
                                foreach (var filter in ApplicationSettings.StackNode.CopyRootFilterNodes)
                                {
                                    if (filter.Type.ToLower() == "ignore".ToLower())
                                    {
                                        ValidFilterAllow.Add(filter.Name.Replace("_", "+").ToLower());
                                    }
                                }
                            }
                        }
                        List<string> ValidFilterIgnoreString = new List<string>();
                        if (asyncRadioButtonCopyFullProjIsChecked == false)
                        {
                            if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                            {
                                foreach (var filter in ApplicationSettings.StackNode.CopyExtFilterNodes)
                                {
                                    if (filter.Type.ToLower() == "ignore".ToLower())
                                    {
                                        ValidFilterIgnoreString.Add(filter.Name.Replace("_", "+").ToLower());
                                    }
                                }
                            }
                        }
                        // These three calls run in this order. selectedThreads and
                        // selectedThreadsDest are passed by ref to the first and then handed to
                        // the second.
                        tNode.Node.CopyOnlyEwpFiles(adjPathValue, projDir, destinationProject, protocolName, force_replace, ref selectedThreads, ref selectedThreadsDest, ValidFilterAllow, ValidFilterIgnoreString, asyncCheckBoxCloneInOriginalStructureIsChecked);
                        outputMessage += tNode.Node.ReplaceInEwp(confSourcePath, destinationEwpFile, selectedThreads, selectedThreadsDest);
                        tNode.Node.CloneOnlyEwpProject(adjPathValue, projDir, destinationProjectCommon, destinationProject, protocolName, force_replace);

                        UpdateLogAsync(outputMessage, ShowDebugLog);

                        List<TreeNodeEx> tNodeList = new List<TreeNodeEx>();
                        // GetAllNodes(true) supplies the Value/NewValue pairs for the text
                        // replacement below.
                        tNodeList = tNode.Node.GetAllNodes(true);

                        // Two passes over the copied .ewp text: every node with SecondWave false
                        // first, then those with it true, so second-wave values are matched
                        // against text the first pass already changed. Each node also rewrites its
                        // Value in the other separator style. Example, with '\' as
                        // Utils.PathSeparator: Value 'src\a.c' and NewValue 'x\src\a.c' rewrite
                        // 'src\a.c', and also rewrite 'src/a.c' to 'x/src/a.c'.
                        string output2 = Utils.LoadFile(destinationEwpFile);
                        foreach (TreeNodeEx tn in tNodeList)
                        {
                            if (tn.SecondWave == false)
                            {
                                output2 = output2.Replace(tn.Value, tn.NewValue);
                                if (tn.Value.Contains("/"))
                                {
                                    output2 = output2.Replace(tn.Value.Replace(Utils.PathSeparator, "/"), tn.NewValue.Replace(Utils.PathSeparator, "/"));
                                }
                                else
                                {
                                    output2 = output2.Replace(tn.Value.Replace("/", Utils.PathSeparator), tn.NewValue.Replace("/", Utils.PathSeparator));
                                }
                            }
                        }
                        foreach (TreeNodeEx tn in tNodeList)
                        {
                            if (tn.SecondWave == true)
                            {
                                output2 = output2.Replace(tn.Value, tn.NewValue);
                                if (tn.Value.Contains("/"))
                                {
                                    output2 = output2.Replace(tn.Value.Replace(Utils.PathSeparator, "/"), tn.NewValue.Replace(Utils.PathSeparator, "/"));
                                }
                                else
                                {
                                    output2 = output2.Replace(tn.Value.Replace("/", Utils.PathSeparator), tn.NewValue.Replace("/", Utils.PathSeparator));
                                }
                            }
                        }
                        

                        // The copied .ewp still has the source file name at this point; the rename
                        // happens in the pass below.
                        Utils.SaveFile(destinationEwpFile, output2, false);

                        string projectName = Path.GetFileNameWithoutExtension(confSourcePath);
                        string fileName = ".ewd";
                        string appPath = System.IO.Path.GetDirectoryName(confSourcePath);
                        // The .ewd path is built from the source project's folder, not the
                        // destination, and that file is read and written in place with the same
                        // two passes.
                        string EwdPath = System.IO.Path.Combine(appPath, projectName + fileName);

                        string output3 = Utils.LoadFile(EwdPath);
                        foreach (TreeNodeEx tn in tNodeList)
                        {
                            if (tn.SecondWave == false)

                            {
                                output3 = output3.Replace(tn.Value, tn.NewValue);
                                if (tn.Value.Contains("/"))
                                {
                                    output3 = output3.Replace(tn.Value.Replace(Utils.PathSeparator, "/"), tn.NewValue.Replace(Utils.PathSeparator, "/"));
                                }
                                else
                                {
                                    output3 = output3.Replace(tn.Value.Replace("/", Utils.PathSeparator), tn.NewValue.Replace("/", Utils.PathSeparator));
                                }
                            }
                        }
                        foreach (TreeNodeEx tn in tNodeList)
                        {
                            if (tn.SecondWave == true)
                            {
                                output3 = output3.Replace(tn.Value, tn.NewValue);
                                if (tn.Value.Contains("/"))
                                {
                                    output3 = output3.Replace(tn.Value.Replace(Utils.PathSeparator, "/"), tn.NewValue.Replace(Utils.PathSeparator, "/"));
                                }
                                else
                                {
                                    output3 = output3.Replace(tn.Value.Replace("/", Utils.PathSeparator), tn.NewValue.Replace("/", Utils.PathSeparator));
                                }
                            }
                        }

                        Utils.SaveFile(EwdPath, output3, false);

                    }
                }
            }

            // Rename pass over '<destination>\<name>\<project path relative to source root>'. It
            // runs even when no root node was found above.
            string outputPath1 = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);

            List<string> outputFiles = new List<string>();
            string projDir1 = "";
            string adjPathValue1 = asyncTextBoxSelectSourcePathText;
            string confSourceDir1 = System.IO.Path.GetDirectoryName(confSourcePath);
            
            // Same relative-folder computation as in CloneProject, repeated so this pass finds the
            // copied project folder.
            if (confSourceDir1.ToLower().Contains(adjPathValue1.ToLower()))
            {
                projDir1 = confSourceDir1.Substring(adjPathValue1.Length + 1);
            }

            string appDestinationPath1 = System.IO.Path.Combine(outputPath1, projDir1);
            Utils.SearchFilesInDir(appDestinationPath1, ref outputFiles, "*.*", false);
            foreach (string s in outputFiles)
            {
                string fileNameNew = asyncAppNameTextBoxText;
                string fileNameOld = System.IO.Path.GetFileNameWithoutExtension(s);
                string fileExt = System.IO.Path.GetExtension(s);
                // The target keeps the extension: '<name><ext>' in the same folder.
                string newFileFullPath = System.IO.Path.Combine(appDestinationPath1, fileNameNew + fileExt);
                // Only files whose base name occurs inside the source project path are touched,
                // for example 'hello.eww' for ...\hello\iar\hello.ewp.
                if (confSourcePath.ToLower().Contains(fileNameOld.ToLower()))
                {
                    string projDir = System.IO.Path.GetDirectoryName(confSourcePath);
                    string projectFile = System.IO.Path.GetFileNameWithoutExtension(confSourcePath);
                    string destinationProject = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);
                    string adjPathValue = asyncTextBoxSelectSourcePathText;
                    string protocolName = ProtocolName;

                    // For a .eww, the old base name is replaced throughout the text. Then every
                    // node value under '$WS_DIR$/' that is path-like and does not mention '<old
                    // name>.ewp' is re-based.
                    if (fileExt.ToLower() == ".eww")
                    {
                        string editedContent = Utils.LoadFile(s);
                        editedContent = editedContent.Replace(fileNameOld, fileNameNew);

                        TreeNodeExReader tNode = new TreeNodeExReader(s, XmlType.IAR);
                        if (tNode.Node != null)
                        {
                            string stepFolder = "";
                            if (projDir.ToLower().Contains(adjPathValue.ToLower()))
                            {
                                stepFolder = projDir.Substring(adjPathValue.Length + 1);
                            }

                            string destinationStepProject = System.IO.Path.Combine(outputPath, stepFolder);
                            // The .eww's own tree runs CloneOnlyEwpProject and Replace(projDir,
                            // destinationProject) before its nodes are listed with
                            // GetAllNodes(false).
                            tNode.Node.CloneOnlyEwpProject(adjPathValue, projDir, destinationStepProject, destinationProject, protocolName, force_replace);
                            tNode.Node.Replace(projDir, destinationProject);
                        
                            List<TreeNodeEx> tNodeList = new List<TreeNodeEx>();
                            tNodeList = tNode.Node.GetAllNodes(false);

                            foreach (TreeNodeEx tn in tNodeList)
                            {
                                if (tn.Value != null)
                                {
                                    if ((tn.Value.Contains("/") || tn.Value.Contains(Utils.PathSeparator)) && (!tn.Value.ToLower().Contains(fileNameOld.ToLower() + ".ewp")))
                                    {
                                        bool allowFilter = false;
                                        string findString = "$WS_DIR$/";
                                        if (tn.Value.ToLower().Contains("$WS_DIR$/".ToLower()))
                                        {
                                            findString = "$WS_DIR$/";
                                            allowFilter = true;
                                        }

                                        if (allowFilter == true)
                                        {                                        
                                            // The '$WS_DIR$'-relative value is resolved with
                                            // Utils.GetRelativePath against the source project
                                            // folder. The parent of the source root is then
                                            // replaced by '$_' + ProtocolName + '_$' plus a
                                            // separator, and doubled separators are collapsed.
                                            // Example, with '\' as separator: ProtocolName 'P',
                                            // source root C:\w\sdk and path C:\w\sdk\boards\x.c
                                            // give '$_P_$\sdk\boards\x.c'.
                                            string relativePath = tn.Value.Replace(findString, "").Replace("/", Utils.PathSeparator);
                                            string fullFilePath = Utils.GetRelativePath(relativePath, projDir);
                                            string stringParent = System.IO.Directory.GetParent(adjPathValue).FullName.ToString();
                                            string editedContent2 = fullFilePath.Replace(stringParent, "$_" + protocolName + "_$" + Utils.PathSeparator).Replace(Utils.PathSeparator + Utils.PathSeparator, Utils.PathSeparator);
                                            // A result that still contains a drive colon, or that
                                            // already contains '$', is used as it is. Any other
                                            // result is prefixed with '$WS_DIR$/'.
                                            if (editedContent2.Contains(":"))
                                            {
                                                editedContent = editedContent.Replace(tn.Value, editedContent2);
                                            }
                                            else
                                            if (!editedContent2.Contains("$"))
                                            {
                                                editedContent = editedContent.Replace(tn.Value, "$WS_DIR$/" + editedContent2);
                                            }
                                            else
                                            {
                                                editedContent = editedContent.Replace(tn.Value, editedContent2);
                                            }
                                        }
                                    }
                                }
                            }
                        
                            // The edited workspace text is written back before the file is renamed
                            // below.
                            Utils.SaveFile(s, editedContent, false);
                        }
                    }

                    // Only the .eww, .ewp and .ewd named exactly after the source project are
                    // moved to '<name><ext>', for example hello.ewp to MyProj.ewp. The extension
                    // is compared case-sensitively.
                    if (fileNameOld.ToLower() == projectFile.ToLower())
                    {
                        if ((fileExt == ".eww") || (fileExt == ".ewp") || (fileExt == ".ewd"))
                        {                        
                            Utils.MoveFile(s, newFileFullPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Second stage for .project projects. It needs a .cproject beside the .project. Both are
        /// parsed, their node methods run in a fixed order sharing the thread lists, and both
        /// copied files get the two-pass Value→NewValue replacement from the combined nodes of both
        /// trees. UpdateLaunchFiles then handles the .launch files. Unless the new name equals
        /// key_app, the files in the copied project folder are renamed and their contents patched
        /// from the old project names to the new one.
        /// </summary>
        public void CloneProjectKDS(string confSourcePath_Project, string asyncTextBoxSelectDestPathText, string asyncAppNameTextBoxText, string key_ide, string key_app, string proj_file_name, string orig_proj_file_name, bool asyncRadioButtonCopyFullProjIsChecked, bool asyncCheckBoxCloneInOriginalStructureIsChecked)
        {
            bool force_replace = true;

            string outputPath = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);
            // Without a .cproject, the parse-and-rewrite stage is skipped, but the rename passes
            // below still run.
            string confSourcePath_Cproject = System.IO.Path.GetDirectoryName(confSourcePath_Project);

            confSourcePath_Cproject = System.IO.Path.Combine(confSourcePath_Cproject, ".cproject");

            if ((outputPath != "") && (File.Exists(confSourcePath_Project)) && (File.Exists(confSourcePath_Cproject)))
            {
                TreeNodeExReader tNode_Project = new TreeNodeExReader(confSourcePath_Project, XmlType.KDS);
                TreeNodeExReader tNode_Cproject = new TreeNodeExReader(confSourcePath_Cproject, XmlType.KDS);
                if ((tNode_Project.Node != null) && (tNode_Cproject.Node != null))
                {
                    string projDir = System.IO.Path.GetDirectoryName(confSourcePath_Project);
                    string projectFileExt = System.IO.Path.GetFileName(confSourcePath_Project);
                    string destinationProject = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);
                    string adjPathValue = asyncTextBoxSelectSourcePathText;
                    string stepFolder = "";
                    if (projDir.ToLower().Contains(adjPathValue.ToLower()))
                    {
                        stepFolder = projDir.Substring(adjPathValue.Length + 1);
                    }
                    string destinationStepProject = System.IO.Path.Combine(outputPath, stepFolder);

                    string destinationStepProject1 = System.IO.Path.Combine(destinationStepProject, projectFileExt);
                    string destinationEwpFile = destinationStepProject1;
                    string protocolName = ProtocolName;


                    // destinationEwpFile is the copied .project, and
                    // destinationProject_cprojectFile is the copied .cproject beside it.
                    string destinationProject_Destination = System.IO.Path.GetDirectoryName(destinationStepProject1);
                    string destinationProject_cprojectFile = System.IO.Path.Combine(destinationProject_Destination, ".cproject");
                    string outputMessage = "";

                    List<string> selectedThreads = new List<string>();
                    List<string> selectedThreadsDest = new List<string>();
                    List<string> ValidFilterAllow = new List<string>();
                    if (asyncRadioButtonCopyFullProjIsChecked == false)
                    {
                        if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                        {
                            foreach (var filter in ApplicationSettings.StackNode.CopyRootFilterNodes)
                            {
                                if (filter.Type.ToLower() == "ignore".ToLower())
                                {
                                    ValidFilterAllow.Add(filter.Name.Replace("_", "+").ToLower());
                                }
                            }
                        }
                    }
                    List<string> ValidFilterIgnoreString = new List<string>();
                    if (asyncRadioButtonCopyFullProjIsChecked == false)
                    {
                        if ((ApplicationSettings != null) && (ApplicationSettings.StackNode != null))
                        {
                            foreach(var filter in ApplicationSettings.StackNode.CopyExtFilterNodes)
                            {
                                if (filter.Type.ToLower() == "ignore".ToLower())
                                {
                                    ValidFilterIgnoreString.Add(filter.Name.Replace("_","+").ToLower());
                                }
                            }
                        }
                    }

                    // In each pair, the .cproject call runs before the matching .project call.
                    // Both receive destinationStepProject, the copied project folder, as their
                    // target.
                    tNode_Cproject.Node.CopyOnlyKDS_CprojectFiles(adjPathValue, projDir, destinationStepProject, protocolName, force_replace, ref selectedThreads, ref selectedThreadsDest, ValidFilterAllow, ValidFilterIgnoreString, asyncCheckBoxCloneInOriginalStructureIsChecked);
                    tNode_Project.Node.CopyOnlyKDS_ProjectFiles(adjPathValue, projDir, destinationStepProject, protocolName, force_replace, ref selectedThreads, ref selectedThreadsDest, ValidFilterAllow, ValidFilterIgnoreString, asyncCheckBoxCloneInOriginalStructureIsChecked);

                    outputMessage += tNode_Project.Node.ReplaceInKDS_Project(confSourcePath_Project, destinationEwpFile, selectedThreads, selectedThreadsDest);
                    outputMessage += tNode_Cproject.Node.ReplaceInKDS_Cproject(confSourcePath_Cproject, destinationProject_cprojectFile, selectedThreads, selectedThreadsDest);

                    tNode_Project.Node.CloneOnlyKDS_Project(adjPathValue, projDir, destinationStepProject, projDir, destinationProject, protocolName, force_replace);
                    tNode_Cproject.Node.CloneOnlyKDS_Cproject(adjPathValue, projDir, destinationStepProject, projDir, destinationProject, protocolName, force_replace);
                    UpdateLogAsync(outputMessage, ShowDebugLog);

                    List<TreeNodeEx> tNodeList = new List<TreeNodeEx>();
                    tNodeList = tNode_Project.Node.GetAllNodes(true);
                    List<TreeNodeEx> tNodeList2 = new List<TreeNodeEx>();
                    tNodeList2 = tNode_Cproject.Node.GetAllNodes(true);

                    List<TreeNodeEx> tNodeListFull = new List<TreeNodeEx>();
                    tNodeListFull.AddRange(tNodeList);
                    tNodeListFull.AddRange(tNodeList2);
                    // The combined node list lets a path rewritten in one file be rewritten the
                    // same way in the other.
                    ReplaceStringsInFile(destinationEwpFile, tNodeListFull);
                    ReplaceStringsInFile(destinationProject_cprojectFile, tNodeListFull);
                    // UpdateLaunchFiles renames and patches the .launch files in the copied
                    // project folder.
                    UpdateLaunchFiles(destinationStepProject, asyncAppNameTextBoxText);
                }
            }

            string outputPath1 = System.IO.Path.Combine(asyncTextBoxSelectDestPathText, asyncAppNameTextBoxText);

            List<string> outputFiles = new List<string>();
            string projDir1 = "";
            string adjPathValue1 = asyncTextBoxSelectSourcePathText;
            string confSourceDir1 = System.IO.Path.GetDirectoryName(confSourcePath_Project);

            if (confSourceDir1.ToLower().Contains(adjPathValue1.ToLower()))
            {
                projDir1 = confSourceDir1.Substring(adjPathValue1.Length + 1);
            }

            string appDestinationPath = System.IO.Path.Combine(outputPath1, projDir1);
            Utils.SearchFilesInDir(appDestinationPath, ref outputFiles, "*.*", false);
            foreach (string s in outputFiles)
            {
                string fileNamePath = s;
                string fileName = System.IO.Path.GetFileName(s);
                // Rename pass that skips .project and .cproject. It tries orig_proj_file_name (the
                // launch-derived name) first, then proj_file_name (the stripped name), each
                // searched for in the lowercased file name. With no match, the file is moved to
                // the part of its name before the first space. Example: orig 'hello_b1', file
                // 'hello_b1.ld', new name 'MyProj' gives 'MyProj.ld'; 'notes.txt' keeps its name.
                if ((fileName.ToLower() != ".cproject".ToLower()) && (fileName.ToLower() != ".project".ToLower()))
                {
                    // Nothing is renamed or patched when the new name equals key_app from the conf
                    // snapshot.
                    if (asyncAppNameTextBoxText != key_app)
                    {

                        string newFile = "";
                        int index = fileName.ToLower().IndexOf(orig_proj_file_name);
                        if (index >= 0)
                        {
                            newFile = fileName.Substring(0, index) + asyncAppNameTextBoxText + fileName.Substring(index + orig_proj_file_name.Length);
                            fileNamePath = System.IO.Path.Combine(appDestinationPath, newFile);
                            Utils.MoveFile(s, fileNamePath);
                        }
                        else
                        {
                            index = fileName.ToLower().IndexOf(proj_file_name);
                            if (index >= 0)
                            {
                                newFile = fileName.Substring(0, index) + asyncAppNameTextBoxText + fileName.Substring(index + proj_file_name.Length);
                            }
                            else
                            {
                                newFile = fileName.Split(' ')[0];
                            }
                            fileNamePath = System.IO.Path.Combine(appDestinationPath, newFile);
                            Utils.MoveFile(s, fileNamePath);
                        }
                    }
                }
            }

            // Content pass over the folder's files after renaming. Either old name is replaced
            // only where it is bounded: after '/' or '\' and before '.', as element text between
            // '>' and '<', or inside quotes. Example: '/hello_b1.elf' becomes '/MyProj.elf'.
            outputFiles = new List<string>();
            Utils.SearchFilesInDir(appDestinationPath, ref outputFiles, "*.*", false);
            foreach (string s in outputFiles)
            {
                if (asyncAppNameTextBoxText != key_app)
                {
                    var editedContent = Utils.LoadFile(s);
                    string editedContentOrig = editedContent;

                    editedContent = editedContent.Replace("\"/" + orig_proj_file_name + ".", "\"/" + asyncAppNameTextBoxText + ".");
                    editedContent = editedContent.Replace("\"\\" + orig_proj_file_name + ".", "\"\\" + asyncAppNameTextBoxText + ".");
                    editedContent = editedContent.Replace("/" + orig_proj_file_name + ".", "/" + asyncAppNameTextBoxText + ".");
                    editedContent = editedContent.Replace("\\" + orig_proj_file_name + ".", "\\" + asyncAppNameTextBoxText + ".");

                    editedContent = editedContent.Replace("\"/" + proj_file_name + ".", "\"/" + asyncAppNameTextBoxText + ".");
                    editedContent = editedContent.Replace("\"\\" + proj_file_name + ".", "\"\\" + asyncAppNameTextBoxText + ".");
                    editedContent = editedContent.Replace("/" + proj_file_name + ".", "/" + asyncAppNameTextBoxText + ".");
                    editedContent = editedContent.Replace("\\" + proj_file_name + ".", "\\" + asyncAppNameTextBoxText + ".");

                    editedContent = editedContent.Replace(">" + orig_proj_file_name + "<", ">" + asyncAppNameTextBoxText + "<");
                    editedContent = editedContent.Replace(">" + proj_file_name + "<", ">" + asyncAppNameTextBoxText + "<");

                    editedContent = editedContent.Replace("/" + orig_proj_file_name + "\"", "/" + asyncAppNameTextBoxText + "\"");
                    editedContent = editedContent.Replace("\\" + proj_file_name + "\"", "\\" + asyncAppNameTextBoxText + "\"");

                    editedContent = editedContent.Replace("\"" + orig_proj_file_name + "\"", "\"" + asyncAppNameTextBoxText + "\"");
                    editedContent = editedContent.Replace("\"" + proj_file_name + "\"", "\"" + asyncAppNameTextBoxText + "\"");

                    // Unchanged files are not rewritten.
                    if (editedContentOrig != editedContent)
                    {
                        Utils.SaveFile(s, editedContent, false);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same two-pass replacement as CloneProjectIAR to one file: every node with
        /// SecondWave false, then every node with it true, each in both separator styles. The file
        /// is always saved, even when nothing changed.
        /// </summary>
        public void ReplaceStringsInFile(string filePath, List<TreeNodeEx> nodes)
        {
            string editedContent = Utils.LoadFile(filePath);            
            foreach (TreeNodeEx tn in nodes)
            {
                if (tn.SecondWave == false)
                {
                    editedContent = editedContent.Replace(tn.Value, tn.NewValue);
                    if (tn.Value.Contains("/"))
                    {
                        editedContent = editedContent.Replace(tn.Value.Replace(Utils.PathSeparator, "/"), tn.NewValue.Replace(Utils.PathSeparator, "/"));
                    }
                    else
                    {
                        editedContent = editedContent.Replace(tn.Value.Replace("/", Utils.PathSeparator), tn.NewValue.Replace("/", Utils.PathSeparator));
                    }
                }
            }
            foreach (TreeNodeEx tn in nodes)
            {
                if (tn.SecondWave == true)
                {
                    editedContent = editedContent.Replace(tn.Value, tn.NewValue);
                    if (tn.Value.Contains("/"))
                    {
                        editedContent = editedContent.Replace(tn.Value.Replace(Utils.PathSeparator, "/"), tn.NewValue.Replace(Utils.PathSeparator, "/"));
                    }
                    else
                    {
                        editedContent = editedContent.Replace(tn.Value.Replace("/", Utils.PathSeparator), tn.NewValue.Replace("/", Utils.PathSeparator));
                    }
                }
            }
            Utils.SaveFile(filePath, editedContent, false);            
        }
   
        }
    }
