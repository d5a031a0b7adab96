/*
 * Reads and writes files in the folder returned for Environment.SpecialFolder.MyDocuments. Every
 * filename is combined with that folder, so names are relative to it; only SaveBinaryFileWithPath
 * takes a full path as given.
 */
using System;
using System.IO;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.FileIO))]
namespace Evbelio.Mobile.Droid
{
    public class FileIO : IFileIO
    {
        public void SaveText(string filename, string text)
        {
            File.WriteAllText(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename), text);
        }

        public string LoadText(string filename)
        {
            return File.ReadAllText(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename));
        }

        public string GetLocalStoragePathToFile(string filename)
        {
            return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
        }

        public async Task SaveBinaryFile(string filename, System.IO.Stream stream)
        {
            string SavePath = GetLocalStoragePathToFile(filename);
            await SaveBinaryFileWithPath(SavePath, stream);
        }

        public async Task SaveBinaryFileWithPath(string Path, System.IO.Stream stream)
        {
            // An existing file is left untouched and the stream is not read, so saving the same
            // name twice keeps the first content.
            if (File.Exists(Path))
            {
                return;
            }

            // OpenWrite creates the file if it is missing, and the using block closes it after the
            // copy.
            using (FileStream fs = File.OpenWrite(Path))
            {
                await stream.CopyToAsync(fs);
            }
        }

        public async Task<string> CreateDirectory(string directory)
        {
            try
            {
                return await Task.Run(() =>
                {
                    // CreateDirectory also succeeds when the folder already exists and returns its
                    // full path. Any failure becomes an empty result instead of an exception.
                    return System.IO.Directory.CreateDirectory(GetLocalStoragePathToFile(directory)).FullName;
                });
            }
            catch
            {
                return "";
            }
        }

        public bool IsFilePresent(string filename)
        {
            return File.Exists(GetLocalStoragePathToFile(filename));
        }
    }
}
