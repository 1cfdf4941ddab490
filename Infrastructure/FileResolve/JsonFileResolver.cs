/*
 * Stores objects as whole-file text through DomainModelSerializer. Resolve reads the entire file
 * under a shared read lock and deserializes it. Save serializes the object and replaces the file.
 */
using ZalviMex.Infrastructure.Helpers;
using System.IO;

namespace ZalviMex.Infrastructure.FileResolve
{
    public class JsonFileResolver : IFileResolver
    {
        public T Resolve<T>(string filePath) where T : class, new()
        {
            if (!File.Exists(filePath))
            {
                // A missing file gives null instead of throwing, and so does an empty or
                // whitespace-only file below.
                return default(T);
            }

            T deserialize = default(T);
            string content = string.Empty;
            using (StreamReader sr = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                content = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(content))
            {
                deserialize = DomainModelSerializer.Deserialize<T>(content);
            }

            return deserialize;
        }

        public void Save<T>(string filePath, T obj) where T : class, new()
        {
            // A null object is skipped, so any existing file stays untouched.
            if (obj == null)
            {
                return;
            }

            // The parent folder is created first so a new path can be written; a bare file name
            // has no directory part.
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string serialize = DomainModelSerializer.Serialize(obj);
            // FileMode.Create truncates any existing file, and FileShare.None keeps other readers
            // out while writing.
            using (StreamWriter sw = new StreamWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None)))
            {
                sw.Write(serialize);
            }
        }
    }
}
