using System.Collections.Generic;
using System.IO;

namespace Box2FlexConverter
{
    /// <summary>
    /// A source file (.js, .kl) or .sm folder and the code widgets parsed from it.
    /// </summary>
    public class WidgetsFile
    {
        public string fileFullPath;
        // The top widgets of the file by ID: the converter starts from them
        public Dictionary<string, CodeWidget> RootWidgetCtors = new Dictionary<string, CodeWidget>();
        public List<CodeWidget> AllWidgetCtors = new List<CodeWidget>();
        // Where each widget of an .sm folder was read from
        public List<WidgetIndData> allImpDataOfWidget = new List<WidgetIndData>();

        public bool IsTemplateFile { get; private set; }

        public WidgetsFile(FileSystemInfo info)
        {
            fileFullPath = info.FullName;
            // Called here so IsTemplateFile holds from construction.
            GetIsTemplateFile();
        }

        /// <summary>
        /// A file is a template (segment row, header, footer...) when it lies under a templates folder.
        /// </summary>
        public bool GetIsTemplateFile()
        {
            // Separators are normalized and the path is lowercased, so "C:\App\Templates\row.kl"
            // matches. Only a folder named templates counts, not a file name.
            string path = fileFullPath.Replace('\\', '/').ToLower();
            IsTemplateFile = path.Contains("/templates/");
            return IsTemplateFile;
        }

        /// <summary>
        /// Widgets with no parent become roots. For a duplicate ID the first widget is kept, and
        /// repeat calls add nothing already present.
        /// </summary>
        protected virtual void InitializeRootNodes()
        {
            foreach (CodeWidget widget in AllWidgetCtors)
            {
                if (widget.Parent == null && !RootWidgetCtors.ContainsKey(widget.ID))
                    RootWidgetCtors.Add(widget.ID, widget);
            }
        }
    }
}
