/*
 * Runs two private steps of ResultsSaveManager by reflection. One clones a segment template JSON
 * under a form-specific id and new KUID. The other copies an .sm folder from a loose-files input
 * folder into ConvertedFiles under the target folder. Each test works in its own temporary root,
 * and Dispose resets the shared settings that the copy test changes.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Box2FlexConverter.Tests
{
    // The save steps are private and the public ones log through the WPF log viewer: the steps are called by name
    public class ResultsSaveManagerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "results" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(root, true);
            // The copy test changes shared settings, so they are reset for the tests that follow.
            TestSettings.Initialize();
        }

        private static object Call(string method, params object[] args)
        {
            // The method is looked up by name on a fresh manager; an exception it throws reaches
            // the test wrapped in a TargetInvocationException.
            return typeof(ResultsSaveManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new ResultsSaveManager(), args);
        }

        [Fact]
        public void ClonedTemplateWithoutKUIDIsWrittenWithTheNewIDAndKUID()
        {
            Directory.CreateDirectory(root);
            string source = Path.Combine(root, "segTmpl.json");
            string dest = Path.Combine(root, "segTmplfrm1.json");
            File.WriteAllText(source, "{\"id\": \"segTmpl\", \"wType\": \"FlexContainer\", \"children\": [\"flxRow\"]}");
            XmlWidget template = new XmlWidget(null) { ID = "flxRow" };
            template.formID = "frm1";
            template.sectionTemplateKUID = KUIDHelper.generateKUID();

            // The arguments are the source file, the destination file, the template id, the form
            // id and the template widget; the call returns the KUID it wrote.
            string kuid = (string)Call("updateTemplateID", source, dest, "segTmpl", "frm1", template);

            JObject saved = JObject.Parse(File.ReadAllText(dest));
            // The form id is appended to each id: "segTmpl" + "frm1" gives "segTmplfrm1", and the
            // child "flxRow" gives "flxRowfrm1".
            Assert.Equal("segTmplfrm1", (string)saved["id"]);
            Assert.Equal("flxRowfrm1", (string)saved["children"][0]);
            // The source has no kuid key, yet the written file carries the returned one.
            Assert.Equal(kuid, (string)saved["kuid"]);
        }

        [Fact]
        public void SMFolderOfALooseFilesFolderIsCopiedIntoConvertedFiles()
        {
            string sm = Path.Combine(root, "in", "forms", "frmHome.sm");
            Directory.CreateDirectory(Path.Combine(sm, "hbox1"));
            File.WriteAllText(Path.Combine(sm, "frmHome.json"), "{}");
            File.WriteAllText(Path.Combine(sm, "hbox1", "lbl1.json"), "{}");
            AppSettings settings = TestSettings.Initialize();
            // Input comes from root/in as loose files, not from an Eclipse project; output goes to
            // root/out.
            settings.isInputEclipseProject = false;
            settings.sourceEclipseProjectPath = string.Empty;
            settings.looseFilesInputFolder = Path.Combine(root, "in");
            settings.jsTargetFolder = Path.Combine(root, "out");

            string copied = (string)Call("CopyOriginalSMFiles", new WidgetsFile(new DirectoryInfo(sm)));

            // The path relative to the input folder (forms/frmHome.sm) is kept under
            // out/ConvertedFiles, and nested folders and files come along.
            string expected = Path.Combine(root, "out", "ConvertedFiles", "forms", "frmHome.sm");
            Assert.Equal(expected, copied);
            Assert.True(File.Exists(Path.Combine(expected, "frmHome.json")));
            Assert.True(File.Exists(Path.Combine(expected, "hbox1", "lbl1.json")));
        }
    }
}
