/*
 * A tree of name/value nodes is walked recursively to copy the files a project references and to
 * rewrite those references for the copy. The constructor classifies each node as a Path or a
 * String according to its XmlType. The Copy* walks resolve each Path value against a source folder
 * and copy the referenced file or folder through Utils. They also append matching entries to the
 * caller's sourceFiles and destFiles lists. The Clone* walks compute a NewValue for still-unset
 * Path nodes and mark them SecondWave; the Replace* methods express each listed pair relative to
 * the two project folders in the project's token syntax and let Replace set NewValue on matching
 * nodes. None of the walks here changes a NewValue once it is non-null, so the first pass to reach
 * a node decides its rewrite, and GetAllNodes with onlyNewNodes then collects the changed nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GenericProjectCloner
{

    /// <summary>
    /// Each node holds a Name, a Value and child Nodes; Parent is filled in only when a node is
    /// attached through Add, so a node put straight into Nodes keeps a null Parent.
    /// </summary>
    public class TreeNodeEx
    {
        public string Name = "";
        private string _value;
        /// <summary>
        /// Replacement text for Value; null means no pass has set it yet, and both the Clone* walks
        /// and Replace assign it only while it is still null.
        /// </summary>
        private string newValue;
        /// <summary>
        /// Set to true by the Clone* walks whenever they assign NewValue; Replace does not set it.
        /// </summary>
        public bool SecondWave;
        /// <summary>
        /// Chooses the classification rules in the constructor; this initializer is overwritten by
        /// the constructor argument.
        /// </summary>
        public XmlType XmlType = XmlType.IAR;

        public string Value
        {
            get => this._value;
            set
            {
                this._value = value;
            }
        }
        public string NewValue
        {
            get
            {
                return this.newValue;
            }
            set
            {
                this.newValue = value;
            }
        }

        public TreeNodeEx Parent;
        public List<TreeNodeEx> Nodes = new List<TreeNodeEx>();
        /// <summary>
        /// Stays at its default when Value is null or XmlType is neither the enum default, IAR nor
        /// KDS; the Copy* and Clone* walks act only on nodes whose Type is Path.
        /// </summary>
        public TreeNodeExType Type;
        /// <summary>
        /// For IAR or the enum default, a value is a Path when it contains ".." together with
        /// Utils.PathSeparator or "/", else a String. For KDS it is a Path when it contains "../"
        /// or "..\\", or when it carries PARENT- with -PROJECT_LOC, or ProjDirPath (matched
        /// case-insensitively) plus a separator; anything else is a String.
        /// </summary>
        public TreeNodeEx(string name, string value,XmlType xmlType)
        {
            this.Name = name;
            this.Value = value;
            this.XmlType = xmlType;
            if (this.Value != null)
            {
                if (this.XmlType == default(XmlType) || this.XmlType == XmlType.IAR)
                {                
                    if (this.Value.ToLower().Contains("..".ToLower()))
                    {
                        if (this.Value.Contains(Utils.PathSeparator) || this.Value.Contains("/"))
                        {
                            this.Type = TreeNodeExType.Path;
                        }
                        else
                        {
                            this.Type = TreeNodeExType.String;
                        }
                    }
                    else
                    {
                        this.Type = TreeNodeExType.String;
                    }

                }
                else if(this.XmlType == XmlType.KDS)
                {
                    if (this.Value.Contains("../") || this.Value.Contains("..\\"))
                    {
                        this.Type = TreeNodeExType.Path;
                    }else if((this.Value.ToLower().Contains("PARENT-".ToLower()) && this.Value.ToLower().Contains("-PROJECT_LOC".ToLower())
                        || (this.Value.ToLower().Contains("ProjDirPath".ToLower()))))
                    {
                        if (this.Value.Contains(Utils.PathSeparator) || this.Value.Contains("/"))
                        {
                            // A quoted ProjDirPath value is reduced to the text between its first
                            // two quotes, e.g. name="${ProjDirPath}/src" splits into name=,
                            // ${ProjDirPath}/src and an empty tail, and the middle part becomes
                            // Value.
                            if (this.Value.ToLower().Contains("ProjDirPath".ToLower()) && this.Value.Contains("\""))
                            {
                                this.Value = this.Value.Split('"')[1];
                            }
                                

                            this.Type = TreeNodeExType.Path;

                        }
                        else
                        {
                            this.Type = TreeNodeExType.String;
                        }
                    }
                    else
                    {
                        this.Type = TreeNodeExType.String;
                    }
                }
            }
        }

        #region Methods

        /// <summary>
        /// Returns a fresh list filled in pre-order: this node first, then each child subtree in
        /// Nodes order.
        /// </summary>
        public List<TreeNodeEx> GetAllNodes(bool onlyNewNodes)
        {
            List<TreeNodeEx> nodes = new List<TreeNodeEx>();
            this.GetAllNodes(ref nodes, onlyNewNodes);
            return nodes;
        }

        /// <summary>
        /// Appends to the caller's list. With onlyNewNodes a node is added only when NewValue is
        /// non-null and differs from Value by ordinal comparison, so a NewValue differing only in
        /// letter case still counts. Children are visited whether or not this node was added.
        /// </summary>
        public void GetAllNodes(ref List<TreeNodeEx> nodes, bool onlyNewNodes)
        {
            if (onlyNewNodes)
            {
                if (this.NewValue != null && this.Value != this.NewValue)
                {
                    nodes.Add(this);
                }
            }
            else
            {
                nodes.Add(this);
            }

            foreach (TreeNodeEx childNode in this.Nodes)
            {
                childNode.GetAllNodes(ref nodes, onlyNewNodes);
            }
        }

        /// <summary>
        /// A null argument is ignored; otherwise the child's Parent is pointed at this node before
        /// it is appended, so a node added under two parents keeps the last one as Parent.
        /// </summary>
        public void Add(TreeNodeEx ewpFileNode)
        {
            if (ewpFileNode != null)
            {
                ewpFileNode.Parent = this;
                this.Nodes.Add(ewpFileNode);
            }
        }

        /// <summary>
        /// Depth-first, for each Path node with an unset NewValue whose Value contains $PROJ_DIR$,
        /// resolves the referenced item under confSourcePathFolder and maps it into
        /// confDestPathFolder. It copies the item through Utils only when overrideFiles is true.
        /// Every recorded item adds one entry to sourceFiles and one to destFiles in the same step,
        /// so the two lists stay index-aligned for ReplaceInEwp.
        /// </summary>
        public void CopyOnlyEwpFiles(
            string threadFolder,
            string confSourcePathFolder,
            string confDestPathFolder,
            string envVarName,
            bool overrideFiles,
            ref List<string> sourceFiles,
            ref List<string> destFiles,           
            List<string> ignoreStrings,
            List<string> filterFiles,
            bool asyncCheckBoxCloneInOriginalStructureIsChecked)
        {
            if (this.Type == TreeNodeExType.Path && this.Value != null)
            {
                // Null and "" both count as unset; a node whose NewValue is already non-empty is
                // neither copied nor recorded.
                if (this.NewValue == null || this.NewValue == "")
                {
                    string relativePath = this.Value;

                    // Other Path values are passed over here, though the loop at the end still
                    // visits their children.
                    if (this.Value.Contains("$PROJ_DIR$"))
                    {
                        relativePath = this.Value.Replace("$PROJ_DIR$", "");
                        relativePath = relativePath.Replace("/", Utils.PathSeparator);
                        if (relativePath.StartsWith("\\") || relativePath.StartsWith("/"))
                        {
                            relativePath = relativePath.Substring(1);
                        }
                        // Reading LocalPath from the Uri collapses the ".." segments, giving the
                        // absolute source path that the existence checks below test.
                        Uri uri = new Uri(confSourcePathFolder + "\\" + relativePath);
                        string sourcePath = uri.LocalPath;


                        string destPathRelativeToSourceRoot = "";
                        // Only a source under threadFolder (compared case-insensitively) keeps a
                        // relative part: threadFolder C:\t and sourcePath C:\t\lib\x.c give
                        // lib\x.c, placed at confDestPathFolder\lib\x.c. A source outside
                        // threadFolder leaves the part empty, so destPath is confDestPathFolder
                        // itself.
                        if (sourcePath.ToLower().StartsWith(threadFolder.ToLower() + Utils.PathSeparator))
                        {
                            destPathRelativeToSourceRoot = sourcePath.Substring(threadFolder.Length + 1);
                        }
                        string destPath = "";

                        try
                        {
                            destPath = Path.Combine(confDestPathFolder, destPathRelativeToSourceRoot);
                        }
                        catch (Exception)
                        {
                            // Returning here ends the call before the loop over Nodes, so this
                            // node's children are not visited either.
                            return;
                        }

                        if (Directory.Exists(sourcePath))
                        {
                            // An existing folder is copied and recorded only when overrideFiles is
                            // true; otherwise nothing happens for it at all.
                            if (overrideFiles)
                            {
                                string toIgnore = "";
                                bool ignoreFile = false;
                                foreach (string item in ignoreStrings)
                                {
                                    // An ignore entry matches when sourcePath contains
                                    // threadFolder combined with the entry, with every "+" turned
                                    // into "_", compared case-insensitively; e.g. entry a+b under
                                    // C:\t skips any source containing c:\t\a_b.
                                    toIgnore = Path.Combine(threadFolder, item.Replace("+", "_"));
                                    if (sourcePath.ToLower().Contains(toIgnore.ToLower()))
                                    {
                                        ignoreFile = true;
                                        break;
                                    }
                                }

                                if (!ignoreFile)
                                {
                                    // With the clone-in-original-structure option on, copying goes
                                    // ahead only when sourcePath contains the grandparent of
                                    // confDestPathFolder; e.g. C:\w\bkp\out gives C:\w, so sources
                                    // outside C:\w are skipped. With the option off nothing is
                                    // skipped at this step.
                                    bool skipBecauseCloningInBkpSubFolder = true;
                                    if (asyncCheckBoxCloneInOriginalStructureIsChecked)
                                    {
                                        string string2Ignore = Path.GetDirectoryName(confDestPathFolder);
                                        string2Ignore = Path.GetDirectoryName(string2Ignore);
                                        if (sourcePath.ToLower().Contains(string2Ignore.ToLower()))
                                        {
                                            skipBecauseCloningInBkpSubFolder = false;
                                        }
                                    }else
                                    {
                                        skipBecauseCloningInBkpSubFolder = false;
                                    }

                                    if (!skipBecauseCloningInBkpSubFolder)
                                    {
                                        sourceFiles.Add(sourcePath);
                                        destFiles.Add(destPath);

                                        // The folder filter is a copy of filterFiles with ".c"
                                        // appended when absent, so the caller's list is left
                                        // unchanged; it is handed to Utils.CopyFolder together
                                        // with overrideFiles.
                                        List<string> filterPars = new List<string>();
                                        filterPars.AddRange(filterFiles);
                                        if (!filterPars.Contains(".c"))
                                        {
                                            filterPars.Add(".c");
                                        }
                                        Utils.CopyFolder(sourcePath, destPath, overrideFiles, filterPars, false);
                                    }



                                }


                            }
                        }
                        else if (File.Exists(sourcePath))
                        {
                            if (overrideFiles)
                            {
                                string toIgnore = "";
                                bool ignoreFile = false;
                                foreach (string item in ignoreStrings)
                                {
                                    toIgnore = Path.Combine(threadFolder, item.Replace("+", "_"));
                                    if (sourcePath.ToLower().Contains(toIgnore.ToLower()))
                                    {
                                        ignoreFile = true;
                                        break;
                                    }
                                }

                                if (!ignoreFile)
                                {
                                    // For a single file, the filter entries act as suffixes that
                                    // exclude it: a source ending case-insensitively in any
                                    // non-empty entry is neither copied nor recorded. Unlike the
                                    // folder case, ".c" is not added here.
                                    bool visitFile = true;
                                    if (filterFiles != null)
                                    {
                                        foreach (string filterItem in filterFiles)
                                        {
                                            if (filterItem != "" && sourcePath.ToLower().EndsWith(filterItem.ToLower()))
                                            {
                                                visitFile = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (visitFile)
                                    {
                                        bool skipBecauseCloningInBkpSubFolder = true;
                                        if (asyncCheckBoxCloneInOriginalStructureIsChecked)
                                        {                                            
                                            string string2Ignore = Path.GetDirectoryName(confDestPathFolder);
                                            string2Ignore = Path.GetDirectoryName(string2Ignore);
                                            if (sourcePath.ToLower().Contains(string2Ignore.ToLower()))
                                            {
                                                skipBecauseCloningInBkpSubFolder = false;
                                            }
                                        }
                                        else
                                        {
                                            skipBecauseCloningInBkpSubFolder = false;
                                        }

                                        if (!skipBecauseCloningInBkpSubFolder)
                                        {
                                            sourceFiles.Add(sourcePath);
                                            destFiles.Add(destPath);

                                            Utils.CopyFile(sourcePath, destPath, overrideFiles);
                                        }
                                       
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A referenced path that exists as neither folder nor file is still
                            // recorded without copying, regardless of overrideFiles and the ignore
                            // list.
                            sourceFiles.Add(sourcePath);
                            destFiles.Add(destPath);
                        }
                    }
                }
            }


            // Children are visited even when this node was skipped, and they append to the same
            // two lists passed by reference.
            foreach (TreeNodeEx node in this.Nodes)
            {
                node.CopyOnlyEwpFiles(threadFolder, confSourcePathFolder, confDestPathFolder, envVarName, overrideFiles, 
                    ref sourceFiles, ref destFiles, ignoreStrings, filterFiles, asyncCheckBoxCloneInOriginalStructureIsChecked);
            }

        }

        /// <summary>
        /// Depth-first, computes NewValue for each Path node with a null NewValue whose Value
        /// contains $PROJ_DIR$, so that it refers to the item from the destination project's
        /// folder; nothing is copied. The relative path is resolved twice, once under
        /// confSourcePathFolder and once under confDestPath_Project, and the reference is rebuilt
        /// from the destination copy if it exists, else from the source item.
        /// </summary>
        public void CloneOnlyEwpProject(
            string threadFolder,
            string confSourcePathFolder,
            string confDestPath_Project,
            string confDestPathFolder,
            string envVarName,
            bool overrideFiles)
        {
            if (this.Type == TreeNodeExType.Path && this.Value != null)
            {
                if (this.NewValue == null || this.NewValue == "")
                {
                    string relativePath = this.Value;
                    string sourcePathRelative = this.Value;

                    if (this.Value.Contains("$PROJ_DIR$"))
                    {
                        relativePath = this.Value.Replace("$PROJ_DIR$", "");
                        // Remembers whether the value used "/" so the rebuilt reference can be
                        // written back in that style after the work done with Utils.PathSeparator.
                        bool slashInPath = false;
                        if (relativePath.Contains("/"))
                        {
                            slashInPath = true;
                        }
                        relativePath = relativePath.Replace("/", Utils.PathSeparator);
                        if (relativePath.StartsWith("\\") || relativePath.StartsWith("/"))
                        {
                            relativePath = relativePath.Substring(1);
                        }
                        Uri sourceUriPath = new Uri(confSourcePathFolder + "\\" + relativePath);
                        string sourcePath = sourceUriPath.LocalPath;

                        Uri destUriPath = new Uri(confDestPath_Project + "\\" + relativePath);
                        string destPath = destUriPath.LocalPath;

                        string destPathRelativeToDestProj = "";
                        // If the item already exists in the destination project, NewValue is
                        // $PROJ_DIR$ plus destPath taken through Utils.GetRelativePath against
                        // confDestPath_Project. Otherwise the source item is used the same way, so
                        // the reference keeps pointing at the original.
                        if (File.Exists(destPath) || Directory.Exists(destPath))
                        {
                            destPathRelativeToDestProj = Utils.GetRelativePath(destPath, confDestPath_Project);
                            sourcePathRelative = "$PROJ_DIR$\\" + destPathRelativeToDestProj;
                        }
                        else
                        {
                            destPathRelativeToDestProj = Utils.GetRelativePath(sourcePath, confDestPath_Project);
                            sourcePathRelative = "$PROJ_DIR$\\" + destPathRelativeToDestProj;
                        }

                        // A trailing separator is dropped, e.g. $PROJ_DIR$\..\lib\ becomes
                        // $PROJ_DIR$\..\lib.
                        if (sourcePathRelative.EndsWith("/") || sourcePathRelative.EndsWith("\\"))
                        {
                            sourcePathRelative = sourcePathRelative.Substring(0, sourcePathRelative.Length-1);
                        }

                        // A NewValue of "" passes the outer check but is not replaced here, since
                        // only null is overwritten; SecondWave is set together with the new value.
                        if (this.NewValue == null)
                        {

                            if (slashInPath)
                            {
                                this.NewValue = sourcePathRelative.Replace(Utils.PathSeparator, "/");
                            }
                            else
                            {
                                this.NewValue = sourcePathRelative;
                            }
                            SecondWave = true;
                        }
                    }
                }
            }

            foreach (TreeNodeEx node in this.Nodes)
            {
                node.CloneOnlyEwpProject(threadFolder, confSourcePathFolder, confDestPath_Project, confDestPathFolder, envVarName, overrideFiles);
            }
        }
        /// <summary>
        /// Walks sourceFiles by index. Each pair is made relative to its project folder (the
        /// directories of sourceEwpPath and destEwpPath), prefixed with $PROJ_DIR$, and passed to
        /// Replace, which sets NewValue on every still-unset node whose Value matches. Returns "\n"
        /// followed by one warning line per pair that matched nothing; on an exception the message
        /// and stack trace go to Utils.AppendLog and the result is "".
        /// </summary>
        public string ReplaceInEwp(string sourceEwpPath, string destEwpPath, List<string> sourceFiles, List<string> destFiles)
        {
            try
            {

                TreeNodeEx ewpNode = this;


                string messageWarning = "\n";
                string sourceProjFolder = Path.GetDirectoryName(sourceEwpPath);
                string destProjFolder = Path.GetDirectoryName(destEwpPath);
                
                // destFiles needs at least as many entries as sourceFiles, because destFiles[i] is
                // read before the count check; a shorter list throws, and the catch turns that
                // into a logged error and an empty result.
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    string sourcePath = sourceFiles[i];
                    string destPath = destFiles[i];

                    if (sourceFiles.Count != destFiles.Count)
                    {
                        // In some projects the dest path points at the parent instead of the actual one.
                        // Pick the dest path that contains the file name of the source path.
                        string fileName = Path.GetFileName(sourcePath);
                        foreach (string destPathTemp in destFiles)
                        {
                            if (destPathTemp.ToLower().Contains(fileName.ToLower()))
                            {
                                destPath = destPathTemp;
                                break;
                            }
                        }

                    }
                    string relativeSourcePath = Utils.GetRelativePath(sourcePath, sourceProjFolder);
                    string relativeDestPath = Utils.GetRelativePath(destPath, destProjFolder);
                    // A pair for which Utils.GetRelativePath gives an empty string on either side
                    // is skipped without a warning.
                    if (relativeSourcePath != "" && relativeDestPath != "")
                    {

                        // Only the new form is switched to "/"; the searched form may keep
                        // Utils.PathSeparator, because Replace lowercases both sides and maps that
                        // separator to "/" before comparing. E.g. source ..\lib\x.c and
                        // destination lib\x.c look for $PROJ_DIR$\..\lib\x.c and write
                        // $PROJ_DIR$/lib/x.c.
                        relativeSourcePath = "$PROJ_DIR$" + Utils.PathSeparator + relativeSourcePath;
                        relativeDestPath = "$PROJ_DIR$" + Utils.PathSeparator + relativeDestPath;
                        relativeDestPath = relativeDestPath.Replace(Utils.PathSeparator, "/");
                        bool replaced = ewpNode.Replace(relativeSourcePath, relativeDestPath);
                        // A false result also occurs when every matching node already had a
                        // NewValue, because Replace reports only nodes it newly set.
                        if (!replaced)
                        {
                            messageWarning += "  ==== WARNING: No reference of: \"" + relativeSourcePath + "\" to replace with \"" + relativeDestPath + "\" in IAR project file" + Environment.NewLine;
                        }
                    }


                }

                return messageWarning;

            }
            catch (Exception e)
            {
                string message = Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace;
                Utils.AppendLog(message);
            }
            return "";


        }


        /// <summary>
        /// Follows the flow of CopyOnlyEwpFiles for ${ProjDirPath} references, with three
        /// differences. A value without the token is first turned into one. The destination keeps
        /// the source's relative path under confDestPathFolder instead of one taken relative to
        /// threadFolder. Ignore entries are used without the "+" to "_" change. An exception while
        /// handling this node is dropped by the empty catch, which ends the walk below it with
        /// nothing logged.
        /// </summary>
        public void CopyOnlyKDS_CprojectFiles(
            string threadFolder,
            string confSourcePathFolder,
            string confDestPathFolder,
            string envVarName,
            bool overrideFiles,
            ref List<string> sourceFiles,
            ref List<string> destFiles,           
            List<string> ignoreStrings,
            List<string> filterFiles,
            bool asyncCheckBoxCloneInOriginalStructureIsChecked)
        {
            try
            {
                if (this.Type == TreeNodeExType.Path && this.Value != null)
                {
                    if (this.NewValue == null || this.NewValue == "")
                    {
                        string relativePath = this.Value;
                        string destPathRelativeToSourceRoot = this.Value;


                        string pathInKDS = this.Value;
                        // Values without the token are normalized: a leading /../ or \..\ (four
                        // characters) or ../ or ..\ (three characters) is cut off, otherwise the
                        // whole value is kept, and ${ProjDirPath}/ is put in front. E.g.
                        // ../src/a.c becomes ${ProjDirPath}/src/a.c and is then resolved directly
                        // under confSourcePathFolder.
                        if (!this.Value.Contains("${ProjDirPath}"))
                        {
                            if (this.Value.StartsWith("/../") || this.Value.StartsWith("\\..\\"))
                            {
                                pathInKDS = "${ProjDirPath}/" + this.Value.Substring(4);
                            }
                            else if (this.Value.StartsWith("../") || this.Value.StartsWith("..\\"))
                            {
                                pathInKDS = "${ProjDirPath}/" + this.Value.Substring(3);
                            }else
                            {
                                pathInKDS = "${ProjDirPath}/" + this.Value;
                            }


                        }
                        if (pathInKDS.Contains("${ProjDirPath}"))
                        {
                            relativePath = pathInKDS.Replace("${ProjDirPath}", "");
                            relativePath = relativePath.Replace("/", Utils.PathSeparator);
                            // The destination reuses the same relative path, so it mirrors the
                            // source layout: ${ProjDirPath}/src/a.c maps to
                            // confSourcePathFolder\src\a.c and to confDestPathFolder\src\a.c.
                            destPathRelativeToSourceRoot = relativePath;
                            if (relativePath.StartsWith("\\") || relativePath.StartsWith("/"))
                            {
                                relativePath = relativePath.Substring(1);
                            }
                            Uri sourceUriPath = new Uri(confSourcePathFolder + "\\" + relativePath);
                            string sourcePath = sourceUriPath.LocalPath;

                            if (destPathRelativeToSourceRoot.StartsWith("\\") || destPathRelativeToSourceRoot.StartsWith("/"))
                            {
                                destPathRelativeToSourceRoot = destPathRelativeToSourceRoot.Substring(1);
                            }
                            Uri destUriPath = new Uri(confDestPathFolder + "\\" + destPathRelativeToSourceRoot);
                            string destPath = destUriPath.LocalPath;

                            if (Directory.Exists(sourcePath))
                            {
                                if (overrideFiles)
                                {
                                    string toIgnore = "";
                                    bool ignoreFile = false;
                                    foreach (string item in ignoreStrings)
                                    {
                                        toIgnore = Path.Combine(threadFolder, item);
                                        if (sourcePath.ToLower().Contains(toIgnore.ToLower()))
                                        {
                                            ignoreFile = true;
                                            break;
                                        }
                                    }

                                    if (!ignoreFile)
                                    {
                                        bool skipBecauseCloningInBkpSubFolder = true;
                                        if (asyncCheckBoxCloneInOriginalStructureIsChecked)
                                        {
                                            string string2Ignore = Path.GetDirectoryName(confDestPathFolder);
                                            string2Ignore = Path.GetDirectoryName(string2Ignore);
                                            if (sourcePath.ToLower().Contains(string2Ignore.ToLower()))
                                            {
                                                skipBecauseCloningInBkpSubFolder = false;
                                            }
                                        }
                                        else
                                        {
                                            skipBecauseCloningInBkpSubFolder = false;
                                        }

                                        if (!skipBecauseCloningInBkpSubFolder)
                                        {
                                            sourceFiles.Add(sourcePath);
                                            destFiles.Add(destPath);

                                            List<string> filterPars = new List<string>();
                                            filterPars.AddRange(filterFiles);
                                            if (!filterPars.Contains(".c"))
                                            {
                                                filterPars.Add(".c");
                                            }
                                            Utils.CopyFolder(sourcePath, destPath, overrideFiles, filterPars, false);
                                        }


                                    }


                                }
                            }
                            else if (File.Exists(sourcePath))
                            {
                                if (overrideFiles)
                                {
                                    string toIgnore = "";
                                    bool ignoreFile = false;
                                    foreach (string item in ignoreStrings)
                                    {
                                        toIgnore = Path.Combine(threadFolder, item);
                                        if (sourcePath.ToLower().Contains(toIgnore.ToLower()))
                                        {
                                            ignoreFile = true;
                                            break;
                                        }
                                    }

                                    if (!ignoreFile)
                                    {
                                        bool visitFile = true;
                                        if (filterFiles != null)
                                        {
                                            foreach (string filterItem in filterFiles)
                                            {
                                                if (filterItem != "" && sourcePath.ToLower().EndsWith(filterItem.ToLower()))
                                                {
                                                    visitFile = false;
                                                    break;
                                                }
                                            }
                                        }
                                        if (visitFile)
                                        {
                                            bool skipBecauseCloningInBkpSubFolder = true;
                                            if (asyncCheckBoxCloneInOriginalStructureIsChecked)
                                            {
                                                string string2Ignore = Path.GetDirectoryName(confDestPathFolder);
                                                string2Ignore = Path.GetDirectoryName(string2Ignore);
                                                if (sourcePath.ToLower().Contains(string2Ignore.ToLower()))
                                                {
                                                    skipBecauseCloningInBkpSubFolder = false;
                                                }
                                            }
                                            else
                                            {
                                                skipBecauseCloningInBkpSubFolder = false;
                                            }

                                            if (!skipBecauseCloningInBkpSubFolder)
                                            {
                                                sourceFiles.Add(sourcePath);
                                                destFiles.Add(destPath);
                                                Utils.CopyFile(sourcePath, destPath, overrideFiles);
                                            }


                                        }
                                    }
                                }
                            }
                            else
                            {
                                // As in CopyOnlyEwpFiles, a missing item is recorded without
                                // copying.
                                sourceFiles.Add(sourcePath);
                                destFiles.Add(destPath);
                            }
                        }
                    }
                }


                foreach (TreeNodeEx node in this.Nodes)
                {
                    node.CopyOnlyKDS_CprojectFiles(threadFolder, confSourcePathFolder, confDestPathFolder, envVarName, overrideFiles,
                        ref sourceFiles, ref destFiles, ignoreStrings, filterFiles, asyncCheckBoxCloneInOriginalStructureIsChecked);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Uses the copy flow of CopyOnlyKDS_CprojectFiles, but only for values containing both
        /// PARENT- and -PROJECT_LOC (matched case-sensitively here), and without a try, so
        /// exceptions reach the caller. The marker's level count becomes a run of "../" in front of
        /// the rest of the value, and that relative path is applied under both confSourcePathFolder
        /// and confDestPathFolder.
        /// </summary>
        public void CopyOnlyKDS_ProjectFiles(
            string threadFolder,
            string confSourcePathFolder,
            string confDestPathFolder,
            string envVarName,
            bool overrideFiles,
            ref List<string> sourceFiles,
            ref List<string> destFiles,
            List<string> ignoreStrings,
            List<string> filterFiles,
            bool asyncCheckBoxCloneInOriginalStructureIsChecked)
        {
            if (this.Type == TreeNodeExType.Path && this.Value != null)
            {
                if (this.NewValue == null || this.NewValue == "")
                {
                    string relativePath = this.Value;
                    string sourcePathRelative = this.Value;


                    if (this.Value.Contains("PARENT-") && this.Value.Contains("-PROJECT_LOC"))
                    {
                        relativePath = this.Value;
                        // Example: in PARENT-2-PROJECT_LOC/src/a.c the marker starts at index 8,
                        // so the cut prefix runs to 8 + 11 + 1 = 20 characters. Lowercased and
                        // stripped of both marker words, it leaves 2, giving the prefix ../ plus
                        // two more ../. The rest, src/a.c, is kept without its leading slash.
                        int index = relativePath.IndexOf("-PROJECT_LOC");
                        string strPrefixRelativePath = "";
                        int levelUp = 0;
                        if (index >= 0)
                        {
                            strPrefixRelativePath = relativePath.Substring(0, index + "PROJECT_LOC".Length + 1);
                            strPrefixRelativePath = strPrefixRelativePath.ToLower().Replace("PARENT-".ToLower(), "").Replace("-PROJECT_LOC".ToLower(), "");
                            // If the count does not parse, levelUp stays 0 and the prefix is a
                            // single ../.
                            int.TryParse(strPrefixRelativePath, out levelUp);
                            strPrefixRelativePath = "../";
                            for (int i = 0; i < levelUp; i++)
                            {
                                strPrefixRelativePath += "../";
                            }
                            relativePath = relativePath.Substring(index + "PROJECT_LOC".Length + 1);
                            if (relativePath.StartsWith("/") || relativePath.StartsWith("\\"))
                            {
                                relativePath = relativePath.Substring(1);
                            }
                            if (relativePath.EndsWith("/") || relativePath.EndsWith("\\"))
                            {
                                relativePath = relativePath.Substring(0, relativePath.Length - 1);
                            }
                        }

                        relativePath = strPrefixRelativePath + relativePath.Replace("/", Utils.PathSeparator);

                        sourcePathRelative = relativePath;
                        if (relativePath.StartsWith("\\") || relativePath.StartsWith("/"))
                        {
                            relativePath = relativePath.Substring(1);
                        }
                        // The prefix built above keeps its "/", so this strips the one extra "../"
                        // it holds.
                        if (relativePath.StartsWith("../")) {

                            relativePath = relativePath.Substring(3);
                        }
                        
                        sourcePathRelative = relativePath;
                        Uri sourceUriPath = new Uri(confSourcePathFolder + "\\" + relativePath);
                        string sourcePath = sourceUriPath.LocalPath;

                        if (sourcePathRelative.StartsWith("\\") || sourcePathRelative.StartsWith("/"))
                        {
                            sourcePathRelative = sourcePathRelative.Substring(1);
                        }
                        Uri destUriPath = new Uri(confDestPathFolder + "\\" + sourcePathRelative);
                        string destPath = destUriPath.LocalPath;


                        if (Directory.Exists(sourcePath))
                        {
                            if (overrideFiles)
                            {
                                string toIgnore = "";
                                bool ignoreFile = false;
                                foreach (string item in ignoreStrings)
                                {
                                    toIgnore = Path.Combine(threadFolder, item);
                                    if (sourcePath.ToLower().Contains(toIgnore.ToLower()))
                                    {
                                        ignoreFile = true;
                                        break;
                                    }
                                }

                                if (!ignoreFile)
                                {
                                    bool skipBecauseCloningInBkpSubFolder = true;
                                    if (asyncCheckBoxCloneInOriginalStructureIsChecked)
                                    {
                                        string string2Ignore = Path.GetDirectoryName(confDestPathFolder);
                                        string2Ignore = Path.GetDirectoryName(string2Ignore);
                                        if (sourcePath.ToLower().Contains(string2Ignore.ToLower()))
                                        {
                                            skipBecauseCloningInBkpSubFolder = false;
                                        }
                                    }
                                    else
                                    {
                                        skipBecauseCloningInBkpSubFolder = false;
                                    }

                                    if (!skipBecauseCloningInBkpSubFolder)
                                    {
                                        sourceFiles.Add(sourcePath);
                                        destFiles.Add(destPath);

                                        List<string> filterPars = new List<string>();
                                        filterPars.AddRange(filterFiles);
                                        if (!filterPars.Contains(".c"))
                                        {
                                            filterPars.Add(".c");
                                        }
                                        Utils.CopyFolder(sourcePath, destPath, overrideFiles, filterPars, false);
                                    }


                                }


                            }
                        }
                        else if (File.Exists(sourcePath))
                        {
                            if (overrideFiles)
                            {
                                string toIgnore = "";
                                bool ignoreFile = false;
                                foreach (string item in ignoreStrings)
                                {
                                    toIgnore = Path.Combine(threadFolder, item);
                                    if (sourcePath.ToLower().Contains(toIgnore.ToLower()))
                                    {
                                        ignoreFile = true;
                                        break;
                                    }
                                }

                                if (!ignoreFile)
                                {
                                    bool visitFile = true;
                                    if (filterFiles != null)
                                    {
                                        foreach (string filterItem in filterFiles)
                                        {
                                            if (filterItem != "" && sourcePath.ToLower().EndsWith(filterItem.ToLower()))
                                            {
                                                visitFile = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (visitFile)
                                    {
                                        bool skipBecauseCloningInBkpSubFolder = true;
                                        if (asyncCheckBoxCloneInOriginalStructureIsChecked)
                                        {
                                            string string2Ignore = Path.GetDirectoryName(confDestPathFolder);
                                            string2Ignore = Path.GetDirectoryName(string2Ignore);
                                            if (sourcePath.ToLower().Contains(string2Ignore.ToLower()))
                                            {
                                                skipBecauseCloningInBkpSubFolder = false;
                                            }
                                        }
                                        else
                                        {
                                            skipBecauseCloningInBkpSubFolder = false;
                                        }

                                        if (!skipBecauseCloningInBkpSubFolder)
                                        {
                                            sourceFiles.Add(sourcePath);
                                            destFiles.Add(destPath);
                                            Utils.CopyFile(sourcePath, destPath, overrideFiles);
                                        }
                                        
                                    }
                                }
                            }
                        }
                        else
                        {
                            // As in the other copy walks, a missing item is recorded without
                            // copying.
                            sourceFiles.Add(sourcePath);
                            destFiles.Add(destPath);
                        }
                    }
                }
            }


            foreach (TreeNodeEx node in this.Nodes)
            {
                node.CopyOnlyKDS_ProjectFiles(threadFolder, confSourcePathFolder, confDestPathFolder, envVarName, overrideFiles,
                    ref sourceFiles, ref destFiles, ignoreStrings, filterFiles, asyncCheckBoxCloneInOriginalStructureIsChecked);
            }

        }



        /// <summary>
        /// The ${ProjDirPath} counterpart of CloneOnlyEwpProject, with the same resolution under
        /// confSourcePathFolder and confDestPath_Project, the same choice between an existing
        /// destination item and the source item, and the same "/" restoration and SecondWave
        /// marking. Unlike it, no trailing separator is trimmed from the result.
        /// </summary>
        public void CloneOnlyKDS_Cproject(
            string threadFolder,
            string confSourcePath_Project,
            string confDestPath_Project,
            string confSourcePathFolder,
            string confDestPathFolder,
            string envVarName,
            bool overrideFiles)
        {
            if (this.Type == TreeNodeExType.Path && this.Value != null)
            {
                if (this.NewValue == null || this.NewValue == "")
                {
                    string relativePath = this.Value;
                    string sourcePathRelative = this.Value;

                    if (this.Value.Contains("${ProjDirPath}"))
                    {
                        relativePath = this.Value.Replace("${ProjDirPath}", "");
                        bool slashInPath = false;
                        if (relativePath.Contains("/"))
                        {
                            slashInPath = true;
                        }
                        relativePath = relativePath.Replace("/", Utils.PathSeparator);
                        if (relativePath.StartsWith("\\") || relativePath.StartsWith("/"))
                        {
                            relativePath = relativePath.Substring(1);
                        }
                        Uri sourceUriPath = new Uri(confSourcePathFolder + "\\" + relativePath);
                        string sourcePath = sourceUriPath.LocalPath;

                        Uri destUriPath = new Uri(confDestPath_Project + "\\" + relativePath);
                        string destPath = destUriPath.LocalPath;
                        string destPathRelativeToDestProj = "";
                        if (File.Exists(destPath) || Directory.Exists(destPath))
                        {
                            destPathRelativeToDestProj = Utils.GetRelativePath(destPath, confDestPath_Project);
                            sourcePathRelative = "${ProjDirPath}\\" + destPathRelativeToDestProj;
                        }
                        else
                        {
                            destPathRelativeToDestProj = Utils.GetRelativePath(sourcePath, confDestPath_Project);
                            sourcePathRelative = "${ProjDirPath}\\" + destPathRelativeToDestProj;
                        }

                        if (this.NewValue == null)
                        {

                            if (slashInPath)
                            {
                                this.NewValue = sourcePathRelative.Replace(Utils.PathSeparator, "/");
                            }
                            else
                            {
                                this.NewValue = sourcePathRelative;
                            }
                            SecondWave = true;
                        }
                    }
                }
            }

            foreach (TreeNodeEx node in this.Nodes)
            {
                node.CloneOnlyKDS_Cproject(threadFolder, confSourcePath_Project, confDestPath_Project, confSourcePathFolder, confDestPathFolder, envVarName, overrideFiles);
            }
        }



        /// <summary>
        /// Rewrites every Path node whose NewValue is null, with no check for a marker.
        /// ParentLocToRelativePath turns the value into a ../ path; a value without the marker
        /// passes through unchanged. That path is resolved under confSourcePathFolder, made
        /// relative to confDestPath_Project and put back into PARENT-n-PROJECT_LOC form by
        /// GetParentLoc. No existing destination copy is looked for; the reference points at the
        /// source item.
        /// </summary>
        public void CloneOnlyKDS_Project(
            string threadFolder,
            string confSourcePath_Project,
            string confDestPath_Project,
            string confSourcePathFolder,
            string confDestPathFolder,
            string envVarName,
            bool overrideFiles)
        {
            if (this.Type == TreeNodeExType.Path && this.Value != null)
            {
                if (this.NewValue == null || this.NewValue == "")
                {
                    // Example: PARENT-1-PROJECT_LOC/lib becomes ../lib, which resolves to the lib
                    // folder beside confSourcePathFolder; if Utils.GetRelativePath then gives
                    // ../../lib against confDestPath_Project, NewValue becomes
                    // PARENT-2-PROJECT_LOC/lib.
                    string relativePathOriginal = ParentLocToRelativePath(this.Value);
                    string relativePath = relativePathOriginal;
                    string sourcePathRelative = relativePathOriginal;

                    bool slashInPath = false;
                    if (relativePath.Contains("/"))
                    {
                        slashInPath = true;
                    }
                    relativePath = relativePath.Replace("/", Utils.PathSeparator);
                    sourcePathRelative = relativePath;
                    if (relativePath.StartsWith("\\") || relativePath.StartsWith("/"))
                    {
                        relativePath = relativePath.Substring(1);
                    }

                    Uri sourceUriPath = new Uri(confSourcePathFolder + "\\" + relativePath);
                    string sourcePath = sourceUriPath.LocalPath;

                    if (sourcePathRelative.StartsWith("\\") || sourcePathRelative.StartsWith("/"))
                    {
                        sourcePathRelative = sourcePathRelative.Substring(1);
                    }
                    Uri destUriPath = new Uri(confDestPath_Project + "\\" + sourcePathRelative);
                    string destPath = destUriPath.LocalPath;


                    string destPathRelativeToDestProj = Utils.GetRelativePath(sourcePath, confDestPath_Project);
                    string sourcePathRelative2 = GetParentLoc(destPathRelativeToDestProj);

                    if (this.NewValue == null)
                    {

                        if (slashInPath)
                        {
                            this.NewValue = sourcePathRelative2.Replace(Utils.PathSeparator, "/");
                        } else
                        {
                            this.NewValue = sourcePathRelative2;
                        }
                        SecondWave = true;
                    }
                }
            }

            foreach (TreeNodeEx node in this.Nodes)
            {
                node.CloneOnlyKDS_Project(threadFolder, confSourcePath_Project, confDestPath_Project, confSourcePathFolder, confDestPathFolder, envVarName, overrideFiles);
            }
        }

        /// <summary>
        /// Turns a ../ path into PARENT-n-PROJECT_LOC form: null counts as "", backslashes become
        /// "/", and each leading ../ removed adds one to n. E.g. ..\..\lib\x.c gives
        /// PARENT-2-PROJECT_LOC/lib/x.c. A path with no ../ is returned with only the slash
        /// conversion, while one whose only ../ sits in the middle gets PARENT-0-PROJECT_LOC/ in
        /// front.
        /// </summary>
        public string GetParentLoc(string relativePath)
        {
            if (relativePath == null)
            {
                relativePath = "";
            }
            relativePath = relativePath.Replace("\\", "/");
            int index = relativePath.IndexOf("../");
            if (index >= 0)
            {
                int levelUp = 0;
                while (relativePath.StartsWith("../") || relativePath.StartsWith("..\\"))
                {
                    relativePath = relativePath.Substring(3);
                    levelUp++;
                }
                return "PARENT-" + levelUp + "-PROJECT_LOC/" + relativePath;

            }
            return relativePath;
        }
        /// <summary>
        /// Reverses GetParentLoc. The text up to and including -PROJECT_LOC is cut off, and its
        /// number n (what is left after removing PARENT- and -PROJECT_LOC case-insensitively)
        /// becomes n copies of ../. One leading and one trailing separator are trimmed from the
        /// rest. E.g. PARENT-2-PROJECT_LOC/src/ gives ../../src. A value without -PROJECT_LOC
        /// (case-sensitive search) is returned unchanged, and a number that does not parse gives no
        /// ../ prefix.
        /// </summary>
        public string ParentLocToRelativePath(string sourcePathRelative)
        {

            int index = sourcePathRelative.IndexOf("-PROJECT_LOC");
            string strPrefixRelativePath = "";
            int levelUp = 0;
            if (index >= 0)
            {
                strPrefixRelativePath = sourcePathRelative.Substring(0, index + "PROJECT_LOC".Length + 1);
                strPrefixRelativePath = strPrefixRelativePath.ToLower().Replace("PARENT-".ToLower(), "").Replace("-PROJECT_LOC".ToLower(), "");
                int.TryParse(strPrefixRelativePath, out levelUp);
                strPrefixRelativePath = "";
                for (int i = 0; i < levelUp; i++)
                {
                    strPrefixRelativePath += "../";
                }
                sourcePathRelative = sourcePathRelative.Substring(index + "PROJECT_LOC".Length + 1);
                if (sourcePathRelative.StartsWith("/") || sourcePathRelative.StartsWith("\\"))
                {
                    sourcePathRelative = sourcePathRelative.Substring(1);
                }
                if (sourcePathRelative.EndsWith("/") || sourcePathRelative.EndsWith("\\"))
                {
                    sourcePathRelative = sourcePathRelative.Substring(0, sourcePathRelative.Length - 1);
                }
                return strPrefixRelativePath + sourcePathRelative;

            }
            return sourcePathRelative;
        }

        /// <summary>
        /// Uses the pairing, skipping, warning and error handling of ReplaceInEwp, but writes each
        /// relative path in PARENT-n-PROJECT_LOC form, where n is the count of leading ../ parts
        /// removed. E.g. ../../lib/a.c becomes PARENT-2-PROJECT_LOC/lib/a.c, and a path with no
        /// leading ../ becomes PARENT-0-PROJECT_LOC/ plus the path. Both forms are converted to "/"
        /// before Replace is called.
        /// </summary>
        public string ReplaceInKDS_Project(string sourceEwpPath, string destEwpPath, List<string> sourceFiles, List<string> destFiles)
        {
            try
            {

                TreeNodeEx ewpNode = this;


                string messageWarning = "\n";
                string sourceProjFolder = Path.GetDirectoryName(sourceEwpPath);
                string destProjFolder = Path.GetDirectoryName(destEwpPath);

                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    string sourcePath = sourceFiles[i];
                    string destPath = destFiles[i];

                    if (sourceFiles.Count != destFiles.Count)
                    {
                        // In some projects the dest path points at the parent instead of the actual one.
                        // Pick the dest path that contains the file name of the source path.
                        string fileName = Path.GetFileName(sourcePath);
                        foreach (string destPathTemp in destFiles)
                        {
                            if (destPathTemp.ToLower().Contains(fileName.ToLower()))
                            {
                                destPath = destPathTemp;
                                break;
                            }
                        }

                    }
                    string relativeSourcePath = Utils.GetRelativePath(sourcePath, sourceProjFolder);
                    string relativeDestPath = Utils.GetRelativePath(destPath, destProjFolder);
                    if (relativeSourcePath != "" && relativeDestPath != "")
                    {
                        string beginTagSource = "";
                        int levelUpCountSource = 0;
                        string beginTagDest = "";
                        int leveUpCountDest = 0;
                        while (relativeSourcePath.StartsWith("../") || relativeSourcePath.StartsWith("..\\"))
                        {
                            relativeSourcePath = relativeSourcePath.Substring(3);
                            levelUpCountSource++;
                        }
                        beginTagSource = "PARENT-" + levelUpCountSource + "-PROJECT_LOC";
                        while (relativeDestPath.StartsWith("../") || relativeDestPath.StartsWith("..\\"))
                        {
                            relativeDestPath = relativeDestPath.Substring(3);
                            leveUpCountDest++;
                        }
                        beginTagDest = "PARENT-" + leveUpCountDest + "-PROJECT_LOC";
                        relativeSourcePath = beginTagSource + Utils.PathSeparator + relativeSourcePath;
                        relativeDestPath = beginTagDest + Utils.PathSeparator + relativeDestPath;
                        relativeSourcePath = relativeSourcePath.Replace(Utils.PathSeparator, "/");
                        relativeDestPath = relativeDestPath.Replace(Utils.PathSeparator, "/");
                        bool replaced = ewpNode.Replace(relativeSourcePath, relativeDestPath);
                        if (!replaced)
                        {
                            messageWarning += "  ==== WARNING: No reference of: \"" + relativeSourcePath + "\" to replace with \"" + relativeDestPath + "\" in KDS project file" + Environment.NewLine;
                        }
                    }


                }

                return messageWarning;

            }
            catch (Exception e)
            {
                string message = Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace;
                Utils.AppendLog(message);
            }
            return "";


        }


        /// <summary>
        /// Works like ReplaceInEwp with ${ProjDirPath} as the prefix, except that both the searched
        /// and the new form are converted to "/"; e.g. ../lib/x.c is looked up as
        /// ${ProjDirPath}/../lib/x.c.
        /// </summary>
        public string ReplaceInKDS_Cproject(string sourceEwpPath, string destEwpPath, List<string> sourceFiles, List<string> destFiles)
        {
            try
            {

                TreeNodeEx ewpNode = this;


                string messageWarning = "\n";
                string sourceProjFolder = Path.GetDirectoryName(sourceEwpPath);
                string destProjFolder = Path.GetDirectoryName(destEwpPath);

                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    string sourcePath = sourceFiles[i];
                    string destPath = destFiles[i];

                    if (sourceFiles.Count != destFiles.Count)
                    {
                        // In some projects the dest path points at the parent instead of the actual one.
                        // Pick the dest path that contains the file name of the source path.
                        string fileName = Path.GetFileName(sourcePath);
                        foreach (string destPathTemp in destFiles)
                        {
                            if (destPathTemp.ToLower().Contains(fileName.ToLower()))
                            {
                                destPath = destPathTemp;
                                break;
                            }
                        }

                    }
                    string relativeSourcePath = Utils.GetRelativePath(sourcePath, sourceProjFolder);
                    string relativeDestPath = Utils.GetRelativePath(destPath, destProjFolder);
                    if (relativeSourcePath != "" && relativeDestPath != "")
                    {

                        relativeSourcePath = "${ProjDirPath}" + Utils.PathSeparator + relativeSourcePath;
                        relativeDestPath = "${ProjDirPath}" + Utils.PathSeparator + relativeDestPath;
                        relativeSourcePath = relativeSourcePath.Replace(Utils.PathSeparator, "/");
                        relativeDestPath = relativeDestPath.Replace(Utils.PathSeparator, "/");
                        bool replaced = ewpNode.Replace(relativeSourcePath, relativeDestPath);
                        if (!replaced)
                        {
                            messageWarning += "  ==== WARNING: No reference of: \"" + relativeSourcePath + "\" to replace with \"" + relativeDestPath + "\" in KDS project file" + Environment.NewLine;
                        }
                    }


                }

                return messageWarning;

            }
            catch (Exception e)
            {
                string message = Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace;
                Utils.AppendLog(message);
            }
            return "";


        }


        #endregion
        /// <summary>
        /// Tab-separated name and value; NewValue is not included.
        /// </summary>
        public override string ToString()
        {
            return this.Name + "\t" + this.Value;
        }

       

        /// <summary>
        /// Sets NewValue on this node and on every descendant whose Value equals value once both
        /// are lowercased and Utils.PathSeparator is turned into "/", skipping nodes whose NewValue
        /// is already non-null. Children are searched even after a match, so one call can rewrite
        /// many nodes, and the result is true if at least one node in the subtree was newly set. A
        /// null value or node Value never matches.
        /// </summary>
        public bool Replace(string value, string newValue)
        {
            bool replacedThisNode = false;
            if (this.Value != null && value != null)
            {
                if(this.Value.ToLower().Replace(Utils.PathSeparator, "/") == value.ToLower().Replace(Utils.PathSeparator, "/"))
                {
                    if (this.NewValue == null)
                    {
                        this.NewValue = newValue;
                        replacedThisNode = true;
                    }
                }
                
            }
            foreach (TreeNodeEx node in this.Nodes)
            {
                if (node.Replace(value, newValue))
                {
                    replacedThisNode = true;
                }
            }
            return replacedThisNode;
        }

        /// <summary>
        /// Case-insensitive substring search over this node and its descendants; children are
        /// checked only when this node itself did not match. A null value finds nothing, and in
        /// that case every node is still visited.
        /// </summary>
        public bool ContainsValue(string value)
        {
            bool foundValue = false;
            if (this.Value != null && value != null)
            {
                if (this.Value.ToLower().Contains(value.ToLower()))
                {
                    foundValue = true;
                }
            }
            if (!foundValue)
            {
                foreach (TreeNodeEx node in this.Nodes)
                {
                    if (node.ContainsValue(value))
                    {
                        foundValue = true;
                    }
                }
            }
            return foundValue;
        }
    }
}
