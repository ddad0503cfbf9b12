using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Box2FlexConverter
{
    public class EclipseProjectRenamer
    {
        static string actualProjName = "LordevelTestSuite";
        static string sourceDirectory = string.Empty;
        static string targetProjectName = string.Empty;
        static bool hasErrors = false;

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
                    sourceDirectory =  "JSProjFiles" ;
                }
                if (string.IsNullOrEmpty(targetProjectName) || string.IsNullOrEmpty(sourceDirectory))
                {
                    Console.WriteLine("Usage :\n EclipseProjectRanamer <targetProjectName> [<Source project directory>]");
                }
                DirectoryInfo dir1 = new DirectoryInfo(sourceDirectory);

                if (dir1.Exists)
                {
                    Rename(dir1, true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                hasErrors = true;
            }
            if (hasErrors)
            {
                Console.ReadLine();
            }
        }

        public static void Rename(String sourceDirectory, String targetName, String oldProjectName)
        {
            actualProjName = oldProjectName;
            targetProjectName = targetName;
            DirectoryInfo dir1 = new DirectoryInfo(sourceDirectory);
            if (dir1.Exists)
            {
                Rename(dir1, true);
            }
        }
        /// <summary>
        /// Rename project
        /// </summary>
        /// <param name="dir1"></param>
        public static void Rename(DirectoryInfo dir1, bool renameProjName = false)
        {
            if (dir1.Exists)
            {
                FileInfo[] files = dir1.GetFiles();   // files
                foreach (FileInfo f in files)         // iterate through file info array
                {
                    /*Readonly files are ignored*/
                    if ((f.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        Logger.Log(MessageSourceType.Save, MessageType.Warning, "Readonly files cannot be altered " + f.FullName);
                        continue;
                    }
                    try
                    {
                        string newValue = string.Empty;
                        if (renameProjName)
                        {
                            if (f.Extension == ".js")
                                continue;
                            using (StreamReader streamReader = f.OpenText())
                            {
                                string content = streamReader.ReadToEnd();
                                if (content.Contains(actualProjName))
                                {
                                    Regex regex = new Regex(Regex.Escape(actualProjName));
                                    newValue = regex.Replace(content, targetProjectName.Replace("$", "$$"));
                                }
                                streamReader.Close();
                            }
                            if (!string.IsNullOrEmpty(newValue))
                            {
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
                        if (f.Name.Contains(actualProjName) && f.Extension != ".js")
                        {
                            string newFileName = f.Name.Replace(actualProjName, targetProjectName);
                            FileInfo newFile = f.CopyTo(f.Directory.FullName + Path.DirectorySeparatorChar + newFileName, true);
                            f.Delete();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        hasErrors = true;
                    }
                }

                DirectoryInfo[] dirs = dir1.GetDirectories();

                foreach (DirectoryInfo f in dirs)
                {
                    try
                    {
                        if (f.Name.Contains(actualProjName))
                        {
                            string path = f.Parent.FullName + Path.DirectorySeparatorChar + f.Name.Replace(actualProjName, targetProjectName);
                            f.MoveTo(path);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        hasErrors = true;
                    }
                    Rename(f, renameProjName);
                }
            }
        }
    }
}
