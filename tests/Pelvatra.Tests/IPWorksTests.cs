/*
 * Round-trips files through IPWorks Zip archives in throwaway temp folders. Each test compresses
 * with one Zip instance, then opens the written archive with a second one, calls Scan to read its
 * entries, and checks them or extracts them. The first test gives each entry a relative folder
 * path and checks that extraction rebuilds that tree. The second lets IncludeFiles pick files by
 * wildcard and checks that only the match is stored, under its bare name.
 */
using System;
using System.IO;
using System.Linq;
using nsoftware.IPWorksZip;
using Xunit;

namespace Pelvatra.Tests
{
    public class IPWorksTests
    {
        static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own folder
            // under the temp path.
            string path = Path.Combine(Path.GetTempPath(), "ipworks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        // TorlaTix ZipOneWarningAndErros (relative paths) zips, OmegaSetupCore.ExtractMSGraphEmailDll unzips.
        [Fact]
        public void Zip_LogFolder_UnzipsToSameFiles()
        {
            string root = NewFolder();
            string logs = Path.Combine(root, "LOGS", "Warning_And_Errors");
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "a.txt"), "first");
            File.WriteAllText(Path.Combine(logs, "b.txt"), "second");
            string zipPath = Path.Combine(root, "logs.zip");

            using (Zip zip = new Zip())
            {
                zip.RuntimeLicense = "YOUR_IPWORKSZIP_RUNTIME_LICENSE";
                zip.ArchiveFile = zipPath;
                foreach (var file in Directory.GetFiles(logs, "*.txt"))
                {
                    ZIPFile zf = new ZIPFile();
                    zf.DecompressedName = file;
                    // The entry name carries the folder path, so extracting under ExtractToPath
                    // recreates PelvatraOmega\LOGS\Warning_And_Errors, the folder the assertions
                    // below read from.
                    zf.CompressedName = @"PelvatraOmega\LOGS\Warning_And_Errors\" + Path.GetFileName(file);
                    zip.Files.Add(zf);
                }
                zip.Compress();
            }

            string dest = Path.Combine(root, "out");
            using (Zip zip = new Zip())
            {
                zip.RuntimeLicense = "<IPWORKS_RUNTIME_LICENSE>";
                zip.ArchiveFile = zipPath;
                // Scan fills Files from the archive without extracting anything, so the count
                // check sees both entries written above.
                zip.Scan();
                Assert.Equal(2, zip.Files.Count);
                zip.ExtractToPath = dest;
                zip.ExtractAll();
            }

            string unzipped = Path.Combine(dest, "PelvatraOmega", "LOGS", "Warning_And_Errors");
            // Directory.GetFiles returns files in no set order, so the names are sorted before
            // they are compared.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Directory.GetFiles(unzipped).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("first", File.ReadAllText(Path.Combine(unzipped, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(unzipped, "b.txt")));
            // Deletes the whole temporary tree, including the archive and the extracted copy.
            Directory.Delete(root, true);
        }

        // TorlaTix without relative paths: IncludeFiles(folder + @"\" + "*.txt").
        [Fact]
        public void Zip_IncludeFiles_TakesOnlyMatchingFiles()
        {
            string root = NewFolder();
            File.WriteAllText(Path.Combine(root, "a.txt"), "x");
            File.WriteAllText(Path.Combine(root, "b.log"), "y");
            string zipPath = Path.Combine(root, "w.zip");

            using (Zip zip = new Zip())
            {
                zip.ArchiveFile = zipPath;
                // Only a.txt matches the wildcard; b.log in the same folder is left out.
                zip.IncludeFiles(root + @"\" + "*.txt");
                zip.Compress();
            }

            using (Zip zip = new Zip())
            {
                zip.ArchiveFile = zipPath;
                zip.Scan();
                // Assert.Single fails unless there is exactly one entry and returns that entry;
                // IncludeFiles stores the bare file name with no folder part.
                Assert.Equal("a.txt", Assert.Single(zip.Files).CompressedName);
            }
            Directory.Delete(root, true);
        }
    }
}
