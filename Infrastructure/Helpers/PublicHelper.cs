/*
 * Provides string and folder helpers for exporting a folder from a Windows Forms app. SaveDir
 * drives the export: it asks the user for a target, and IsDirUsing checks a same-named folder
 * there for open files by walking it with GetAllFiles and probing each file with isUsing. After
 * confirmation, SaveDir removes that folder with DelDirectory and copies with CopyDir.
 * ToThreeDigit and ReplaceSpe are independent formatting helpers.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalviMex.Infrastructure.Helpers
{
    public static class PublicHelper
    {
        /// <summary>
        /// Each retry passes retries - 1, so the default of 10 allows 11 attempts in all; at 0 the
        /// exception filter stops matching and the error propagates.
        /// </summary>
        public static void DelDirectory(this string srcPath, int retries = 10)
        {
            try
            {
                if (!Directory.Exists(srcPath))
                {
                    return;
                }
                
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos(); //返回目录中所有文件和子目录
                if (Directory.Exists(srcPath))//判断文件夹是否还存在
                {
                    foreach (FileSystemInfo i in fileinfo)
                    {
                        if (i is DirectoryInfo)     //判断是否文件夹
                        {
                            DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                            // Subfolders are deleted recursively here, while files are deleted one
                            // by one.
                            subdir.Delete(true);    //删除子目录和文件
                        }
                        else
                        {
                            File.Delete(i.FullName);  //删除指定文件
                        }
                    }
                }
                // This Delete is not recursive, so it succeeds only after the loop above has
                // emptied the folder.
                dir.Delete();
            }
            catch (Exception) when (retries > 0)
            {
                // Any failure, such as a locked file, waits 200 ms and starts the whole delete
                // over, at most ten times; the last failure is thrown to the caller.
                Thread.Sleep(200);
                DelDirectory(srcPath, retries - 1);
            }
            

        }

        /// <summary>
        /// Pads with zeros to three characters: 7 gives "007" and 42 gives "042", while 123 or 1234
        /// are returned unchanged.
        /// </summary>
        public static string ToThreeDigit(this int i)
        {
            string str=string.Empty ;

            if (i < 10)
            {
                str = "00" + i;
            }
            else if (i < 100 && i > 9)
            {
                str = "0" + i;
            }
            else if (i > 99)
            {
                str = i.ToString();
            }
            return str;
        }
        /// <summary>
        /// Turns each of the nine characters Windows forbids in file names into an underscore, so
        /// "a/b:c" becomes "a_b_c".
        /// </summary>
        public static string ReplaceSpe(this string str)
        {
            return str.Replace('\\', '_')
                .Replace('/', '_')
                .Replace(':', '_')
                .Replace('*', '_')
                .Replace('?', '_')
                .Replace('"', '_')
                .Replace('<', '_')
                .Replace('>', '_')
                .Replace('|', '_');
        }

        /// <summary>
        /// 判断文件夹路径中是否有文件正在被使用
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsDirUsing(this string path)
        {
            // Collects every file under the folder recursively and stops at the first one that
            // cannot be opened exclusively.
            var files = new DirectoryInfo(path).GetAllFiles(new List<string>());
            foreach (var item in files)
            {
                if (item.isUsing())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Subfolders are visited before the folder's own files, and all paths go into the one
        /// shared list, which is returned.
        /// </summary>
        private static List<string> GetAllFiles(this DirectoryInfo TheFolder, List<string> lists)
        {
            foreach (DirectoryInfo NextFolder in TheFolder.GetDirectories())
                GetAllFiles(NextFolder, lists);
            foreach (FileInfo NextFile in TheFolder.GetFiles())
                lists.Add(NextFile.FullName);
            return lists;
        }
        /// <summary>
        /// Copies the folder at path into a user-chosen folder under the same name, so
        /// C:\tmp\Report exported to D:\Out becomes D:\Out\Report.
        /// </summary>
        public static void SaveDir(this string path)
        {
            //设置此次默认目录为指定地址
            string defaultDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\未来报表";
            // The desktop default is created first so the dialog can open on it.
            if (!Directory.Exists(defaultDir))
            {
                Directory.CreateDirectory(defaultDir);
            }
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = defaultDir;

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    // Cancelling ends the export without copying anything.
                    return;
                }
                string newPath = Path.Combine(dialog.SelectedPath, Path.GetFileName(path));
                if (Directory.Exists(newPath))
                {
                    var folderName = Path.GetFileName(newPath);
                    // Open files would make the delete below fail after its retries, so the user is
                    // told and asked to pick again.
                    if (newPath.IsDirUsing())
                    {
                        MessageBox.Show("目标文件夹\"" + folderName + "\"中有文件正在使用,请关闭后重试");
                        // Re-enters the whole flow, which reopens the dialog, and then returns so
                        // this call does nothing more.
                        SaveDir(path);
                        return;
                    }

                    if (MessageBox.Show("目标文件夹\""
                        + folderName + "\"已经存在,是否覆盖", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Deleting first gives CopyDir an empty target, because its file copies do
                        // not overwrite.
                        newPath.DelDirectory();
                        CopyDir(path, newPath);
                        MessageBox.Show("导出成功");
                        // Explorer opens on the chosen parent folder, not on the copied folder
                        // itself.
                        System.Diagnostics.Process.Start("explorer.exe", dialog.SelectedPath);
                    }
                    else
                    {
                        // Declining the overwrite reopens the dialog so that another target can be
                        // picked.
                        SaveDir(path);
                    }

                }
                else
                {
                    CopyDir(path, newPath);
                    MessageBox.Show("导出成功");
                    System.Diagnostics.Process.Start("explorer.exe", dialog.SelectedPath);
                }
            }


        }
        /// <summary>
        /// 文件夹复制
        /// </summary>
        /// <param name="fromDir"></param>
        /// <param name="toDir"></param>
        public static void CopyDir(string fromDir, string toDir)
        {

            // A missing source copies nothing and returns without error.
            if (!Directory.Exists(fromDir))
            {
                return;
            }

            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }

            // Recursion mirrors the source tree, and each level creates its own target folder.
            string[] dirs = Directory.GetDirectories(fromDir);
            foreach (string fromSubDir in dirs)
            {
                string name = Path.GetFileName(fromSubDir);
                string toSubDir = Path.Combine(toDir, name);
                CopyDir(fromSubDir, toSubDir);
            }

            string[] files = Directory.GetFiles(fromDir);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(toDir, name);
                // Without the overwrite flag this throws if dest already exists.
                File.Copy(file, dest);//复制文件
            }
        }
        //判断文件是否有被其他文件使用
        public static bool isUsing(this string fileName)
        {
            // A missing file counts as not in use.
            if (!File.Exists(fileName))
                return false;
            FileStream fs = null;
            try
            {
                // An exclusive read-write open fails while another handle holds the file, so
                // success means the file is free; finally closes the handle.
                fs = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (Exception)
            {
                // Any other failure, such as denied access, is also reported as in use.
                return true;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
    }
}
