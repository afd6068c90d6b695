// Stand-in for Xamarin.Essentials FilePicker: the "picked" file is the one the user names in the Host; none named = the user cancelled.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        public FilePickerFileType(params string[] extensions) => Extensions = extensions;

        public IEnumerable<string> Extensions { get; }

        public static FilePickerFileType Pdf { get; } = new FilePickerFileType(".pdf");
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }
        public string FileName { get; }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public static class FilePicker
    {
        // The file the user will pick next (set by the Host); used once.
        public static string NextFile { get; set; }

        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var path = NextFile;
            NextFile = null;
            PlatformRequests.Add("FilePicker", path ?? "(cancelled)", options);
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(Path.GetFullPath(path)));
        }
    }
}
