/*
 * Static helpers for a Windows Forms tool that works with files, folders, the registry and a small
 * per-user settings file. The text helpers blank out comments but keep the string the same length,
 * so a parallel per-character int array stays aligned with it; RemoveMultiLineComments marks spans
 * in both through the two ReplaceWith overloads. The file helpers search, copy, move and delete
 * folder trees. SaveFile and LoadFile underlie the key:value settings file under the user's
 * application data folder, and AppendLog writes a separate log file. The recursive registry
 * searches read under HKEY_LOCAL_MACHINE and walk subkeys depth-first, joining key paths with the
 * same separator fields used for file paths. Many methods catch exceptions and return "" or do
 * nothing, so a failure usually shows up only as an empty result.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Text;

namespace GenericProjectCloner
{
    //Class to perform basic tasks on files and manage setup files
    public class Utils
    {
        /// <summary>
        /// Holds the platform directory separator ('\' on Windows). The class uses it both for file
        /// paths and to join registry key paths, and Replace swaps it for '\n' around its regex
        /// call.
        /// </summary>
        public static char PathSeparatorChar = Path.DirectorySeparatorChar;
        /// <summary>
        /// String form of the separator, used for concatenation, for collapsing doubled separators
        /// and in string Replace calls.
        /// </summary>
        public static string PathSeparator = Path.DirectorySeparatorChar.ToString();

        /// <summary>
        /// Blanks every line whose first non-blank characters are "//" but keeps the line itself,
        /// so the line count stays the same. Each input line, kept or blanked, is followed by
        /// "\r\n", and a kept line retains any '\r' it already had. Null input is returned
        /// unchanged.
        /// </summary>
        public static string RemoveOneLineComments(string text)
        {
            if (text != null)
            {
                string new_text = "";
                string[] lines = text.Split('\n');
                foreach(string line in lines)
                {
                    // The test runs on a stripped copy. RemoveBlanks drops spaces, tabs, '\r', the
                    // path separator and both quote kinds, so "  \t// x" and "\"//x" both count as
                    // comment lines, while the unstripped line is what gets kept.
                    string check = line;
                    RemoveBlanks(ref check);
                    if(check.Length >=2 && check.Substring(0, 2) == "//")
                    {
                        new_text += "\r\n";
                    }
                    else
                    {
                        new_text += line + "\r\n";
                    }

                }

                return new_text;
            }

            return text;
        }

        public static void RemoveMultiLineComments(
            ref string text,
            ref int [] data,
            int type,
            string start,
            string end,
            string ignore,
            bool multiline)
        {
            if (text != null)
            {
                string new_text = text;
                int i1 = 0, i2 = 0;
                string str = "";
                // The loop ends once either marker is gone from the text or an IndexOf call
                // returns -1. Blanking removes the markers it covers, which eventually lets the
                // Contains checks turn false.
                while (new_text.Contains(start) &&
                        new_text.Contains(end) &&
                        i1 != -1 && i2 != -1)
                {
                    i1 = new_text.IndexOf(start, i1);
                    if(i1 != -1)
                    {
                        i2 = new_text.IndexOf(end, i1 + start.Length);
                    }
                    else
                    {
                        i2 = -1;
                    }

                    if (i1 != -1 && i2 != -1 && i1 < i2)
                    {
                        // str runs from the start marker up to, but not including, the end marker,
                        // and it is used only to test for a line break.
                        str = new_text.Substring(i1, i2 - i1);
                        if (multiline || !str.Contains("\n"))
                        {
                            // The text range includes the end marker (i2 + end.Length), while the
                            // data range stops at i2, so the end marker's own positions keep their
                            // earlier data value.
                            Utils.ReplaceWith(ref new_text, i1, i2 + end.Length, " ");
                            Utils.ReplaceWith(ref data, i1, i2, type);
                        }
                    }

                    if (i2 != -1)
                    {
                        // The next search resumes at the end marker's position, so a multi-line
                        // span left unblanked is stepped over rather than retried from the same
                        // start.
                        i1 = i2;
                    }
                }

                text = new_text;
            }
        }

        /// <summary>
        /// Returns count spaces; a zero or negative count gives an empty string.
        /// </summary>
        public static string GetSpaces(int count)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                builder.Append(" ");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Concatenates text count times, so (3, "ab") gives "ababab"; a count of zero or less
        /// gives "".
        /// </summary>
        public static string GetText(int count, string text)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                builder.Append(text);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Overwrites the range from index1 up to index2 with one space per character but keeps
        /// each '\n', so the string length and its line breaks are unchanged; a '\r' inside the
        /// range becomes a space. Example: "ab\ncd" with (1, 4) becomes "a \n d".
        /// </summary>
        public static void ReplaceWith(ref string text, int index1, int index2, string with)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(text.Substring(0, index1));
            string to_replace = text.Substring(index1, index2 - index1);
            string[] lines = to_replace.Split('\n');
            // Every piece except the last was followed by a '\n' in the original, so the newline
            // is written back after its spaces; the last piece has none.
            for (int i = 0; i < lines.Length - 1; i++)
            {
                builder.Append(Utils.GetSpaces(lines[i].Length) + "\n");
            }

            if (lines.Length > 0)
            {
                builder.Append(Utils.GetSpaces(lines[lines.Length - 1].Length));
            }

            builder.Append(text.Substring(index2, text.Length - index2));
            text = builder.ToString();
        }

        /// <summary>
        /// Sets data[index1] through data[index2 - 1] to with. An empty or reversed range changes
        /// nothing, and an index past the array end throws.
        /// </summary>
        public static void ReplaceWith(ref int[] data, int index1, int index2, int with)
        {
            for (int i = index1; i < index2; i++)
            {
                data[i] = with;
            }
        }

        /// <summary>
        /// Deletes every occurrence of filter. An empty filter passes the Contains check, and
        /// String.Replace then throws on the empty search string.
        /// </summary>
        public static void Remove(ref string text, string filter)
        {
            if (text.Contains(filter))
            {
                text = text.Replace(filter, "");
            }
        }

        /// <summary>
        /// Strips spaces, tabs, '\r', the path separator and both quote characters from anywhere in
        /// the string, not only its ends. The result serves as a loose normalised form for
        /// comparisons, as in RemoveOneLineComments.
        /// </summary>
        public static void RemoveBlanks(ref string text)
        {
            Remove(ref text, " ");
            Remove(ref text, "\t");
            Remove(ref text, "\r");
            Remove(ref text, Utils.PathSeparator);
            Remove(ref text, "\"");
            Remove(ref text, "'");
        }

        /// <summary>
        /// Walks backwards from index and returns the first position holding target, or 0 if it
        /// reaches the start without a match; null text or an index outside the text gives -1.
        /// Example: ("ab\ncd", 4, '\n') returns 2, and ("abcd", 3, '\n') returns 0.
        /// </summary>
        public static int IndexBefore(string text, int index, char target)
        {
            if (text != null)
            {
                for (; index >= 0 && index < text.Length; index--)
                {
                    if (text[index] == target || index == 0)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first occurrence of key at or after index that stands as a whole word,
        /// bounded on both sides by whitespace or the text edges, stepping one character past each
        /// rejected hit. Example: key "at" in "cat at" is found at 1, rejected because 'c' precedes
        /// it, then accepted at 4.
        /// </summary>
        public static int IndexOf(string text, string key, int index)
        {
            while (index != -1)
            {
                index = text.IndexOf(key, index);
                // When String.IndexOf returns -1, IsValidKey is false and index stays -1, which
                // ends the loop with -1.
                if (IsValidKey(text, key, index))
                {
                    return index;
                }
                else if(index != -1)
                {
                    index++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only space, tab, '\n' and '\r' count as boundaries, so punctuation next to the key, as
        /// in "key;" or "(key", makes the hit invalid. Null or empty text or key, and an
        /// out-of-range index, all give false.
        /// </summary>
        public static bool IsValidKey(string text, string key, int index)
        {
            if (text != null && text != "" &&
                key != null && key != "" &&
                index >= 0 && index < text.Length)
            {
                int index_before = index-1;
                int index_after = index+key.Length;
                if((index_before < 0 || text[index_before] == ' ' || text[index_before] == '\t' || text[index_before] == '\n' || text[index_before] == '\r') &&
                    (index_after>=text.Length || text[index_after] == ' ' || text[index_after] == '\t' || text[index_after] == '\n' || text[index_after] == '\r'))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the number of pieces after splitting on filter, which is one more than the
        /// number of occurrences: "a,b,c" with ',' gives 3, and text without the character gives 1.
        /// When end - start is zero or negative, the whole text is used instead of a substring.
        /// </summary>
        public static int Count(string text, int start, int end, char filter)
        {
            int count = 0;
            string sub_text = text;
            if (end - start > 0)
            {
                sub_text = text.Substring(start, end - start);
            }
            string[] split = sub_text.Split(filter);
            count = split.Length;
            return count;
        }

        /// <summary>
        /// split is a regular expression pattern, so characters such as '.', '|' or '\' keep their
        /// regex meaning.
        /// </summary>
        public static string [] Split(string text, string split)
        {
            string [] splitted_text = Regex.Split(text, split);
            return splitted_text;
        }

        /// <summary>
        /// Counts non-overlapping occurrences of filter from the length lost when all of them are
        /// removed: "aXXbXX" with "XX" loses 4 characters, giving 4 / 2 = 2. As in the char
        /// overload, a non-positive range means the whole text.
        /// </summary>
        public static int Count(string text, int start, int end, string filter)
        {
            int count = 0;
            string sub_text = text;
            if (end - start > 0)
            {
                sub_text = text.Substring(start, end - start);
            }
            int sub_length = sub_text.Length;
            sub_text = sub_text.Replace(filter, "");
            count = (sub_length - sub_text.Length) / filter.Length;
            return count;
        }

        /// <summary>
        /// Returns the part before the first separator with '\r' removed. When separator does not
        /// occur, it returns the whole text untouched, including any '\r'.
        /// </summary>
        public static string GetFirstItem(string text, string separator)
        {

            if (text.Contains(separator))
            {
                int index = 0;
                index = text.IndexOf(separator);
                if (index != -1)
                {
                    return text.Substring(0, index).Replace("\r", "");
                }
            }
            return text;
        }

        /// <summary>
        /// Narrows to the first line, then its first space-separated word, then the part before any
        /// colon: "name: value\nrest" becomes "name: value", then "name:", then "name".
        /// </summary>
        public static string GetFirstItem(string text)
        {
            text = GetFirstItem(text, "\n");
            text = GetFirstItem(text, " ");
            text = GetFirstItem(text, ":");
            return text;
        }

        /// <summary>
        /// Search and Populate a list with Files in Specified Directory
        /// </summary>
        /// <param name="sDir">The Directory in which to Search</param>
        /// <param name="listView">The list to populate</param>
        /// <param name="strFilter">Filter to Apply for Search - Use a semicolon for multiple Filters</param>
        /// <param name="recursive">Whether to search the subdirectories</param>
        public static void SearchFilesInDir(string sDir, ref List<string> listView, string strFilter, bool recursive)
        {
            try
            {
                if (Directory.Exists(sDir))
                {
                    // An empty filter means every file.
                    if (strFilter == "")
                    {
                        strFilter = "*.*";
                    }
                    // Each semicolon-separated pattern gets its own pass. With recursion, every
                    // subdirectory is therefore walked once per pattern, and for each pattern the
                    // subdirectory files come before those of sDir. A file matching two patterns
                    // is added twice, and directory paths themselves are never added.
                    string[] files_filter = strFilter.Split(';');

                    foreach (string filter in files_filter)
                    {
                        //Process the List of SubDirs if we should
                        if (recursive)
                        {
                            foreach (string subDir in Directory.GetDirectories(sDir))
                                SearchFilesInDir(subDir, ref listView, filter, recursive);
                        }

                        //Take out the Subdirs and search for files
                        foreach (string file in Directory.GetFiles(sDir, filter))
                            PopulateListView(listView, file);

                    }
                }
            }
            catch (Exception ex)
            {
                // A failure such as an inaccessible folder ends only this directory level's call
                // and prints the message. Entries added before it stay in the list, and the parent
                // level carries on.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Populate a list with Specified Values
        /// </summary>
        /// <param name="listView">List to be Populated</param>
        /// <param name="file">String to Populate with</param>
        public static void PopulateListView(List<string> listView, string file)
        {
            // Appends without checking for duplicates.
            listView.Add(file);
        }

        public static List<string> DirSearch(string sDir, string strFilter)
        {
            return DirSearch(sDir, strFilter, true);
        }
        /// <summary>
        /// Builds a fresh list. It holds file paths, and also folder paths when the recursive walk
        /// in the four-argument overload is taken.
        /// </summary>
        public static List<string> DirSearch(string sDir, string strFilter, bool recursive)
        {
            List<string> files = new List<string>();
            DirSearch(sDir, ref files, strFilter, recursive);
            return files;
        }

        public static void DirSearch(string sDir, ref List<string> files, string strFilter)
        {
            DirSearch(sDir, ref files, strFilter, true);
        }

        /// <summary>
        /// Search and Populate a list with the Directory Structure
        /// </summary>
        /// <param name="sDir">The Directory in which to Search</param>
        /// <param name="files">The list to populate</param>
        /// <param name="strFilter">Filter to Apply for Search - Use a semicolon for multiple Filters</param>
        /// <param name="recursive">Whether to search the subdirectories</param>
        public static void DirSearch(string sDir, ref List<string> files, string strFilter, bool recursive)
        {
            // An empty or missing sDir leaves files unchanged. The shape of the result depends on
            // the branch: SearchFilesInDir adds only file paths, while DirSearchRecursivly also
            // adds each visited directory, starting with sDir. A folder without subfolders
            // therefore yields only files, and one with subfolders yields folders and files.
            if (sDir != string.Empty && Directory.Exists(sDir))
            {
                if (Directory.GetDirectories(sDir).Length == 0 || recursive == false)
                {
                    SearchFilesInDir(sDir, ref files, strFilter, recursive);
                }
                else
                {
                    DirSearchRecursivly(sDir, ref files, strFilter);
                }
            }
        }

        /// <summary>
        /// Works depth-first: adds the directory itself with one trailing separator removed, then
        /// its files for each pattern, then recurses into each subdirectory. Exceptions from
        /// inaccessible folders are not caught here. Example: for C:\p\ holding a.cs and a
        /// subfolder s with b.cs, and filter "*.cs", the list becomes C:\p, C:\p\a.cs, C:\p\s,
        /// C:\p\s\b.cs.
        /// </summary>
        public static void DirSearchRecursivly(string sDir, ref List<string> files, string strFilter)
        {
            if (strFilter == "")
            {
                strFilter = "*.*";
            }
            if (sDir.EndsWith(Utils.PathSeparator))
            {
                files.Add(sDir.Substring(0, sDir.Length - 1));
            }
            else
            {
                files.Add(sDir);
            }
            string[] files_filter = strFilter.Split(';');
            foreach (string filter in files_filter)
            {
                foreach (string file in Directory.GetFiles(sDir, filter))
                {
                    PopulateListView(files, file);
                }
            }
            foreach (string d in Directory.GetDirectories(sDir))
            {
                DirSearchRecursivly(d, ref files, strFilter);
            }
        }
        /// <summary>
        /// Function to Capture Folder Selection
        /// </summary>
        /// <returns></returns>
        public static string BrowseFolder()
        {
            return BrowseFolder("");
        }

        /// <summary>
        /// Returns the chosen folder, or "" when the dialog closes with anything other than OK;
        /// folderPathRoot only preselects a path.
        /// </summary>
        public static string BrowseFolder(string folderPathRoot)
        {
            string folder_path = "";
            FolderBrowserDialog folderPath = new FolderBrowserDialog();
            folderPath.SelectedPath = folderPathRoot;

            if (folderPath.ShowDialog() == DialogResult.OK)
                folder_path = folderPath.SelectedPath;
            return folder_path;
        }

        /// <summary>
        /// Function to Capture File Selection
        /// </summary>
        public static string BrowseFile(string rootFolder)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Title = "Load file";
            dlg.InitialDirectory = rootFolder;
            // The filter list holds two identical entries, and FilterIndex is 1-based, so the
            // second entry is preselected.
            dlg.Filter = "All files (*.*)|*.*|All files (*.*)|*.*";
            dlg.FilterIndex = 2;
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
                return dlg.FileName;
            // Cancel gives an empty string.
            return "";
        }

        /// <summary>
        /// Function to Get A Registry Value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <returns></returns>

        public static string GetRegistryKey(string key, string name)
        {
            try
            {
                // Registry.GetValue takes a full key name that begins with a root hive name. It
                // returns null when the key does not exist and the "" default when only the value
                // is missing, so both cases end as "", and an invalid root name is caught below.
                Object res = Registry.GetValue(key, name, "");
                if (res != null)
                {
                    return res.ToString();
                }
            }
            catch (Exception up)
            {
            }
            return "";
        }

        /// <summary>
        /// Collects values under HKEY_LOCAL_MACHINE\key into a map from subkey path to a map of
        /// lowercased value name to value text.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRegistryKeys(
            string key,
            string parentNameFilter,
            string nameFilter)
        {
            Dictionary <string, Dictionary<string, string>> keys = new Dictionary<string, Dictionary<string, string>>();
            GetRegistryKeys(key, parentNameFilter, nameFilter, ref keys);
            return keys;
        }

        /// <summary>
        /// key is relative to HKEY_LOCAL_MACHINE. Each subkey path is built as key, separator, name
        /// and separator, with doubled separators collapsed, so stored paths end with a separator:
        /// SOFTWARE\ and X give SOFTWARE\X\. Only subkeys contribute values, never key itself.
        /// </summary>
        public static void GetRegistryKeys(
            string key,
            string parentNameFilter,
            string nameFilter,
            ref Dictionary<string, Dictionary<string, string>> keys)
        {
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(key);
            string new_key = "";
            string value_filter_key = "";
            if (rootKey != null)
            {
                string[] keyList;

                keyList = rootKey.GetSubKeyNames();

                foreach (string k in keyList)
                {
                    new_key = key + Utils.PathSeparator + k + Utils.PathSeparator;
                    new_key = new_key.Replace(Utils.PathSeparator + Utils.PathSeparator, Utils.PathSeparator);

                    RegistryKey subKey = Registry.LocalMachine.OpenSubKey(new_key);

                    if (subKey != null)
                    {
                        // parentNameFilter is a case-insensitive substring test on the whole
                        // subkey path. A subkey that fails it is not descended into, so deeper
                        // keys are reached only through ancestors whose paths pass the test.
                        if (parentNameFilter == "" || new_key.ToLower().Contains(parentNameFilter.ToLower()))
                        {

                            // The recursion runs before this subkey's own values are read, so
                            // deeper entries are added to keys first.
                            GetRegistryKeys(new_key, parentNameFilter, nameFilter, ref keys);

                            string[] valueNameList = subKey.GetValueNames();

                            foreach (string valueName in valueNameList)
                            {
                                // ToString is called on the raw value, so multi-string or binary
                                // values give their array type name rather than their contents.
                                string value = subKey.GetValue(valueName).ToString();

                                value_filter_key = new_key + Utils.PathSeparator + valueName + Utils.PathSeparator;
                                value_filter_key = value_filter_key.Replace(Utils.PathSeparator + Utils.PathSeparator, Utils.PathSeparator);

                                // nameFilter is matched case-insensitively against the path plus
                                // the value name, so a filter that matches only the path still
                                // accepts every value under it.
                                if (nameFilter == "" || value_filter_key.ToLower().Contains(nameFilter.ToLower()))
                                {
                                    // Outer entries are created lazily, so only subkeys that
                                    // contribute at least one value appear in keys.
                                    if (!keys.ContainsKey(new_key))
                                    {
                                        keys.Add(new_key, new Dictionary<string, string>());
                                    }

                                    if (!keys[new_key].ContainsKey(valueName.ToLower()))
                                    {
                                        keys[new_key].Add(valueName.ToLower(), value);
                                    }
                                    else
                                    {
                                        keys[new_key][valueName.ToLower()] = value;
                                    }
                                }
                            }
                        }
                        // Each subkey handle is closed here, and rootKey is closed after the loop.
                        subKey.Close();
                    }
                }
                rootKey.Close();
            }
        }
        /// <summary>
        /// Function to Set a Registry value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static void SetRegistryKey(string key, string name, string value)
        {
            // Registry.SetValue creates the key if it is missing and stores value as a string. A
            // null value skips the write, and any exception, such as missing write access, is
            // swallowed.
            try
            {
                Object res = Registry.GetValue(key, name, value);
                if (value != null)
                {
                    Registry.SetValue(key, name, value);
                }
            }
            catch (Exception up)
            {
            }
        }

        /// <summary>
        /// Uses the WPF dialog from Microsoft.Win32, whose ShowDialog returns a nullable bool,
        /// hence the comparison with true; cancel gives "".
        /// </summary>
        public static string GetSaveFilePath()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "";
            if (saveFileDialog.ShowDialog() == true)
            {
                return saveFileDialog.FileName;
            }
            return "";
        }

        public static void SaveFile(string filePath, string text)
        {
            SaveFile(filePath, text, true);
        }

        /// <summary>
        /// With uniqueFile true, an existing file is never overwritten: the name is moved to a free
        /// variant through GetUniqueName. An empty filePath writes nothing, missing folders are
        /// created, and write errors are swallowed, so callers cannot tell whether the file was
        /// written.
        /// </summary>
        public static void SaveFile(string filePath, string text, bool uniqueFile)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(text);
            if (filePath != "")
            {
                if (uniqueFile)
                {
                    string folderPath = Path.GetDirectoryName(filePath);
                    string fileName = Path.GetFileName(filePath);

                    //Remove Extension if it has
                    if (fileName.Contains('.'))
                    {
                        int index = fileName.LastIndexOf('.');
                        if (index != -1)
                        {
                            fileName = fileName.Substring(0, index);
                        }
                    }
                    // GetExtension returns the last extension with its dot, ".txt" for
                    // "report.txt". fileName "report" and extension "txt" are then rebuilt by
                    // GetUniqueName into report.txt, report_1.txt and so on.
                    string extension = Path.GetExtension(filePath);
                    extension = extension.Replace(".", "");
                    filePath = Utils.GetUniqueName(folderPath, fileName, extension);

                }

                try
                {
                    string folder = Path.GetDirectoryName(filePath);
                    // GetDirectoryName gives "" for a bare file name, which means the current
                    // directory and needs no creation.
                    if (folder != "" && !Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    // The false argument truncates any existing file. StreamWriter writes UTF-8
                    // without a byte order mark by default.
                    using (StreamWriter outputFile = new StreamWriter(filePath, false))
                    {
                        outputFile.Write(builder.ToString());
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Tries fileName.ext, then fileName_1.ext, fileName_2.ext and so on until no such file
        /// exists: with report.txt and report_1.txt present, the result is report_2.txt. An empty
        /// extension gives names without a dot. Only files are checked, not folders of the same
        /// name.
        /// </summary>
        public static string GetUniqueName(string folderPath, string fileName, string extension)
        {
            string ext = extension;
            if (ext != "")
            {
                ext = "." + ext;
            }
            string file_path = Path.Combine(folderPath, fileName + ext);
            int increment = 1;
            while (File.Exists(file_path))
            {
                file_path = Path.Combine(folderPath, fileName + "_" + increment.ToString() + ext);
                increment++;
            }

            return file_path;
        }

        /// <summary>
        /// Reads the whole file and lets the reader pick the encoding from a byte order mark. A
        /// missing file and a read error both give "", so an empty file cannot be told apart from a
        /// failure.
        /// </summary>
        public static string LoadFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                string text = "";

                try
                {
                    using (StreamReader sr = new StreamReader(filePath, true))
                    {
                        text = sr.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                }
                return text;
            }
            return "";
        }


        /// <summary>
        /// Function to find a key in all SubKeys Recursively
        /// </summary>
        /// <param name="name">The Registry Key to Search In</param>
        /// <param name="search">The key to find</param>
        /// <param name="result">A pass by Reference string that will be set to the value</param>
        public static void SearchInRegistry(string name, string search, ref string result)
        {
            // A non-empty result on entry makes the call do nothing, which is also how the
            // recursion stops once a value is found. The search runs depth-first under
            // HKEY_LOCAL_MACHINE\name. For each subkey it checks that subkey's value names for an
            // exact, case-sensitive match, then searches inside it. The values of name itself are
            // never checked, only those of its subkeys.
            if (result == "")
            {
                RegistryKey Key1 = Registry.LocalMachine.OpenSubKey(name);
                if (Key1 == null)
                {
                    return;
                }
                String[] Key1Names = Key1.GetSubKeyNames();

                foreach (String subkey in Key1Names)
                {
                    RegistryKey SKey = Key1.OpenSubKey(subkey);
                    if (SKey != null)
                    {
                        String[] SKeyNames = SKey.GetValueNames();
                        foreach (String subsubkey in SKeyNames)
                        {
                            if (subsubkey == search)
                            {
                                try
                                {
                                    // Convert.ToString turns a null value into "", in which case
                                    // the search carries on.
                                    result = Convert.ToString(SKey.GetValue(search));
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        SKey.Close();
                    }
                    if (result == "")
                    {
                        SearchInRegistry(name + Utils.PathSeparator + subkey, search, ref result);
                    }
                    else
                    {
                        // The first match wins. The remaining siblings are skipped, and each
                        // caller on the stack breaks in turn because result is no longer empty.
                        break;
                    }
                }
                Key1.Close();
            }
        }

        /// <summary>
        /// Starts the program at path bc with the two paths as quoted arguments and does not wait
        /// for it. Nothing happens unless all three files exist.
        /// </summary>
        public static void CompareFiles(string bc, string path1, string path2)
        {
            if (File.Exists(bc) && File.Exists(path1) && File.Exists(path2))
            {
                string args = " " + "\"" + path1 + "\"" + " " + "\"" + path2 + "\"";
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.EnableRaisingEvents = false;
                System.Diagnostics.Process.Start(bc, args);
                process.Close();
            }
        }


        /// <summary>
        /// Looks in HKEY_LOCAL_MACHINE\keyName for a value named exactly filterName, then searches
        /// subkeys depth-first, returning the first hit as text or "" if there is none. A hit whose
        /// text is empty is returned from its own level, but the caller treats it as a miss and
        /// keeps searching the siblings.
        /// </summary>
        public static string GetRegistryValue(string keyName, string filterName)
        {
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(keyName);
            if (rootKey != null)
            {
                string[] valueNameList;
                valueNameList = rootKey.GetValueNames();

                foreach (string k in valueNameList)
                {
                    if (filterName == k)
                    {
                        string value = rootKey.GetValue(k).ToString();
                        rootKey.Close();
                        return value;
                    }
                }

                string[] keyList;

                keyList = rootKey.GetSubKeyNames();
                // The key is closed before recursing, so its handle is not held open down the
                // recursion.
                rootKey.Close();

                string subvalue = "";
                foreach (string k in keyList)
                {
                   
                    subvalue = GetRegistryValue(keyName + Utils.PathSeparator + k, filterName);
                    if (subvalue != "")
                    {
                        return subvalue;
                    }
                }

            }

            return "";
        }

        /// <summary>
        /// Takes the substring from the lowest-index 'v' or 'V' to the end, ignoring one trailing
        /// separator, and puts a fixed label and a space in front. The loop runs down to index 0
        /// and keeps overwriting start, so the first 'v' in the path wins, not the last: for
        /// C:\Tools\v2.1\ the tail is "v2.1". With no 'v', the whole path follows the label; an
        /// empty path throws.
        /// </summary>
        public static string GetLastPathString(string path)
        {
            int start = 0;
            int end = path.Length;

            if (path[path.Length - 1] == Utils.PathSeparatorChar)
            {
                end--;
            }
            for (int i = end - 1; i >= 0; i--)
            {
                char c = path[i];
                if (c.ToString().ToLower() == 'v'.ToString())
                {
                    start = i;
                }
            }
            return "Galmevan CodeWarrior " + path.Substring(start, end - start);
        }

        /// <summary>
        /// Returns the last path segment, ignoring one trailing separator. For example, "C:\a\b\"
        /// gives "b". A path with no separator is returned whole, and an empty path throws.
        /// </summary>
        public static string GetLastDirectory(string path)
        {
            int start = -1;
            int end = path.Length;

            if (path[path.Length - 1] == Utils.PathSeparatorChar)
            {
                end--;
            }
            for (int i = end - 1; i >= 0; i--)
            {
                if (path[i] == Utils.PathSeparatorChar)
                {
                    start = i;
                    break;
                }
            }
            // Trace for "C:\a\b\": end drops to 6, the loop stops at the separator at 4, and
            // Substring(5, 1) gives "b".
            return path.Substring(start + 1, end - start - 1);
        }

        /// <summary>
        /// A missing folder is ignored silently. The path is wrapped in quotes so that spaces in it
        /// are not split.
        /// </summary>
        public static void OpenFolder(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                System.Diagnostics.Process.Start(
                    new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "\"" + folderPath + "\"",
                        Arguments = "",
                    });
            }
        }

        /// <summary>
        /// Same pattern as OpenFolder, applied to an existing file.
        /// </summary>
        public static void OpenFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                System.Diagnostics.Process.Start(
                    new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "\"" + filePath + "\"",
                        Arguments = "",
                    });
            }
        }

        public static void OpenExplore(string filePath)
        {
            if(File.Exists(filePath) || Directory.Exists(filePath))
            {
                // explorer.exe with /select opens the parent folder with the item highlighted. The
                // quotes keep paths that contain spaces or commas intact.
                String argument = "/select, \"" + filePath + "\"";
                System.Diagnostics.Process.Start("explorer.exe", argument);
            }

        }

        /// <summary>
        /// Only the text "false", in any case, gives false. Null, empty and anything else, such as
        /// "no" or "0", give true.
        /// </summary>
        public static bool GetBool(string value)
        {
            if (value != null && value != "" &&
                value.ToLower() == "false")
                return false;
            return true;
        }

        /// <summary>
        /// TryParse leaves res at 0 on failure, so "12a", out-of-range numbers, "" and null all
        /// give 0, the same as a real "0".
        /// </summary>
        public static int GetInt(string value)
        {
            if (value != null && value != "")
            {
                int res = 0;
                Int32.TryParse(value, out res);
                return res;
            }
            return 0;
        }
        /// <summary>
        /// Makes three attempts in order: a path from folder to filespec through Uri, then the
        /// absolute path of filespec resolved against folder, then plain joining. The first needs
        /// an absolute filespec; a relative one makes the Uri constructor throw and falls through
        /// to the second, so the result is then absolute rather than relative.
        /// </summary>
        public static string GetRelativePath(string filespec, string folder)
        {
            try
            {

                Uri pathUri = new Uri(filespec);
                // Folders must end in a slash
                if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // Without the trailing separator, the Uri treats the last folder as a file:
                    // folder C:\a with file C:\a\b\c.txt gives b\c.txt only with the separator,
                    // and a/b/c.txt without it.
                    folder += Path.DirectorySeparatorChar;
                }

                Uri folderUri = new Uri(folder);
                // MakeRelativeUri yields forward slashes and percent escapes such as %20, so they
                // are turned back into separators and decoded.
                string rel_path = Uri.UnescapeDataString(
                    folderUri.MakeRelativeUri(pathUri).ToString().Replace('/', Path.DirectorySeparatorChar));
                return rel_path;
            }
            catch (Exception ex)
            {

            }
            try
            {
                string absolut_path = Path.Combine(folder, filespec);

                absolut_path = Path.GetFullPath(absolut_path);

                return absolut_path;
            }
            catch (Exception ex)
            {

            }

            // Reached only if Path.Combine or GetFullPath throw, for example on illegal path
            // characters; the doubled separator at the joint is collapsed.
            return (folder + Utils.PathSeparator + filespec).Replace(Utils.PathSeparator + Utils.PathSeparator, Utils.PathSeparator);
        }

        /// <summary>
        /// An instance method, unlike the rest of the class. The match is a literal, case-sensitive
        /// string replacement, not a regular expression. The file is rewritten in place with
        /// uniqueFile false, even when nothing changed.
        /// </summary>
        public void ReplaceInFile(string filePath, string regex, string content)
        {
            if (File.Exists(filePath))
            {
                string text = LoadFile(filePath);
                if (text != null)
                {
                    text = text.Replace(regex, content);
                    Utils.SaveFile(filePath, text, false);
                }
            }
        }

        /// <summary>
        /// Copies source to dest and creates dest's parent folder. An existing dest is kept unless
        /// overrideFiles is true, in which case it is deleted and replaced. A missing source does
        /// nothing. Copy errors are swallowed, but errors from the parent-folder step happen
        /// outside the try.
        /// </summary>
        public static void CopyFile(string source, string dest, bool overrideFiles)
        {
            if (File.Exists(source))
            {
                string combo_path = System.IO.Directory.GetParent(dest).FullName;
                if (!System.IO.Directory.Exists(combo_path) || overrideFiles)
                {
                    System.IO.Directory.CreateDirectory(combo_path);
                }
                try
                {
                    if (File.Exists(dest))
                    {
                        if (overrideFiles)
                        {
                            System.IO.FileInfo file_to_del = new System.IO.FileInfo(dest);
                            file_to_del.Delete();
                        }
                    }

                    if (!File.Exists(dest) || overrideFiles)
                    {
                        System.IO.FileInfo file_to = new System.IO.FileInfo(source);
                        file_to.CopyTo(dest);

                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static void CopyFolder(string sourcePathFolder, string destPath, bool overrideFiles, bool recursive)
        {
            // A null filter list means every file is copied.
            CopyFolder(sourcePathFolder, destPath, overrideFiles, null, recursive);
        }

        public static void CopyFolder(string sourcePathFolder, string destPath, string filterFile, bool overrideFiles, bool recursive)
        {
            // Wraps a single suffix filter in a list.
            List<string> filterFiles = new List<string>();
            filterFiles.Add(filterFile);
            CopyFolder(sourcePathFolder, destPath, overrideFiles, filterFiles, recursive);
        }


        /// <summary>
        /// Does nothing when the source is missing, or when the destination already exists and
        /// overrideFiles is false. Otherwise files are copied with overwrite, so overrideFiles
        /// decides whether an existing folder is merged into at all.
        /// </summary>
        public static void CopyFolder(string sourcePathFolder, string destPath, bool overrideFiles, List<string> filterFiles, bool recursive)
        {
            if (System.IO.Directory.Exists(sourcePathFolder))
            {
                if (!System.IO.Directory.Exists(destPath) || overrideFiles)
                {
                    System.IO.Directory.CreateDirectory(destPath);

                    DirectoryInfo sourceDirectory = new DirectoryInfo(sourcePathFolder);
                    DirectoryInfo targetDirectory = new DirectoryInfo(destPath);

                    Utils.CopyAll(sourceDirectory, targetDirectory, filterFiles, recursive);
                }
            }
        }

        public static void CopyAll(DirectoryInfo source, DirectoryInfo target, List<string> filterFiles, bool recursive)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into it's new directory.
            bool canCopy = true;
            foreach (FileInfo fi in source.GetFiles())
            {
                canCopy = true;
                if (filterFiles != null)
                {
                    // A file is skipped when its full path ends with any non-empty filter entry,
                    // compared case-insensitively. An entry can therefore be an extension like
                    // ".pdb", a file name, or a path tail like "bin\app.dll".
                    foreach (string filterFile in filterFiles)
                    {
                        if (filterFile != "" && fi.FullName.ToLower().EndsWith(filterFile.ToLower()))
                        {
                            canCopy = false;
                            break;
                        }
                    }
                }
                if (canCopy)
                {
                    if (filterFiles == null)
                    {
                        // Copies overwrite existing target files whatever overrideFiles was.
                        fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
                    }
                    else if (!filterFiles.Contains(fi.FullName.ToLower()))
                    {
                        fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
                    }
                }
            }

            // Copy each subdirectory using recursion.
            if (recursive)
            {
                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    // CreateSubdirectory returns the existing folder when it is already there, so
                    // copying into an existing tree merges into it.
                    DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                    CopyAll(diSourceSubDir, nextTargetSubDir, filterFiles, recursive);
                }
            }
        }

        public static void MoveFiles(string sourcePathFolder, string destPath)
        {
            if (System.IO.Directory.Exists(sourcePathFolder))
            {
                // Acts only when destPath does not exist yet, so this overload never merges into
                // an existing folder.
                if (!System.IO.Directory.Exists(destPath))
                {
                    System.IO.Directory.CreateDirectory(destPath);

                    DirectoryInfo sourceDirectory = new DirectoryInfo(sourcePathFolder);
                    DirectoryInfo targetDirectory = new DirectoryInfo(destPath);

                    Utils.MoveFiles(sourceDirectory, targetDirectory);
                }
            }
        }

        /// <summary>
        /// Moves only the top-level files, leaving subfolders and the source folder itself behind.
        /// FileInfo.MoveTo throws when a file of the same name already exists in target, and that
        /// exception is not caught here.
        /// </summary>
        public static void MoveFiles(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Move each file into it's new directory.
            string file_name = "";
            foreach (FileInfo fi in source.GetFiles())
            {
                file_name = Path.GetFileName(fi.FullName);
                fi.MoveTo(Path.Combine(target.FullName, file_name));
            }
        }

        public static void MoveFile(string source_file_path, string dest_file_path)
        {
            // Paths that are equal apart from case return early, so a case-only rename does
            // nothing. Exceptions are not caught anywhere in this method.
            if (source_file_path.ToLower() == dest_file_path.ToLower())
            {
                return;
            }

            //create dest folder
            if (File.Exists(source_file_path))
            {
                // The destination folder is created only when the source exists.
                string path = Path.GetDirectoryName(dest_file_path);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }

            //delete dest file if exists
            FileInfo source_file = new FileInfo(source_file_path);

            if (File.Exists(dest_file_path))
            {
                FileInfo dest_file = new FileInfo(dest_file_path);
                dest_file.Delete();
            }

            // Path.Combine with an empty second part returns dest_file_path unchanged.
            source_file.MoveTo(Path.Combine(dest_file_path, ""));
        }

        public static void SetEnvVar(string name, string value) 
        { 
            // The User target persists the variable for future processes but does not update this
            // process's environment block, so the next call sets it for the current process too.
            Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.User);
            Environment.SetEnvironmentVariable(name, value);
        }

        
        /// <summary>
        /// Builds ApplicationData, then a fixed folder, the assembly name and settings.log; neither
        /// the folder nor the file is created here.
        /// </summary>
        public static string GetUserSettingPath()
        {
            string path =
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            string fileName = "settings.log";

            path = Path.Combine(
                path,
                "OBSARIA" + Utils.PathSeparator + assemblyName + Utils.PathSeparator + fileName);
            return path;
        }

        public static void SetUserSetting(string value)
        {
            // With an empty name, a new value is appended as a bare line without a key prefix.
            Utils.SetUserSetting(Utils.GetUserSettingPath(), "", value);
        }

        public static void SetUserSetting(string name, string value)
        {
            Utils.SetUserSetting(Utils.GetUserSettingPath(), name, value);

            Utils.SetUserSetting(Utils.GetUserSettingPath(), name, value);
        }

        /// <summary>
        /// Stores name:value in a text file, one setting per line, split at the first colon so
        /// values may contain colons. A missing file is first created empty through SaveFile, which
        /// also creates its folder. Example: for "a:1\nb:2", setting b to 3 rewrites the file as
        /// "a:1" and "b:3" on separate lines, while setting c to 3 appends "\nc:3" to the original
        /// text.
        /// </summary>
        public static void SetUserSetting(string user_path, string name, string value)
        {
            if (!File.Exists(user_path))
            {
                Utils.SaveFile(user_path, "");
            }
            
            string file = Utils.LoadFile(user_path);

            StringBuilder result = new StringBuilder();
            bool already_exist = false;
            bool wasModified = false;


            foreach (string line in file.Split('\n'))
            {
                string current_line = line.Replace("\r", "");
                if (current_line != "")
                {
                    if (current_line.Contains(":") && current_line != ":")
                    {
                        int index = current_line.IndexOf(":");
                        string key = current_line.Substring(0, index);
                        string old_value = current_line.Substring(index + 1);
                        // Keys match exactly and case-sensitively. A line holding just the name
                        // with no colon also counts as that key and gets the value added.
                        if (key == name)
                        {
                            if (old_value == value)
                            {
                                // Set when the stored value already equals the new one; the save
                                // below is then skipped and the file is left untouched.
                                wasModified = true;
                            }
                            result.AppendLine(name + ":" + value);
                            already_exist = true;
                        }
                        else
                        {
                            result.AppendLine(current_line);
                        }
                    }
                    else if (current_line == name)
                    {
                        result.AppendLine(name + ":" + value);
                        already_exist = true;
                    }
                }
            }

            // A new key is appended to the original text rather than to the rebuilt result, so the
            // file keeps its exact previous content plus one line.
            if (!already_exist)
            {
                if (file != "")
                {
                    file += "\n";
                }

                if (name != "" && name != null)
                {
                    file += name + ":" + value;
                }
                else
                {
                    file += value;
                }
                Utils.SaveFile(user_path, file, false);
            }
            else if (!wasModified)
            {
                // The rebuilt text holds only name:value lines plus the matched key, each ended by
                // Environment.NewLine, and it replaces the whole file.
                Utils.SaveFile(user_path, result.ToString(), false);
            }
        }

        public static string GetUserSetting(string name)
        {
            // Reads from the per-user file given by GetUserSettingPath; "" means the key is
            // missing or its value is empty.
            string path = Utils.GetUserSettingPath();
            string value = GetUserSetting(path, name);
            if (value == "" || value == null)
            {
                value = GetUserSetting(path, name);
            }
            return value;
        }

        /// <summary>
        /// Returns the text after the first colon of the first line whose key, the part before that
        /// colon, equals name exactly: for the line "k:x:y" the value is "x:y". A missing file, a
        /// missing key and an empty stored value all give "".
        /// </summary>
        public static string GetUserSetting(string user_path, string name)
        {
            if (File.Exists(user_path))
            {
                string file = Utils.LoadFile(user_path);

                foreach (string line in file.Split('\n'))
                {
                    string current_line = line.Replace("\r", "");
                    if (current_line != "" && current_line.Contains(":") && current_line != ":")
                    {
                        string[] items = current_line.Split(':');
                        if (items.Length>=2 && items[0] == name)
                        {
                            int index = current_line.IndexOf(":");
                            string value = current_line.Substring(index + 1);
                            return value;
                        }
                    }
                }
            }
            return "";
        }

        internal static void AppendLog(string text)
        {
            // Writes only when MainWindow.SaveLogFile is set. The log sits next to the executing
            // assembly, named after it with ".log" added. Each entry is a line break, the local
            // date and time, the text, and a final line break.
            if (MainWindow.SaveLogFile)
            {
                string file_path = System.Reflection.Assembly.GetExecutingAssembly().Location + ".log";
                string info_current = DateTime.Now.ToLongDateString() + ", " + DateTime.Now.ToLongTimeString();
                text = System.Environment.NewLine + info_current + System.Environment.NewLine + text + System.Environment.NewLine;
                AppendToFile(file_path, text);
            }
        }

        /// <summary>
        /// File.AppendAllText creates the file when needed. Write errors, such as an unwritable
        /// program folder, are swallowed.
        /// </summary>
        private static void AppendToFile(string file_path, string text)
        {
            try
            {
                // This text is always added, making the file longer over time
                // if it is not deleted.
                File.AppendAllText(file_path, text);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Case-insensitive regex replace that protects the path separator. On Windows a '\' would
        /// start an escape in the pattern, so text, pattern and replacement all swap it for '\n',
        /// which the regex matches literally, and the result swaps '\n' back. For example, find
        /// "src\old" matches "SRC\old" inside a path. Any newline already in text comes back as a
        /// separator, and regex characters such as '.' or '$' keep their meaning.
        /// </summary>
        public static string Replace(string text, string find, string replace)
        {
            text = text.Replace(Utils.PathSeparator, "\n");
            find = find.Replace(Utils.PathSeparator, "\n");
            replace = replace.Replace(Utils.PathSeparator, "\n");

            string res = Regex.Replace(text, find, replace, RegexOptions.IgnoreCase);
            res = res.Replace("\n", Utils.PathSeparator);
            return res;
        }

        public static void DeleteFile(string file)
        {
            // Null, missing and undeletable files are all ignored without error.
            if (file != null)
            {
                try
                {
                    if (File.Exists(file))
                    {
                        FileInfo delFile = new FileInfo(file);
                        delFile.Delete();
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static void DeleteFiles(List<string> files)
        {
            if (files != null)
            {
                // One try covers the whole loop, so the first file that fails to delete silently
                // stops the remaining deletions.
                try
                {
                    foreach (string file in files)
                    {
                        if (File.Exists(file))
                        {
                            FileInfo delFile = new FileInfo(file);
                            delFile.Delete();
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static void DeleteFolders(List<string> folders)
        {
            if (folders != null)
            {
                foreach (string folder in folders)
                {
                    // Each folder has its own try, so one failure does not stop the others. The
                    // folder is emptied first and then removed itself.
                    try
                    {
                        DirectoryInfo delDir = new DirectoryInfo(folder);
                        DeleteFolder(delDir);
                        delDir.Delete();
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Empties directory by deleting its files and each subdirectory recursively, but leaves
        /// directory itself in place. A file that is read-only or in use makes Delete throw out of
        /// this method.
        /// </summary>
        public static void DeleteFolder(DirectoryInfo directory)
        {
            foreach (FileInfo file in directory.GetFiles()) file.Delete();
            foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
        }
    }
}
