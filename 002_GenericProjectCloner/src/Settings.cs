/*
 * Defines plain data holders for include, filter, board and stack settings, along with
 * StackLoader, which reads an XML settings file into a StackNode. Load walks the children of a
 * root element named settings. A stack element supplies the stack name, path, environment
 * variable, version and five filter lists taken from named child sections. An application element
 * supplies header fields, the default app and conf, and boolean options. Element and attribute
 * names are matched ignoring case, GetAttribute supplies an empty string for any missing
 * attribute, and the loaded node is both returned and kept in the StackNode field.
 */
using System.Collections.Generic;
using System.Xml;

namespace GenericProjectCloner
{
    public class IncludeNode
    {
        public string Name = "";
        public string Path = "";
        /// <summary>
        /// Create item
        /// </summary>
        /// <param name="name">Include name</param>
        /// <param name="path">Include path</param>
        public IncludeNode(string name, string path)
        {
            Name = name;
            Path = path;
        }
    }
    /// <summary>
    /// One filter entry, built by the loader from the name and type attributes of a filter element;
    /// either is an empty string when the attribute is absent.
    /// </summary>
    public class FilterNode
    {
        public string Name = "";
        public string Type = "";
        public FilterNode(string name, string type)
        {
            Name = name;
            Type = type;
        }
    }
    public class BoardNode
    {
        public string Name = "";
        public string Platform = "";
        public string Linker = "";
        public string Library = "";
        public BoardNode(string name, string platform, string linker, string library)
        {
            Name = name;
            Platform = platform;
            Linker = linker;
            Library = library;
        }
    }
    /// <summary>
    /// Result of StackLoader.Load; the five filter lists start empty and are appended to, and every
    /// string field defaults to an empty string and every flag to false when the settings file
    /// leaves it out.
    /// </summary>
    public class StackNode
    {
        public string Name = "";
        public string StackPath = "";
        public string Header = "";
        public string HeaderExt = "";
        public string EnvVar = "";
        public string Version = "";
        /// <summary>
        /// Filled from filter elements under stack_folders_signature, in file order.
        /// </summary>
        public List<FilterNode> StackFoldersSignature = new List<FilterNode>();
        /// <summary>
        /// Filled from filter elements under tree_filters_folders.
        /// </summary>
        public List<FilterNode> TreeFilterNodesFolders = new List<FilterNode>();
        /// <summary>
        /// Filled from filter elements under tree_filters_strings.
        /// </summary>
        public List<FilterNode> TreeFilterNodesStrings = new List<FilterNode>();
        /// <summary>
        /// Filled from filter elements under copy_root_filters.
        /// </summary>
        public List<FilterNode> CopyRootFilterNodes = new List<FilterNode>();
        /// <summary>
        /// Filled from filter elements under copy_ext_filters.
        /// </summary>
        public List<FilterNode> CopyExtFilterNodes = new List<FilterNode>();
        /// <summary>
        /// The flags from here down come from the application element and are true only when the
        /// attribute reads true ignoring case.
        /// </summary>
        public bool AppUseEnvVar = false;
        public bool AppExpertMode = false;
        public bool AppOriginalFolder = false;
        public string AppDefaultApp = "";
        public string AppDefaultConf = "";
        public bool ShowDebugLog = false;
        public bool SaveLogFile = false;

        public StackNode()
        {

        }
        /// <summary>
        /// Create stack node manually
        /// </summary>
        /// <param name="name">Stack name</param>
        /// <param name="stackPath">Stack path</param>
        /// <param name="header">Header</param>
        /// <param name="envVar">Environment Variable</param>
        /// <param name="version">Source code version</param>
        /// <param name="stackType">Stack type</param>
        public StackNode(string name, string stackPath, string header, string envVar, string version, string stackType)
        {
            // Only these five string fields are set; the filter lists, HeaderExt and every flag
            // keep their defaults.
            Name = name;
            StackPath = stackPath;
            Header = header;
            EnvVar = envVar;
            Version = version;
        }
    }
    public class StackLoader
    {
        /// <summary>
        /// Holds the last Load result: null after a failed read, otherwise the node being filled;
        /// it is reset at the start of each Load.
        /// </summary>
        public StackNode StackNode;
        /// <summary>
        /// Path used by the parameterless Load; it is read at call time, so set it before calling.
        /// </summary>
        public string ConfPath = "";

        public StackLoader()
        {

        }
        /// <summary>
        /// Load from confPath
        /// </summary>
        public StackNode Load()
        {
            return Load(ConfPath);
        }
        /// <summary>
        /// Load from confPath
        /// </summary>
        /// <param name="confPath">file path</param>
        public StackNode Load(string confPath)
        {
            // Cleared first so that a file that cannot be read or parsed returns null rather than
            // the previous result.
            StackNode = null;

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external resources the file refers to, such as a DTD, are not
            // fetched while loading.
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.Load(confPath);
                if (xmlDocument != null)
                {
                    // Created before the root is checked, so a readable file whose root is not
                    // settings gives an empty StackNode, not null.
                    StackNode = new StackNode();
                    // The root element is read whether or not a declaration or comment comes first.
                    XmlNode xmlParentNode = xmlDocument.DocumentElement;
                    if (xmlParentNode != null)
                    {
                        // This root name check ignores case, as do all the element checks below.
                        if (xmlParentNode.Name.ToLower() == "settings".ToLower())
                        {
                            if (xmlParentNode.ChildNodes != null)
                            {
                                // Children other than stack and application, including comments
                                // and whitespace, are ignored. If several stack elements appear,
                                // each later one overwrites the scalar fields and adds its filters
                                // to the same lists.
                                foreach (XmlNode item in xmlParentNode.ChildNodes)
                                {
                                    if (item.Name.ToLower() == "stack".ToLower())
                                    {
                                        StackNode.Name = GetAttribute(item, "name");
                                        StackNode.StackPath = GetAttribute(item, "stack_path");
                                        StackNode.EnvVar = GetAttribute(item, "env_var");
                                        StackNode.Version = GetAttribute(item, "version");
                                        // Each named section adds its filter children to its own
                                        // list; the continue after each match skips the remaining
                                        // name checks.
                                        foreach (XmlNode childNode in item.ChildNodes)
                                        {
                                            if (childNode.Name.ToLower() == "stack_folders_signature".ToLower())
                                            {
                                                foreach (XmlNode innerNode in childNode.ChildNodes)
                                                {
                                                    // Only children named filter, in any case, count;
                                                    // other child nodes in a section are skipped.
                                                    if (innerNode.Name.ToLower() == "filter")
                                                    {
                                                        StackNode.StackFoldersSignature.Add
                                                            (new FilterNode(GetAttribute(innerNode, "name"), GetAttribute(innerNode, "type")));
                                                    }
                                                }
                                                continue;
                                            }

                                            if (childNode.Name.ToLower() == "tree_filters_folders".ToLower())
                                            {
                                                foreach (XmlNode innerNode in childNode.ChildNodes)
                                                {
                                                    if (innerNode.Name.ToLower() == "filter")
                                                    {
                                                        StackNode.TreeFilterNodesFolders.Add
                                                            (new FilterNode(GetAttribute(innerNode, "name"), GetAttribute(innerNode, "type")));
                                                    }
                                                }
                                                continue;
                                            }

                                            if (childNode.Name.ToLower() == "tree_filters_strings".ToLower())
                                            {
                                                foreach (XmlNode innerNode in childNode.ChildNodes)
                                                {
                                                    if (innerNode.Name.ToLower() == "filter")
                                                    {
                                                        StackNode.TreeFilterNodesStrings.Add
                                                            (new FilterNode(GetAttribute(innerNode, "name"), GetAttribute(innerNode, "type")));
                                                    }
                                                }
                                                continue;
                                            }

                                            if (childNode.Name.ToLower() == "copy_root_filters".ToLower())
                                            {
                                                foreach (XmlNode innerNode in childNode.ChildNodes)
                                                {
                                                    if (innerNode.Name.ToLower() == "filter")
                                                    {
                                                        StackNode.CopyRootFilterNodes.Add
                                                            (new FilterNode(GetAttribute(innerNode, "name"), GetAttribute(innerNode, "type")));
                                                    }
                                                }
                                                continue;
                                            }

                                            if (childNode.Name.ToLower() == "copy_ext_filters".ToLower())
                                            {
                                                foreach (XmlNode innerNode in childNode.ChildNodes)
                                                {
                                                    if (innerNode.Name.ToLower() == "filter")
                                                    {
                                                        StackNode.CopyExtFilterNodes.Add
                                                            (new FilterNode(GetAttribute(innerNode, "name"), GetAttribute(innerNode, "type")));
                                                    }
                                                }
                                            }
                                        }
                                        continue;
                                    }

                                    if (item.Name.ToLower() == "application".ToLower())
                                    {
                                        StackNode.Header = GetAttribute(item, "header");
                                        StackNode.HeaderExt = GetAttribute(item, "header_ext");
                                        StackNode.AppDefaultApp = GetAttribute(item, "default_app");
                                        StackNode.AppDefaultConf = GetAttribute(item, "default_conf");

                                        // Any value other than true ignoring case, including a
                                        // missing attribute that comes back as an empty string,
                                        // gives false.
                                        StackNode.AppUseEnvVar = GetAttribute(item, "use_env_var").ToLower() == "true".ToLower();
                                        StackNode.AppExpertMode = GetAttribute(item, "expert_mode").ToLower() == "true".ToLower();
                                        StackNode.AppOriginalFolder = GetAttribute(item, "original_folder").ToLower() == "true".ToLower();
                                        StackNode.ShowDebugLog = GetAttribute(item, "debug").ToLower() == "true".ToLower();
                                        StackNode.SaveLogFile = GetAttribute(item, "save_log").ToLower() == "true".ToLower();
                                    }
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }

            // Any exception while reading or filling is swallowed, so the caller gets either null,
            // when the file itself could not be loaded, or a node filled up to the point of
            // failure.
            return StackNode;
        }

        /// <summary>
        /// Scans the attributes in document order and returns the value of the first whose name
        /// matches ignoring case; returns an empty string when the node, its attributes or the name
        /// is null, or when nothing matches.
        /// </summary>
        public string GetAttribute(XmlNode xmlNode, string name)
        {
            if (xmlNode != null)
            {
                if (xmlNode.Attributes != null)
                {
                    if (name != null)
                    {
                        foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
                        {
                            if (xmlAttribute.Name.ToLower() == name.ToLower())
                            {
                                return xmlAttribute.Value;
                            }
                        }
                    }
                }
            }
            return "";
        }
    }
}
