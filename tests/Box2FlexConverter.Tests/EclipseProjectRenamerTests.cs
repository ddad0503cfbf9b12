/*
 * Runs EclipseProjectRenamer.Rename over a small project tree in a temporary folder. It checks
 * that the old name is replaced in file contents, file names and folder names, including nested
 * folders, while .js files stay as they were.
 */
using System;
using System.IO;
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class EclipseProjectRenamerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each run gets its own folder; Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "renamer" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void RenameReplacesTheProjectNameInFileContentsFileNamesAndFolders()
        {
            Directory.CreateDirectory(Path.Combine(root, "OldApp_res", "inner"));
            File.WriteAllText(Path.Combine(root, ".project"), "<name>OldApp</name>");
            File.WriteAllText(Path.Combine(root, "OldApp.properties"), "app=OldApp");
            File.WriteAllText(Path.Combine(root, "OldApp_res", "inner", "info.txt"), "OldApp OldApp");
            File.WriteAllText(Path.Combine(root, "OldApp.js"), "var app = 'OldApp';");

            // The new name comes before the old one in the argument order.
            EclipseProjectRenamer.Rename(root, "NewApp", "OldApp");

            Assert.Equal("<name>NewApp</name>", File.ReadAllText(Path.Combine(root, ".project")));
            Assert.False(File.Exists(Path.Combine(root, "OldApp.properties")));
            Assert.Equal("app=NewApp", File.ReadAllText(Path.Combine(root, "NewApp.properties")));
            // The folder is renamed, and the file two levels down under it has its contents
            // rewritten too.
            Assert.False(Directory.Exists(Path.Combine(root, "OldApp_res")));
            Assert.Equal("NewApp NewApp", File.ReadAllText(Path.Combine(root, "NewApp_res", "inner", "info.txt")));
            // .js files keep their names and contents
            Assert.Equal("var app = 'OldApp';", File.ReadAllText(Path.Combine(root, "OldApp.js")));
        }
    }
}
