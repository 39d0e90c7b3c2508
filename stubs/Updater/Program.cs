// Stand-in for BraroVel.Updater.exe, the updater program that NewVersion starts from the program's
// folder with the URL of the update archive: it downloads the archive and unpacks it into its own
// folder, replacing the files there.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace BraroVel.Updater
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: BraroVel.Updater <archive url>");
                return 2;
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                byte[] archive = new WebClient().DownloadData(args[0]);
                using (ZipArchive zip = new ZipArchive(new MemoryStream(archive)))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string path = Path.Combine(folder, entry.FullName);
                        if (entry.Name.Length == 0)
                        {
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (Stream input = entry.Open())
                        using (Stream output = File.Create(path))
                        {
                            input.CopyTo(output);
                        }
                        Console.WriteLine("updated " + entry.FullName);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("update failed: " + ex.Message);
                return 1;
            }
        }
    }
}
