/*
 * Reads a .js file in two passes. First, each constructor call becomes a JSWidget, built from its
 * type, offset, full call text and assigned variable. Next, the add(...) calls of each kept
 * widget's variable link the still parentless widgets they name as its children.
 * InitializeRootNodes runs only after all links are made.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Box2FlexConverter
{
    /// <summary>
    /// A .js file: each `new kony.ui.X(...)` constructor in it is a JSWidget; a widget's children
    /// are the widgets passed to its variable's add(...) calls.
    /// </summary>
    public class JSFile : WidgetsFile
    {
        public string fileName;

        public JSFile(FileInfo fileInfo)
            : base(fileInfo)
        {
            fileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
        }

        public void Parse()
        {
            string fileContent = File.ReadAllText(fileFullPath);
            Regex funcRegex = new Regex(@"new[ ]+(kony.ui.[a-zA-Z0-9_]+)[ ]*\(", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in funcRegex.Matches(fileContent))
            {
                JSWidget widget = new JSWidget();
                widget.Type = m.Groups[1].Value;
                widget.IndexInFile = m.Index;
                widget.CtorDeclaration = GetConstructorString(m.Groups[1], fileContent);
                widget.ObjectName = GetAssignedVariable(fileContent, m.Index);
                widget.Initialize();
                // A constructor that Initialize marks invalid or leaves without an ID never joins
                // the list, so it can be neither parent nor child.
                if (!widget.invalidWidget && widget.ID != null)
                    AllWidgetCtors.Add(widget);
            }

            foreach (CodeWidget parent in AllWidgetCtors)
            {
                if (string.IsNullOrEmpty(parent.ObjectName))
                    continue;
                // The lookbehind keeps a longer name ending in the same text, such as top.box1 or
                // xbox1 for box1, from matching; the arguments end at the first ')'.
                Regex addRegex = new Regex(@"(?<![\w$.])" + Regex.Escape(parent.ObjectName) + @"\.add\s*\(([^)]*)\)");
                foreach (Match m in addRegex.Matches(fileContent))
                {
                    foreach (string argument in m.Groups[1].Value.Split(','))
                    {
                        string name = argument.Trim();
                        // A widget takes only its first parent, since one already linked is
                        // skipped. OldIndex is the count before adding, so form.add(a, b) gives a
                        // 0 and b 1.
                        CodeWidget child = AllWidgetCtors.Find(x => x.ObjectName == name && x != parent && x.Parent == null);
                        if (child != null)
                        {
                            child.OldIndex = parent.Children.Count;
                            parent.AddChild(child);
                        }
                    }
                }
            }
            InitializeRootNodes();
        }

        // The constructor call from the widget type to its closing parenthesis, as 003's SMMerger reads it
        private static string GetConstructorString(Capture c, string fileContent)
        {
            StringBuilder fullCtorString = new StringBuilder();
            fullCtorString.Append(c.Value);
            int pCounter = 0;
            // Depth counting starts after the type name, and the call ends at the ')' that brings
            // it back to 0. For kony.ui.Label({id: "l"}, {}) the result is the whole call plus
            // ';'. An unbalanced call runs to the end of the file.
            for (int index = c.Index + c.Length; index < fileContent.Length; index++)
            {
                fullCtorString.Append(fileContent[index]);
                if (fileContent[index] == '(')
                {
                    pCounter++;
                }
                else if (fileContent[index] == ')')
                {
                    pCounter--;
                }
                if (pCounter == 0 && fileContent[index] == ')')
                {
                    break;
                }
            }
            if (!fullCtorString.ToString().EndsWith(";"))
            {
                fullCtorString.Append(";");
            }
            return fullCtorString.ToString();
        }

        // The variable in "name = new kony.ui.X(", or null when the constructor is not assigned
        private static string GetAssignedVariable(string fileContent, int ctorIndex)
        {
            int index = ctorIndex - 1;
            while (index >= 0 && char.IsWhiteSpace(fileContent[index]))
                index--;
            // Only a single '=' counts, since ==, !=, <= and >= before the constructor mean a
            // comparison and return null.
            if (index < 0 || fileContent[index] != '=' || (index > 0 && "=!<>".IndexOf(fileContent[index - 1]) >= 0))
                return null;
            index--;
            while (index >= 0 && char.IsWhiteSpace(fileContent[index]))
                index--;
            int end = index;
            // Dots belong to the name, so "this.view.box = new kony.ui.Box(" gives
            // "this.view.box"; with no name before '=' the result is null.
            while (index >= 0 && (char.IsLetterOrDigit(fileContent[index]) || fileContent[index] == '_' || fileContent[index] == '$' || fileContent[index] == '.'))
                index--;
            return end > index ? fileContent.Substring(index + 1, end - index) : null;
        }
    }
}
