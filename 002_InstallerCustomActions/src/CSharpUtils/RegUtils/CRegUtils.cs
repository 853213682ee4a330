/*
 * Registry helpers that read a string value, test whether a key exists, and delete a key tree,
 * under HKLM or HKEY_USERS. Each one catches exceptions and logs them, so failures come back as
 * null or false rather than as exceptions.
 */
using System;
using CSharpUtils.CSLogger;
using Microsoft.Win32;

namespace CSharpUtils.RegUtils
{
    /// <summary>
    /// HKCU paths are given under HKEY_USERS, starting with the user's SID.
    /// </summary>
    public enum HKMODE
    {
        HKLM,
        HKCU
    }

    public static class CRegUtils
    {
        /// <summary>
        /// Any mode other than HKLM maps to HKEY_USERS.
        /// </summary>
        private static RegistryKey Root(HKMODE mode)
        {
            return mode == HKMODE.HKLM ? Registry.LocalMachine : Registry.Users;
        }

        public static string RegReadKey(HKMODE mode, string path, string valueName, ILogger log)
        {
            try
            {
                using (RegistryKey key = Root(mode).OpenSubKey(path))
                {
                    // Only string values are returned. A missing key, a missing value, or a value
                    // that is not a string, such as a DWORD, gives null.
                    return key?.GetValue(valueName) as string;
                }
            }
            catch (Exception ex)
            {
                log?.Error($"RegReadKey {mode}\\{path}\\{valueName} failed: {ex.Message}");
                return null;
            }
        }

        public static bool RegCheckPathExists(HKMODE mode, string path, ILogger log)
        {
            try
            {
                using (RegistryKey key = Root(mode).OpenSubKey(path))
                {
                    return key != null;
                }
            }
            catch (Exception ex)
            {
                log?.Error($"RegCheckPathExists {mode}\\{path} failed: {ex.Message}");
                return false;
            }
        }

        public static bool RegDelSubKeyTree(HKMODE mode, string path, ILogger log)
        {
            try
            {
                // throwOnMissingSubKey is false, so a key that is already gone still returns true
                // and is logged as deleted.
                Root(mode).DeleteSubKeyTree(path, false);
                log?.Info($"Registry key deleted: {mode}\\{path}");
                return true;
            }
            catch (Exception ex)
            {
                log?.Error($"RegDelSubKeyTree {mode}\\{path} failed: {ex.Message}");
                return false;
            }
        }
    }
}
