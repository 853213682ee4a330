/*
 * Opens the zip file for reading when constructed, and ExtractToDirectory writes each entry under
 * the given directory, replacing existing files. Dispose releases the archive, so extraction must
 * happen before it.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace CSharpUtils
{
    /// <summary>
    /// Opens a zip archive and extracts it, overwriting files that are already there.
    /// </summary>
    public class Unzip : IDisposable
    {
        private readonly ZipArchive archive;

        public Unzip(string zipPath)
        {
            archive = ZipFile.OpenRead(zipPath);
        }

        public void ExtractToDirectory(string directory)
        {
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                string target = Path.Combine(directory, entry.FullName);
                // Entry names that end in a slash are folders and hold no data, so only the
                // directory is created.
                if (entry.FullName.EndsWith("/"))
                {
                    Directory.CreateDirectory(target);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                entry.ExtractToFile(target, true);
            }
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
