// Stand-in for Xamarin.Essentials FilePicker: the "picked" file is the one the user names in the Host; none named = the user cancelled.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        public static FilePickerFileType Pdf { get; } = new FilePickerFileType();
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
            PlatformRequests.Add("FilePicker", path ?? "(cancelled)");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(Path.GetFullPath(path)));
        }
    }
}
