// Stands in for nsoftware IPWorks Zip's Zip component and its ZIPFile entries (IPWorks Zip is not
// served): the archive is written and read with System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace nsoftware.IPWorksZip
{
    public class ZIPFile
    {
        /// <summary>The file on disk.</summary>
        public string DecompressedName { get; set; }
        /// <summary>The name in the archive; '\' is stored as '/'.</summary>
        public string CompressedName { get; set; }
    }

    public class Zip : IDisposable
    {
        public string RuntimeLicense { get; set; }
        public string ArchiveFile { get; set; }
        public string ExtractToPath { get; set; }
        public List<ZIPFile> Files { get; } = new List<ZIPFile>();

        /// <summary>
        /// Adds to Files the files matching each '|'-separated path, whose last part may hold
        /// wildcards; each is stored under its file name.
        /// </summary>
        public void IncludeFiles(string files)
        {
            foreach (string spec in files.Split('|'))
            {
                int i = spec.LastIndexOfAny(new char[] { '\\', '/' });
                foreach (string file in Directory.GetFiles(i < 0 ? "." : spec.Substring(0, i), spec.Substring(i + 1)))
                    Files.Add(new ZIPFile { DecompressedName = file, CompressedName = Path.GetFileName(file) });
            }
        }

        /// <summary>
        /// Writes ArchiveFile anew from Files. Files are read while others may still write them.
        /// </summary>
        public void Compress()
        {
            using (ZipArchive archive = new ZipArchive(File.Create(ArchiveFile), ZipArchiveMode.Create))
            {
                foreach (ZIPFile file in Files)
                {
                    ZipArchiveEntry entry = archive.CreateEntry(file.CompressedName.Replace('\\', '/'));
                    entry.LastWriteTime = File.GetLastWriteTime(file.DecompressedName);
                    using (FileStream input = new FileStream(file.DecompressedName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (Stream output = entry.Open())
                        input.CopyTo(output);
                }
            }
        }

        /// <summary>
        /// Reads the entries of ArchiveFile into Files.
        /// </summary>
        public void Scan()
        {
            Files.Clear();
            using (ZipArchive archive = ZipFile.OpenRead(ArchiveFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                    Files.Add(new ZIPFile { CompressedName = entry.FullName });
            }
        }

        /// <summary>
        /// Extracts every entry of ArchiveFile below ExtractToPath, overwriting files there.
        /// </summary>
        public void ExtractAll()
        {
            ZipFile.ExtractToDirectory(ArchiveFile, ExtractToPath, true);
        }

        public void Dispose()
        {
        }
    }
}
