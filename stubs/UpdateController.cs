// A stand-in for the update controller library, which no registry serves. PublicKeyToken and
// UseHostAssemblyVersion are unused: Version is compared, and no signature is checked, since the
// key's private half isn't ours.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Kjs.AppLife.Update.Controller
{
    public enum ApplyUpdateOptions
    {
        NoAskApplyAndRestart
    }

    public class DownloadException : Exception
    {
        public DownloadException(Exception inner) : base(null, inner) { }
    }

    public class ValidationException : Exception
    {
        public ValidationException(Exception inner) : base(null, inner) { }
    }

    public class UpdateInfo
    {
        public Version Version { get; set; }
        public bool IsDownloaded { get; set; }
    }

    public class UpdateController : IDisposable
    {
        private readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly WebClient client = new WebClient();
        private ZipArchive package;

        public Guid ApplicationId { get; set; }
        public string UpdateLocation { get; set; }
        public string PublicKeyToken { get; set; }
        public bool UseHostAssemblyVersion { get; set; }
        public Version Version { get; set; }
        public UpdateInfo CurrentUpdate { get; private set; }

        // True the first time this Version runs; LastRun.txt keeps the version last run.
        public bool IsFirstRun
        {
            get
            {
                string record = Path.Combine(folder, "LastRun.txt");
                bool first = !File.Exists(record) || File.ReadAllText(record) != Version.ToString();
                File.WriteAllText(record, Version.ToString());
                return first;
            }
        }

        public bool CheckForUpdate()
        {
            string sequence = Download(() => client.DownloadString(UpdateLocation + "updates.txt"));
            CurrentUpdate = sequence.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => new UpdateInfo { Version = new Version(line) })
                .FirstOrDefault(update => update.Version > Version);
            return CurrentUpdate != null;
        }

        public void DownloadUpdate()
        {
            byte[] data = Download(() => client.DownloadData(UpdateLocation + CurrentUpdate.Version + ".zip"));
            try
            {
                package = new ZipArchive(new MemoryStream(data));
            }
            catch (InvalidDataException e)
            {
                throw new ValidationException(e);
            }
            CurrentUpdate.IsDownloaded = true;
        }

        // Writes the update's files over the program's, then starts the program again and ends.
        public void ApplyUpdate(ApplyUpdateOptions options)
        {
            foreach (ZipArchiveEntry entry in package.Entries)
            {
                string path = Path.Combine(folder, entry.FullName);
                // Unlinked, since the running program's file can't be overwritten in place.
                File.Delete(path);
                entry.ExtractToFile(path);
            }
            Process.Start(Assembly.GetEntryAssembly().Location);
            Environment.Exit(0);
        }

        public void Dispose()
        {
            package?.Dispose();
            client.Dispose();
        }

        private static T Download<T>(Func<T> download)
        {
            try
            {
                return download();
            }
            catch (WebException e)
            {
                throw new DownloadException(e);
            }
        }
    }
}
