/*
 * Replaces one project name with another throughout a directory tree, in file contents, in file
 * names and in directory names. Rename(DirectoryInfo) handles one directory in three steps: it
 * rewrites the contents of writable non-.js files when renameProjName is set, then renames
 * writable non-.js files whose names hold the old name, then renames matching subdirectories and
 * recurses into each. The old and new names live in the static fields actualProjName and
 * targetProjectName, which every recursive call shares. The three-argument Rename therefore sets
 * both fields before it starts the walk. Any caught failure sets hasErrors, and the walk then goes
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Box2FlexConverter
{
    public class EclipseProjectRenamer
    {
        /// <summary>
        /// Default old name, used by Convert; the three-argument Rename overwrites it.
        /// </summary>
        static string actualProjName = "LordevelTestSuite";
        static string sourceDirectory = string.Empty;
        static string targetProjectName = string.Empty;
        /// <summary>
        /// Set by any caught exception and never reset, so once set it stays true for the rest of
        /// the process.
        /// </summary>
        static bool hasErrors = false;

        /// <summary>
        /// Command-line style entry: args[0] is the new project name and the optional args[1] is
        /// the source directory.
        /// </summary>
        static void Convert(string[] args)
        {
            try
            {
                if (args.Length > 0)
                {
                    targetProjectName = args[0];
                }
                if (args.Length > 1)
                {
                    sourceDirectory = args[1];
                }
                else
                {
                    // Default source directory when no second argument is given.
                    sourceDirectory =  "JSProjFiles" ;
                }
                if (string.IsNullOrEmpty(targetProjectName) || string.IsNullOrEmpty(sourceDirectory))
                {
                    Console.WriteLine("Usage :\n EclipseProjectRanamer <targetProjectName> [<Source project directory>]");
                }
                DirectoryInfo directory = new DirectoryInfo(sourceDirectory);

                // A missing directory is skipped without a message.
                if (directory.Exists)
                {
                    // Passes true so that file contents are rewritten as well as names.
                    Rename(directory, true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                hasErrors = true;
            }
            // When any step recorded an error, waits for a line of input before returning.
            if (hasErrors)
            {
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Stores both names in the shared static fields before walking, since the recursive
        /// overload reads them from there; the walk always rewrites contents.
        /// </summary>
        public static void Rename(String sourceDirectory, String targetName, String oldProjectName)
        {
            actualProjName = oldProjectName;
            targetProjectName = targetName;
            DirectoryInfo directory = new DirectoryInfo(sourceDirectory);
            if (directory.Exists)
            {
                Rename(directory, true);
            }
        }
        /// <summary>
        /// Rename project
        /// </summary>
        /// <param name="directory"></param>
        public static void Rename(DirectoryInfo directory, bool renameProjName = false)
        {
            // The same files array is used for both passes, so the content pass runs on every file
            // before any file is renamed.
            if (directory.Exists)
            {
                FileInfo[] files = directory.GetFiles();   // files
                foreach (FileInfo f in files)         // iterate through file info array
                {
                    /*Readonly files are ignored*/
                    if ((f.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // Read-only files are skipped in both passes.
                        Logger.Log(MessageSourceType.Save, MessageType.Warning, "Readonly files cannot be altered " + f.FullName);
                        continue;
                    }
                    try
                    {
                        string newValue = string.Empty;
                        // With renameProjName false, this first pass changes nothing and only the
                        // renaming pass does any work.
                        if (renameProjName)
                        {
                            if (f.Extension == ".js")
                                continue;
                            // The whole file is read as text into memory.
                            using (StreamReader streamReader = f.OpenText())
                            {
                                string content = streamReader.ReadToEnd();
                                if (content.Contains(actualProjName))
                                {
                                    // Regex.Escape makes the old name match literally, even if it
                                    // holds characters such as '.' or '+'.
                                    Regex regex = new Regex(Regex.Escape(actualProjName));
                                    // In a Regex.Replace replacement string '$' starts a
                                    // substitution, so each '$' is doubled; a target of "A$1" is
                                    // written as the literal "A$1".
                                    newValue = regex.Replace(content, targetProjectName.Replace("$", "$$"));
                                }
                                streamReader.Close();
                            }
                            // newValue stays empty when the old name was not found, and then the
                            // file is left untouched.
                            if (!string.IsNullOrEmpty(newValue))
                            {
                                // The file is deleted and created again under the same name with
                                // the replaced text.
                                f.Delete();
                                using (StreamWriter streamWriter = f.CreateText())
                                {
                                    streamWriter.Write(newValue);
                                    streamWriter.Close();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one file is logged and flagged, and the loop moves on to
                        // the next file.
                        Logger.Log(MessageSourceType.Save, MessageType.Warning, "Problem with writing new project name into file " + f.FullName);
                        Console.WriteLine(ex.Message);
                        hasErrors = true;
                    }

                }
                foreach (FileInfo f in files)         // iterate through file info array
                {
                    /*Readonly files are ignored*/
                    if ((f.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        Logger.Log(MessageSourceType.Save, MessageType.Warning, "Readonly files cannot be renamed " + f.FullName);
                        continue;
                    }
                    try
                    {
                        // The name check is case-sensitive, and .js files keep their names. Every
                        // occurrence is replaced: with old name "Old" and target "New",
                        // "Old_Old.txt" becomes "New_New.txt".
                        if (f.Name.Contains(actualProjName) && f.Extension != ".js")
                        {
                            string newFileName = f.Name.Replace(actualProjName, targetProjectName);
                            // Copying with overwrite set to true, then deleting, replaces any file
                            // that already has the new name.
                            f.CopyTo(f.Directory.FullName + Path.DirectorySeparatorChar + newFileName, true);
                            f.Delete();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        hasErrors = true;
                    }
                }

                // Subdirectories are listed after both file passes, so the files of this directory
                // are finished before the walk goes any deeper.
                DirectoryInfo[] dirs = directory.GetDirectories();

                foreach (DirectoryInfo subDirectory in dirs)
                {
                    try
                    {
                        if (subDirectory.Name.Contains(actualProjName))
                        {
                            // Builds the new path next to the old one; for example "Work/OldApp"
                            // becomes "Work/NewApp" when the old name is "Old" and the target is
                            // "New".
                            string path = subDirectory.Parent.FullName + Path.DirectorySeparatorChar + subDirectory.Name.Replace(actualProjName, targetProjectName);
                            // After MoveTo, the DirectoryInfo points at the new location, so the
                            // recursive call below walks the renamed directory.
                            subDirectory.MoveTo(path);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        hasErrors = true;
                    }
                    // Runs even if the move above threw, and then walks the directory under its
                    // old name, passing the same renameProjName flag down.
                    Rename(subDirectory, renameProjName);
                }
            }
        }
    }
}
