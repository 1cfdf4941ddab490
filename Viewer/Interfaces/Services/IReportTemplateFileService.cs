/*
 * Contract for template files under a root directory: resolving, deleting and renaming by relative
 * path, saving content into a group by name with an overwrite flag, and reading content.
 */
using System;
using System.Threading.Tasks;

namespace ZalviMex.Viewer.Interfaces.Services
{
    /// <summary>
    /// 报表模板文件服务
    /// </summary>
    public interface IReportTemplateFileService
    {
        string RootDirectory { get; }
        void Delete(string relativePath);
        void Rename(string oldPath, string newPath);
        string GetFullPath(string relativePath);
        string SaveContent(Guid groupId, string name, string content, bool cover);
        Task<string> ReadContentAsync(string path);
        string ReadContentSync(string path);
        string ReadContent(string relativePath);
    }
}
