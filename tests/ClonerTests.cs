/*
 * Checks the project cloner library against small files written to temporary folders. It covers
 * reading the shipped settings and a hand-written settings file, building combo names, and finding
 * and rewriting paths in IAR and KDS project files. It also covers mapping referenced files to
 * copy destinations, storing user settings, searching folders and the registry, and replacing text
 * inside a file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenericProjectCloner;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ClonerTests
    {
        private static string tempFile(string name, string text)
        {
            // A fresh random folder per call lets tests reuse a fixed file name such as
            // ProjectCloner.xml without clashing.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ShippedSettingsAllowIarAndKdsFolders()
        {
            // Reads the ProjectCloner.xml that is copied beside the test assembly.
            StackNode stack = new StackLoader().Load(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ProjectCloner.xml"));

            Assert.NotEqual("", stack.EnvVar);
            Assert.Equal(new[] { "iar", "kds" }, stack.TreeFilterNodesFolders.Where(f => f.Type == "allow").Select(f => f.Name));
            Assert.Equal("Project Cloner", stack.Header);
        }

        [Fact]
        public void SettingsWithoutDeclarationAreReadAndNoFileGivesNone()
        {
            // The file has no XML declaration and is still read. A missing file yields null rather
            // than an exception.
            string path = tempFile("ProjectCloner.xml", "<settings><stack name=\"s\"><tree_filters_folders><filter name=\"iar\" type=\"allow\"/></tree_filters_folders></stack></settings>");

            Assert.Equal("iar", new StackLoader().Load(path).TreeFilterNodesFolders.Single().Name);
            Assert.Null(new StackLoader().Load(path + ".missing"));
        }

        [Fact]
        public void ComboNamesDropRepeatedParts()
        {
            ComboItem app = new ComboItem("dev_composite_hid_mouse_hid_keyboard_bm", "", "IAR", "", "app");
            ComboItem conf = new ComboItem("usb_host", "usb_host_debug", "IAR", "", "conf");
            ComboItem full = new ComboItem("Demo", "_iar_Debug", "IAR", "", "full");

            // A part already present is dropped. The second hid goes, and usb_host is removed from
            // usb_host_debug, leaving debug behind the IAR prefix. The _iar_ in the last item is
            // left out because IAR already leads the name.
            Assert.Equal("dev_composite_hid_mouse_keyboard_bm", app.ToString());
            Assert.Equal("IAR_debug", conf.ToString());
            Assert.Equal("IAR_Demo_Debug", full.ToString());
            Assert.Equal("IAR_debug", new ComboItem("", "Debug", "IAR", "", "conf").ToString());
            Assert.Equal("IAR_debug", new ComboItem("usb__host", "usb_host_debug", "IAR", "", "conf").ToString());
        }

        [Fact]
        public void ProjectPathsAreFoundAndRewritten()
        {
            string ewp = tempFile("app.ewp", "<?xml version=\"1.0\"?><project><file><name>$PROJ_DIR$/../../src/main.c</name></file><option><state>$PROJ_DIR$/inc</state></option></project>");
            TreeNodeEx ewpNode = new TreeNodeExReader(ewp, XmlType.IAR).Node;

            // Only the file name is a path node; the option state is not reported as one.
            Assert.Equal(new[] { "$PROJ_DIR$/../../src/main.c" }, ewpNode.GetAllNodes(false).Where(n => n.Type == TreeNodeExType.Path).Select(n => n.Value));
            // Matching ignores case. Once rewritten, the node no longer answers to its old value,
            // and GetAllNodes(true) returns just that node with its NewValue.
            Assert.True(ewpNode.Replace("$proj_dir$/../../SRC/main.c", "$PROJ_DIR$/src/main.c"));
            Assert.False(ewpNode.Replace("$PROJ_DIR$/../../src/main.c", "$PROJ_DIR$/other.c"));
            Assert.Equal("$PROJ_DIR$/src/main.c", ewpNode.GetAllNodes(true).Single().NewValue);

            string project = tempFile(".project", "<?xml version=\"1.0\"?><projectDescription><linkedResources><link><name>src/main.c</name><locationURI>PARENT-2-PROJECT_LOC/src/main.c</locationURI></link></linkedResources></projectDescription>");
            TreeNodeEx projectNode = new TreeNodeExReader(project, XmlType.KDS).Node;

            Assert.Equal(new[] { "PARENT-2-PROJECT_LOC/src/main.c" }, projectNode.GetAllNodes(false).Where(n => n.Type == TreeNodeExType.Path).Select(n => n.Value));
            Assert.Null(new TreeNodeExReader(project + ".missing", XmlType.KDS).Node);
        }

        [Fact]
        public void ReferencedPathsKeepTheirPlaceBelowTheSourceFolder()
        {
            // The sdk folder is never created, since only path arithmetic is checked. The project
            // sits in sdk/app, so ../src/main.c resolves to sdk/src/main.c and keeps its place as
            // /out/src/main.c. The file ../../sdk_2/x.c lies outside sdk and is sent to /out
            // itself.
            string sdk = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "sdk");
            string ewp = tempFile("app.ewp", "<?xml version=\"1.0\"?><project><file><name>$PROJ_DIR$/../src/main.c</name></file>"
                + "<file><name>$PROJ_DIR$/../../sdk_2/x.c</name></file></project>");
            List<string> sources = new List<string>(), dests = new List<string>();

            new TreeNodeExReader(ewp, XmlType.IAR).Node.CopyOnlyEwpFiles(sdk, Path.Combine(sdk, "app"), "/out", "", false,
                ref sources, ref dests, new List<string>(), new List<string>(), false);

            Assert.Equal(new[] { Path.Combine(sdk, "src", "main.c"), Path.Combine(Path.GetDirectoryName(sdk), "sdk_2", "x.c") }, sources);
            Assert.Equal(new[] { "/out/src/main.c", "/out" }, dests);
        }

        [Fact]
        public void UserSettingsAreSavedAndReadBack()
        {
            string path = tempFile("settings.log", "");

            Utils.SetUserSetting(path, "LastDestPath", "C:\\Temp");
            Utils.SetUserSetting(path, "LastSourcePath", "C:\\SDK");
            // The second write replaces the earlier value of the same key rather than adding a
            // line.
            Utils.SetUserSetting(path, "LastSourcePath", "D:\\SDK_2");

            Assert.Equal("D:\\SDK_2", Utils.GetUserSetting(path, "LastSourcePath"));
            Assert.Equal("C:\\Temp", Utils.GetUserSetting(path, "LastDestPath"));
            Assert.Equal("", Utils.GetUserSetting(path + ".missing", "LastSourcePath"));

            // A key written without a colon is given its value, and the unrelated Width key
            // survives the rewrite.
            File.WriteAllText(path, "LastDestPath:C:\\Temp\nLastSourcePath\nWidth:3\n");
            Utils.SetUserSetting(path, "LastSourcePath", "C:\\SDK");
            Assert.Equal("C:\\SDK", Utils.GetUserSetting(path, "LastSourcePath"));
            Assert.Equal("3", Utils.GetUserSetting(path, "Width"));
        }

        [Fact]
        public void FilesAreFoundOnceAndRewrittenInPlace()
        {
            string ewp = tempFile("app.ewp", "<name>old</name>");
            string folder = Path.GetDirectoryName(ewp);
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "lib.ewp"), "");
            File.WriteAllText(Path.Combine(folder, "sub", ".project"), "");
            List<string> found = new List<string>();

            // Patterns are separated by semicolons and the search descends into subfolders. Each
            // of the three files is listed exactly once.
            Utils.SearchFilesInDir(folder, ref found, "*.ewp;.project", true);
            new Utils().ReplaceInFile(ewp, "old", "new");

            Assert.Equal(3, found.Count);
            Assert.Equal(3, found.Distinct().Count());
            Assert.Equal("<name>new</name>", File.ReadAllText(ewp));
            // Afterwards the folder holds only the edited file, so the rewrite leaves nothing
            // beside it.
            Assert.Equal(new[] { ewp }, Directory.GetFiles(folder));
        }

        [Fact]
        public void RegistrySearchLooksInEverySubkey()
        {
            // The value sits two levels down, in A\C, so the search has to go through the subkeys.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ClonerTests\A\C").SetValue("SdkPath", "C:\\SDK");
            string found = "", missing = "";

            Utils.SearchInRegistry(@"SOFTWARE\ClonerTests", "SdkPath", ref found);
            Utils.SearchInRegistry(@"SOFTWARE\ClonerTests\Missing", "SdkPath", ref missing);
            // The key tree is removed before the asserts, so a failing assert leaves nothing
            // behind. A missing root leaves the result as it was.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ClonerTests");

            Assert.Equal("C:\\SDK", found);
            Assert.Equal("", missing);
        }
    }
}
