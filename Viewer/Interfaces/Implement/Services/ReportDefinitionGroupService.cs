/*
 * Manages report definition groups as a tree kept in DefinitionGroupRepository. Add checks the
 * reserved names 表脚 and 表眉 for roles other than 财务, rejects a name already used by a sibling,
 * inherits Category from the parent and builds a path-like SortCode. GetAll orders by that
 * SortCode, so a child, whose code begins with its parent's, lists after the parent. The other
 * members pass straight through to the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Models;
using ZalviMex.Mars.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class ReportDefinitionGroupService : IReportDefinitionGroupService
    {
        public IReportDefinitionGroupRepository DefinitionGroupRepository { get; set; }

        public IReportDefinitionRepository DefinitionRepository { get; set; }

        public ReportDefinitionGroup Get(Guid id)
        {
            return DefinitionGroupRepository.Get(id);
        }

        public IEnumerable<ReportDefinitionGroup> GetAll()
        {
            return DefinitionGroupRepository.GetAll().OrderBy(x => x.SortCode).ToList();
        }

        public IEnumerable<ReportDefinitionGroup> GetByCategory(string category)
        {
            return DefinitionGroupRepository.GetByCategory(category);
        }

        public ReportDefinitionGroup Add(Guid? parentId, ReportDefinitionGroupInputModel inputModel)
        {
            // Unlike Update, this check applies at every level, not only to root groups.
            if(MarsAppEnvironment.Role != Role.财务)
            {
                if (inputModel.Name == "表脚" || inputModel.Name == "表眉")
                {
                    throw new ZalviMexException("不能使用系统预用目录名");
                }
            }


            // Siblings are groups with the same ParentId; a null parentId compares names among the
            // root groups.
            if (DefinitionGroupRepository.GetAll().Count(x => x.ParentId == parentId && x.DisplayName == inputModel.Name) > 0)
            {
                throw new ZalviMexException("名称已存在，请重新输入！");
            }


            ReportDefinitionGroup parent = null;
            if (parentId.HasValue)
            {
                parent = DefinitionGroupRepository.Get(parentId.Value);
                if (parent == null)
                {
                    throw new ZalviMexException("指定的父级报表定义分组不存在！");
                }
            }
            // Only a root group named 表脚 or 表眉 gets a footer or header template type; any other
            // group gets Default.
            Dictionary<string, TempletType> dict = new Dictionary<string, TempletType>();
            dict.Add("表脚", TempletType.StatementFooter);
            dict.Add("表眉", TempletType.StatementHeader);

            // SortCode example: a parent "002" whose children end at "002004" gives "002005"; the
            // first root group gets "001".
            var group = new ReportDefinitionGroup
            {
                ParentId = parentId,
                DisplayName = inputModel.Name,
                Category = parent == null ? inputModel.Category : parent.Category,
                SortCode = string.Format("{0}{1}", parentId.HasValue ? parent.SortCode : string.Empty, (GetMaxSortCode(parentId) + 1).ToString("000")),
                Creator = MarsAppEnvironment.Role,
                TempletType = !parentId.HasValue && dict.ContainsKey(inputModel.Name)?dict[inputModel.Name]:TempletType.Default
            };

            // Subclasses can copy extra input fields onto the group here, before it is stored.
            SetModelSpecialProperties(inputModel, group);

            // A return of 0 from the repository counts as failure.
            if (DefinitionGroupRepository.Add(group) == 0)
            {
                throw new ZalviMexException("添加分组失败！");
            }

            return group;
        }

        public void Delete(ReportDefinitionGroup group)
        {
            DefinitionGroupRepository.Delete(group.Id);
        }

        public void Update(ReportDefinitionGroup definition)
        {
            // As in Add, only the 财务 role may keep a root group named 表脚 or 表眉.
            if (MarsAppEnvironment.Role != Role.财务 && !definition.ParentId.HasValue)
            {
                if (definition.DisplayName == "表脚" || definition.DisplayName == "表眉")
                {
                    throw new ZalviMexException("不能使用系统预用目录名");
                }
            }

            DefinitionGroupRepository.Update(definition);
        }

        public IEnumerable<ReportDefinitionGroup> GetAllFromUpdate()
        {
            return DefinitionGroupRepository.GetAllFromUpdate();
        }

        public void SaveItems(List<ReportDefinitionGroup> groups)
        {
            DefinitionGroupRepository.SaveItems(groups);
        }

        /// <summary>
        /// Takes the greatest sibling SortCode and parses its last three digits; with no siblings
        /// Max returns null, giving 0, so numbering starts at 1.
        /// </summary>
        private int GetMaxSortCode(Guid? parentId)
        {
            string maxSortCode = DefinitionGroupRepository.GetAll().Where(x => x.ParentId == parentId).Max(x => x.SortCode);
            if (maxSortCode == null)
            {
                return 0;
            }

            return Convert.ToInt32(maxSortCode.Substring(maxSortCode.Length - 3));
        }

        protected virtual void SetModelSpecialProperties(ReportDefinitionGroupInputModel inputGroup, ReportDefinitionGroup group)
        { }
    }
}
