/*
 * Stores template files under the ReportTemplates folder of the work path, where a report's folder
 * mirrors its group chain by display name. Callers pass paths relative to that root. Delete,
 * Rename and the read methods join those paths to RootDirectory, and SaveContent returns the
 * relative path it wrote so it can be stored on a definition. GroupRepository must be set before
 * SaveContent, which walks up the parent groups to build the folder.
 */
using System;
using System.IO;
using System.Text;
using ZalviMex.Models;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class ReportTemplateFileService:IReportTemplateFileService
    {
        public IReportDefinitionGroupRepository GroupRepository { get; set; }

        public string RootDirectory
        {
            // Recomputed on every read from AppEnvironment.WorkPath.
            get { return System.IO.Path.Combine(AppEnvironment.WorkPath, "ReportTemplates"); }
        }

        /// <summary>
        /// 删除指定路径的模板文件
        /// </summary>
        /// <param name="relativePath"></param>
        public void Delete(string relativePath)
        {
            System.IO.File.Delete(GetFullPath(relativePath));
        }

        /// <summary>
        /// 重命名指定路径的模板文件
        /// </summary>
        /// <param name="oldPath">原文件路径</param>
        /// <param name="newPath">目标文件路径</param>
        public void Rename(string oldPath, string newPath)
        {
            // File.Move throws if a file already exists at the target path.
            System.IO.File.Move(GetFullPath(oldPath), GetFullPath(newPath));
        }

        public string GetFullPath(string relativePath)
        {
            // Path.Combine returns relativePath unchanged when it is already rooted.
            return Path.Combine(RootDirectory, relativePath);
        }

        /// <summary>
        /// 保存报表模板内容
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="name"></param>
        /// <param name="content"></param>
        /// <param name="cover">如果文件已存在，是否覆盖</param>
        /// <returns>保存的文件路径</returns>
        /// <exception cref="ZalviMexException"></exception>
        public string SaveContent(System.Guid groupId, string name, string content, bool cover)
        {
            var fullPath = GenerateFullPath(groupId, name);
            if (!Directory.Exists(Path.GetDirectoryName(fullPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            }
            var targetName = fullPath;
            // Without cover, a clash gets a numbered name: the four characters of ".mrt" are cut
            // off and 1, 2, … are tried in turn. For example, if Sales.mrt and Sales1.mrt exist,
            // Sales2.mrt is written.
            if (!cover && File.Exists(targetName))
            {
                //相同分组下面存在相同名称的报表
                //生成一个唯一的路径
                int index = 1;
                while (true)
                {
                    if (!File.Exists(targetName.Substring(0, targetName.Length - 4) + index + ".mrt"))
                        break;
                    index++;
                }
                targetName = targetName.Substring(0, targetName.Length - 4) + index + ".mrt";
            }
            // Encoding.UTF8.GetBytes writes no byte-order mark.
            var buffer = Encoding.UTF8.GetBytes(content);

            // FileMode.Create truncates an existing file, so with cover set the old content is
            // replaced.
            using (var fs = new FileStream(targetName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(buffer, 0, buffer.Length);
            }
            // Removes the root prefix and any leading separators. For example, root\A\B\Sales.mrt
            // becomes A\B\Sales.mrt, the form that GetFullPath and the read methods expect.
            return targetName.Replace(RootDirectory,string.Empty).Trim('\\', '/');
        }

        public async System.Threading.Tasks.Task<string> ReadContentAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            // Same checks and resolution as ReadContent, but the read is done asynchronously.
            path = Path.Combine(RootDirectory, path);
            if (!System.IO.File.Exists(path))
            {
                throw new ZalviMexException(string.Format("报表模板文件不存在：{0}！", path));
            }
            string content = string.Empty;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                content = await reader.ReadToEndAsync();
            }
            return content;
        }

        public string ReadContentSync(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            // Same as ReadContent: the path is relative to the root and must name an existing
            // file.
            path = Path.Combine(RootDirectory, path);
            if (!System.IO.File.Exists(path))
            {
                throw new ZalviMexException(string.Format("报表模板文件不存在：{0}！", path));
            }
            string content = string.Empty;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                content = reader.ReadToEnd();
            }
            return content;
        }

        /// <summary>
        /// 从指定的路径读取报表模板内容
        /// </summary>
        /// <param name="relativePath">相对于报表模板根目录的相对路径</param>
        /// <returns></returns>
        public string ReadContent(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentNullException("relativePath");
            }
            string fullPath = GetFullPath(relativePath);

            if (!System.IO.File.Exists(fullPath))
            {
                throw new ZalviMexException(string.Format("报表模板文件不存在：{0}！", fullPath));
            }
            string content = string.Empty;
            using(var reader=new StreamReader(new FileStream(fullPath,FileMode.Open,FileAccess.Read,FileShare.Read)))
            {
                content = reader.ReadToEnd();
            }
            return content;

        }

        private string GenerateFullPath(System.Guid groupId, string name)
        {
            var group = GroupRepository.Get(groupId);
            // An unknown group or an empty name gives an empty string instead of a path.
            if (group == null || string.IsNullOrEmpty(name)) return string.Empty;
            string relativePath = string.Empty;
            // Walks from the given group up to the top, putting each display name in front. Group
            // B under group A therefore gives A\B.
            while (group != null)
            {
                //填充报表分组目录
                relativePath = Path.Combine(group.DisplayName, relativePath);
                // The walk ends at a group with no ParentId, or at a parent id that the repository
                // cannot find.
                group = group.ParentId.HasValue ? GroupRepository.Get(group.ParentId.Value) : null;
            }
            // The extension is always ".mrt", which the numbering in SaveContent depends on.
            return Path.Combine(RootDirectory, relativePath, name + ".mrt");
        }
    }
}
