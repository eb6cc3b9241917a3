/*
 * Builds the client's file locations from one root under the user profile: the settings folder and
 * a subfolder of it, the runtime log and the settings YAML inside it, and the license key directly
 * under the root.
 */
using System;
using System.IO;

namespace Jallavia.Breeze.Client.Core
{
    /// <summary>
    /// All paths are rooted at the user profile's .Jallavia folder and recomputed on each access;
    /// nothing here creates the folders.
    /// </summary>
    public static class BreezePaths
        {
            public class NoRootPathException : Exception
            {
                public NoRootPathException(string message) : base(message)
                {
                }
            }

            /// <summary>
            /// Every other path is built on this root, directly or through the settings folder, so
            /// changing it moves them all.
            /// </summary>
            public static string JallaviaPath => Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                ".Jallavia");
            
            public static string BreezeSettingsFolderPath => Path.Combine(
                JallaviaPath,
                "Breeze");
            public static string BreezeSonyFolderPath => Path.Combine(
                BreezeSettingsFolderPath,
                "Sony");
            public static string LogPath => Path.Combine(
                BreezeSettingsFolderPath,
                "BreezeRuntime.log");
            
            public static string LicenseFilePath => Path.Combine(
                JallaviaPath,
                "license.key");
            
            public static string SettingFilePath => Path.Combine(
                BreezeSettingsFolderPath,
                "Settings.yaml");
        }
}
