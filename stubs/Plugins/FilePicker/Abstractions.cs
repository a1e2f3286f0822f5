// Stand-in for Plugin.FilePicker.Abstractions: the IFilePicker call and the FileData fields (FileName, FilePath, DataArray) that ListConfigurationViewModel uses.
using System.Threading.Tasks;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath, string fileName, byte[] dataArray)
        {
            FilePath = filePath;
            FileName = fileName;
            DataArray = dataArray;
        }

        /// <summary>The file's name, without its folder.</summary>
        public string FileName { get; }

        /// <summary>The file's full path.</summary>
        public string FilePath { get; }

        /// <summary>The file's content, read when it was picked.</summary>
        public byte[] DataArray { get; }
    }

    public interface IFilePicker
    {
        /// <summary>The picked file, or null when the user picked none.</summary>
        Task<FileData> PickFile();
    }
}
