/*
 * Turns an XML file into a TreeNodeEx tree that mirrors the XML: an unnamed root holds one node
 * per top-level XML node, each node carries its XML name and value, and its child nodes are
 * followed by one node per attribute. Every node is tagged with the same XmlType. The tree is kept
 * in the Node field, which the constructor fills when the file exists and which the public and
 * document-level Load overloads also assign.
 */
using System.Xml;
using System.IO;

namespace GenericProjectCloner
{
    public class TreeNodeExReader
    {
        public TreeNodeEx Node;

        public TreeNodeExReader(string filePath, XmlType xmlType)
        {
            // An empty or missing path leaves Node null.
            if (filePath != "")
                if (File.Exists(filePath))
                {
                    Node = Load(filePath, xmlType);
                }
        }

        public TreeNodeEx Load(string filePath, XmlType xmlType)
        {
            if (filePath != "")
                if (File.Exists(filePath))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    try
                    {
                        xmlDocument.Load(filePath);

                        Node = Load(xmlDocument, xmlType);
                    }
                    catch (System.Exception)
                    {

                    }
                }

            // When the file is missing or parsing fails, Node keeps whatever it held before; an
            // exception thrown after the root is created leaves a partly built tree.
            return Node;
        }

        private TreeNodeEx Load(XmlDocument xmlDocument, XmlType xmlType)
        {
            Node = new TreeNodeEx("", "", xmlType);

            if (xmlDocument != null)
            {
                // Document children include the XML declaration and comments as well as the root
                // element, so each becomes a top-level node.
                foreach (XmlNode innerNode in xmlDocument.ChildNodes)
                {
                    TreeNodeEx itemNode = Load(innerNode, xmlType);
                    Node.Add(itemNode);
                }
            }

            return Node;
        }

        private TreeNodeEx Load(XmlNode xmlNode, XmlType xmlType)
        {
            // Element nodes have a null Value, while text, comment and attribute nodes carry their
            // text.
            TreeNodeEx node = new TreeNodeEx(xmlNode.Name, xmlNode.Value, xmlType);

            if (xmlNode.ChildNodes != null)
            {
                foreach (XmlNode innerNode in xmlNode.ChildNodes)
                {
                    TreeNodeEx itemNode = Load(innerNode, xmlType);
                    node.Add(itemNode);
                }
            }

            if (xmlNode.Attributes != null)
            {
                foreach (XmlAttribute innerNode in xmlNode.Attributes)
                {
                    string text = innerNode.Value;
                    if (text != null)
                    {
                        // A value with a slash or backslash is cut at double quotes and replaced
                        // by the longest piece that has a slash, ties going to the later one; with
                        // no quotes the whole value is kept. Example: cmd "C:\a\b.h" "x/y" keeps
                        // C:\a\b.h, since 8 characters beat 3.
                        if (text.Contains("\\") || text.Contains("/"))
                        {
                            string path = "";
                            foreach (string item in text.Split('"'))
                            {
                                if (item.Contains("\\") || item.Contains("/"))
                                {
                                    if (path.Length <= item.Length)
                                    {
                                        path = item;
                                    }
                                }
                            }
                            text = path;
                        }
                    }

                    TreeNodeEx itemNode = new TreeNodeEx(innerNode.Name, text, xmlType);
                    node.Add(itemNode);
                }
            }

            return node;
        }
    }
}
