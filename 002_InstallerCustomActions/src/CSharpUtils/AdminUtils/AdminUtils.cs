using System;
using System.IO;
using System.Text;
using CSharpUtils.CSLogger;

namespace CSharpUtils.AdminUtils
{
    public static class AdminUtils
    {
        /// <summary>
        /// Writes the shell link "&lt;shortcutDirectory&gt;\&lt;shortcutName&gt;" to targetDir\exeName, starting
        /// in targetDir. runAsAdmin sets the link's run-as-administrator flag.
        /// </summary>
        public static bool CreateShortcut(string shortcutName, string shortcutDirectory, string targetDir, string exeName, bool runAsAdmin, ILogger log)
        {
            try
            {
                string target = Path.Combine(targetDir, exeName);
                string linkPath = Path.Combine(shortcutDirectory, shortcutName);
                if (!string.IsNullOrEmpty(shortcutDirectory))
                    Directory.CreateDirectory(shortcutDirectory);
                File.WriteAllBytes(linkPath, BuildShellLink(target, targetDir, runAsAdmin));
                log?.Info($"Shortcut created: {linkPath} -> {target}");
                return true;
            }
            catch (Exception ex)
            {
                log?.Error($"CreateShortcut {shortcutName} failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// A shell link (MS-SHLLINK) holding the target as a LinkInfo local base path and the
        /// working directory as a Unicode string.
        /// </summary>
        private static byte[] BuildShellLink(string target, string workingDir, bool runAsAdmin)
        {
            const int HasLinkInfo = 0x2, HasWorkingDir = 0x10, IsUnicode = 0x80, RunAsUser = 0x2000;
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write(0x4C);
                w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                w.Write(HasLinkInfo | HasWorkingDir | IsUnicode | (runAsAdmin ? RunAsUser : 0));
                w.Write(0x20); // FILE_ATTRIBUTE_ARCHIVE
                w.Write(new byte[24]); // creation, access and write times
                w.Write(0); // file size
                w.Write(0); // icon index
                w.Write(1); // SW_SHOWNORMAL
                w.Write((short)0); // hot key
                w.Write(new byte[10]); // reserved

                byte[] basePath = Encoding.Default.GetBytes(target + "\0");
                const int headerSize = 0x1C, volumeIdSize = 0x11;
                w.Write(headerSize + volumeIdSize + basePath.Length + 1);
                w.Write(headerSize);
                w.Write(1); // VolumeIDAndLocalBasePath
                w.Write(headerSize);
                w.Write(headerSize + volumeIdSize);
                w.Write(0); // no network path
                w.Write(headerSize + volumeIdSize + basePath.Length);
                w.Write(volumeIdSize);
                w.Write(3); // DRIVE_FIXED
                w.Write(0); // serial number
                w.Write(0x10); // label offset
                w.Write((byte)0); // empty label
                w.Write(basePath);
                w.Write((byte)0); // empty common path suffix

                w.Write((short)workingDir.Length);
                w.Write(Encoding.Unicode.GetBytes(workingDir));
                w.Write(0); // terminal block
                return ms.ToArray();
            }
        }
    }
}
