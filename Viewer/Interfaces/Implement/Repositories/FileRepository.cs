/*
 * Generic base for repositories that keep a list of entities in a file under the work path, plus a
 * separate update file. Items is loaded lazily and reloaded whenever the combined path changes,
 * for example after AppEnvironment.WorkPath is switched. UpdateItems is loaded only once. Add,
 * Delete, Update and BatchHandle change the cached list in place and then write the whole list
 * back through FileResolver. Subclasses supply only the two file names and SetValues, and
 * FileResolver must be set before first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using ZalviMex.Models;
using ZalviMex.Models.Reports;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Infrastructure.FileResolve;
using System.Data;

namespace ZalviMex.Viewer.Interfaces.Implement.Repositories
{
    /// <summary>
    /// 文件码表 数据仓库
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class FileRepository<T>
        where T : Entity
    {
        protected abstract string FileName { get; }
        /// <summary>
        /// 更新文件名
        /// </summary>
        protected abstract string UpdateFileName { get; }
        private object lockObj = new object();
        private List<T> _items;
        /// <summary>
        /// 原始码表
        /// </summary>
        protected List<T> Items
        {
            get
            {
                // Comparing against CurrentFilePath makes the cache follow the work path. If
                // WorkPath moves from A to B, the next access re-reads B\FileName instead of
                // returning A's list.
                if (_items == null || !CurrentFilePath.Equals(FilePath))
                {
                    lock (lockObj)
                    {
                        // Checked again inside the lock so that concurrent first readers resolve
                        // the file only once.
                        if (_items == null || !CurrentFilePath.Equals(FilePath))
                        {
                            _items = Resolve();
                            // Recorded only after Resolve returns, so a failed read leaves the old
                            // path in place and the next access tries again.
                            CurrentFilePath = FilePath;
                        }
                    }
                }
                return _items;
            }
        }
        /// <summary>
        /// 当前文件路径
        /// </summary>
        private string CurrentFilePath = string.Empty;

        private List<T> _updateItems;
        /// <summary>
        /// 所有更新的码表
        /// </summary>
        protected List<T> UpdateItems
        {
            get
            {
                // Unlike Items, this list is not tied to the current path. It is resolved once and
                // kept even if WorkPath changes later.
                if (_updateItems == null)
                {
                    lock (lockObj)
                    {
                        if (_updateItems == null)
                        {
                            _updateItems = ResolveUpdate();
                        }
                    }
                }
                return _updateItems;
            }
        }

        /// <summary>
        /// 文件解析器
        /// </summary>
        public IFileResolver FileResolver { get; set; }

        public T Get(Guid id)
        {
            return Items.FirstOrDefault(x => x.Id == id);
        }

        public IEnumerable<T> GetAll()
        {
            return Items.AsEnumerable();
        }


        public IEnumerable<T> GetAllFromUpdate()
        {
            return UpdateItems.AsEnumerable();
        }

        private string FilePath
        {
            get
            {
                return System.IO.Path.Combine(AppEnvironment.WorkPath, FileName);
            }
        }

        private List<T> Resolve()
        {
            // A null result from the resolver becomes an empty list, so callers can enumerate or
            // add without checking for null.
            return (FileResolver.Resolve<List<T>>(FilePath)) ?? new List<T>();
        }

        private List<T> ResolveUpdate()
        {
            var filePath = System.IO.Path.Combine(AppEnvironment.WorkPath, UpdateFileName);
            return (FileResolver.Resolve<List<T>>(filePath)) ?? new List<T>();
        }

        public int Add(T obj)
        {
            // Ids must be unique. Adding an entity whose Id already exists throws before anything
            // is changed or saved.
            if (Items.Exists(x => x.Id == obj.Id))
                throw new Exception();
            var path = System.IO.Path.Combine(AppEnvironment.WorkPath, FileName);
            Items.Add(obj);
            FileResolver.Save(path, Items);
            return 1;
        }

        public int Delete(Guid id)
        {
            // RemoveAll returns how many entries had this id. The files are rewritten only when at
            // least one entry was removed.
            var count = Items.RemoveAll(x => x.Id == id);
            var path = System.IO.Path.Combine(AppEnvironment.WorkPath, FileName);
            if (count > 0)
            {
                FileResolver.Save(path, Items);
                // The removal also cascades into the update list, so the entity does not remain in
                // the update file.
                DeleteInUserDir(id);
            }

            return count;
        }
        /// <summary>
        /// 删除自建的关联target
        /// </summary>
        /// <param name="id"></param>
        private void DeleteInUserDir(Guid id)
        {
            // Reading UpdateItems here may load the update file for the first time.
            var count = UpdateItems.RemoveAll(x => x.Id == id);
            var path = System.IO.Path.Combine(AppEnvironment.WorkPath, UpdateFileName);
            if (count > 0)
            {
                FileResolver.Save(path, UpdateItems);
            }
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="originalObj"></param>
        /// <param name="targetObj"></param>
        protected abstract void SetValues(T originalObj, T targetObj);

        public int Update(T obj)
        {
            var item = Items.FirstOrDefault(x => x.Id == obj.Id);
            if (item != null)
            {
                var path = System.IO.Path.Combine(AppEnvironment.WorkPath, FileName);
                // Copies the subclass-chosen fields from the passed object onto the cached
                // instance, which keeps its place in the list. The method returns 1 if the id was
                // found, otherwise 0 with nothing saved.
                SetValues(obj, item);
                FileResolver.Save(path, Items);
            }
            return item == null ? 0 : 1;
        }

        public void BatchHandle(Action<T> action)
        {
            // The action runs on the cached objects themselves, and the whole list is saved
            // afterwards even if no item changed.
            Items.ForEach(action);
            var path = System.IO.Path.Combine(AppEnvironment.WorkPath, FileName);
            FileResolver.Save(path, Items);
        }

        public void SaveItems(List<T> objs)
        {
            string path = System.IO.Path.Combine(AppEnvironment.WorkPath, FileName);
            // Replaces the cache and writes it to disk, then sets _items again to whatever Resolve
            // returns for the saved file.
            _items = objs;
            FileResolver.Save(path, objs);
            _items = Resolve();
        }
    }
}
