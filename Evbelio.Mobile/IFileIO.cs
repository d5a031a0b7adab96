/*
 * Platform file-storage contract: text save, load and existence checks by file name, local path
 * lookup, async binary saves by name or full path, and async directory creation.
 */
using System.Threading.Tasks;
using System.IO;

namespace Evbelio.Mobile
{
    public interface IFileIO
    {
        void SaveText(string filename, string text);
        string LoadText(string filename);
        bool IsFilePresent(string filename);

        string GetLocalStoragePathToFile(string filename);

        Task SaveBinaryFile(string filename, Stream stream);
        Task SaveBinaryFileWithPath(string Path, Stream stream);

        Task<string> CreateDirectory(string directory);
    }
}
