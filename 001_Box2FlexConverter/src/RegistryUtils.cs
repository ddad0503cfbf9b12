/*
 * Stores and reads the converter's settings under a per-user registry key. A most-recently-used
 * project list is kept in an MRU subkey. Per-platform paths are kept in a subkey named after the
 * platform, and the last saved platform name sits in a Platform value at the root. RegPlatform
 * carries one platform's name and three path values between the registry and callers. Every method
 * catches all exceptions, so readers return null and writers return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;


namespace Box2FlexConverter 
{
    public class RegPlatform 
    {
        /// <summary>
        /// Fields start empty, but the readers assign GetValue results with as string, so a missing
        /// registry value leaves null rather than an empty string.
        /// </summary>
        public string PlatformName = string.Empty;
        public string WidgetDataFilePath = string.Empty;
        public string SourceEclipseProjectPath = string.Empty;
        public string JSTargetFolderName = string.Empty;
    }

    public class RegistryUtils
    {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER; each method opens this key first.
        /// </summary>
        protected static string regPath_ = "Software\\BoxApplicationConverter";

        public static List<String> GetRecentProjects()
        {
            try
            {
                List<String> projects = new List<String>();
                // Opened read-only; a missing root key returns null, while a root without an MRU
                // subkey returns an empty list.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(regPath_);
                if (rk != null)
                {
                    rk = rk.OpenSubKey("MRU");
                    if (rk != null)
                    {
                        // Values are read by the names 0, 1, 2 and so on up to ValueCount minus
                        // one, matching the names SaveMRU writes; a value that is missing or not a
                        // string adds null.
                        for (int i = 0; i < rk.ValueCount; i++)
                        {
                            projects.Add(rk.GetValue(i.ToString()) as string);
                        }
                    }
                    return projects;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static bool SaveMRU(List<String> mruList)
        {
            bool retVal = true;
            try
            {
                // Opened writable, and created if absent, so the first save builds the whole key
                // path.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(regPath_, true);

                if (rk == null)
                {
                    rk = Registry.CurrentUser.CreateSubKey(regPath_);
                }

                if(rk != null)
                {
                    RegistryKey wrKey = rk.OpenSubKey("MRU", true);
                    if (wrKey == null)
                    {
                        wrKey = rk.CreateSubKey("MRU", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }

                    rk = wrKey;
                }

                if (rk != null)
                {
                    if (mruList != null)
                    {
                        for (int i = 0; i < mruList.Count; i ++)
                        {
                            // At most ten entries are stored, as values 0 to 9; a list of twelve
                            // writes only its first ten.
                            if (i == 10)
                                break;
                            rk.SetValue(i.ToString(), mruList[i], RegistryValueKind.String);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any registry failure is reported only through the false return.
                retVal = false;
            }

            return retVal;
        }

        public static RegPlatform GetAppPath()
        {
            try
            {
                RegPlatform regpath = new RegPlatform();
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(regPath_);
                if (rk != null)
                {
                    // The stored platform name selects the subkey to read; if Platform is absent,
                    // OpenSubKey receives null and throws, and the catch returns null.
                    string platform = rk.GetValue("Platform") as string;
                    regpath.PlatformName = platform;
                    rk = rk.OpenSubKey(platform);
                    // If the platform subkey is missing, the result still carries the name, with
                    // its path fields left empty.
                    if (rk != null)
                    {
                        regpath.WidgetDataFilePath = rk.GetValue("WidgetDataFilePath") as string;
                        regpath.SourceEclipseProjectPath = rk.GetValue("SourceCodePath") as string;
                        regpath.JSTargetFolderName = rk.GetValue("JSTargetFolderName") as string;
                    }

                    return regpath;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static RegPlatform GetAppPath(string currentPlatform)
        {
            try
            {
                // Unlike the parameterless overload, this returns null unless the named platform's
                // subkey exists, and it does not read the Platform value.
                if(!string.IsNullOrEmpty(currentPlatform))
                {
                    RegistryKey rk = Registry.CurrentUser;
                    if (rk != null)
                    {
                        rk = rk.OpenSubKey(regPath_);
                        if (rk != null)
                        {
                            rk = rk.OpenSubKey(currentPlatform);
                            if (rk != null)
                            {
                                RegPlatform regpath = new RegPlatform();
                                regpath.PlatformName = currentPlatform;
                                regpath.WidgetDataFilePath = rk.GetValue("WidgetDataFilePath") as string;
                                regpath.SourceEclipseProjectPath = rk.GetValue("SourceCodePath") as string;
                                regpath.JSTargetFolderName = rk.GetValue("JSTargetFolderName") as string;
                                return regpath;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static bool SetAppPath(string platformName, string widgetDataFilePath, string sourceCodeRootPath, string jsTargetFolderName)
        {
            bool retVal = true;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(regPath_, true);

                if (rk == null)
                {
                    rk = Registry.CurrentUser.CreateSubKey(regPath_);
                }

                if (rk != null)
                {
                    // Records this platform as the current one for the parameterless GetAppPath
                    // before its paths are written.
                    rk.SetValue("Platform", platformName, RegistryValueKind.String);
                    RegistryKey wrKey = rk.OpenSubKey(platformName, true);
                    if (wrKey == null)
                    {
                        wrKey = rk.CreateSubKey(platformName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }
                    rk = wrKey;
                }


                if (rk != null)
                {
                    // SetValue rejects a null value, so a null path stops the writes part-way and
                    // the method returns false.
                    rk.SetValue("WidgetDataFilePath", widgetDataFilePath, RegistryValueKind.String);
                    rk.SetValue("SourceCodePath", sourceCodeRootPath, RegistryValueKind.String);
                    rk.SetValue("JSTargetFolderName", jsTargetFolderName, RegistryValueKind.String);
                }
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }
    }
}
