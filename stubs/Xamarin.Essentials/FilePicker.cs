// Stands in for Xamarin.Essentials.FilePicker: picks the file a test names, else the one the setting PELSATIX_PICK_FILE names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        readonly IDictionary<DevicePlatform, IEnumerable<string>> fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) => this.fileTypes = fileTypes;
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class FilePicker
    {
        static string picked;

        // Test-only: the file the user picks next (null: the user cancels, unless PELSATIX_PICK_FILE names one).
        public static void SetPickedFile(string path) => picked = path;

        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var path = picked ?? Environment.GetEnvironmentVariable("PELSATIX_PICK_FILE");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
        }
    }
}
