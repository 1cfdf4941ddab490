/*
 * Declares reading a typed object from a file path and saving one to it.
 */
namespace ZalviMex.Infrastructure.FileResolve
{
    public interface IFileResolver
    {
        T Resolve<T>(string filePath) where T : class, new();
        void Save<T>(string filePath, T obj) where T : class, new();
    }
}
