/*
 * Creates, copies, updates and removes report definitions held in DefinitionRepository, which also
 * answers which definitions belong to a group. Add and Copy share the same steps: a non-empty
 * template path and name, a per-group name check, then a SortIndex one past the group's highest.
 * Names need to be unique only among ordinary definitions of a group. Shortcuts are checked
 * separately against other shortcuts, so a shortcut may share an ordinary definition's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class ReportDefinitionService : IReportDefinitionService
    {
        public IReportDefinitionRepository DefinitionRepository { get; set; }

        public ReportDefinition Get(Guid id)
        {
            return DefinitionRepository.Get(id);
        }

        public IEnumerable<ReportDefinition> GetAll()
        {
            return DefinitionRepository.GetAll().ToList();
        }

        public IEnumerable<ReportDefinition> GetByGroup(Guid groupId)
        {
            return DefinitionRepository.GetAll().Where(x => x.GroupId == groupId).ToList();
        }

        public ReportDefinition Add(ReportDefinitionGroup group, string templatePath, ReportDefinitionInputModel inputModel)
        {
            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }

            ValidateInputModel(inputModel.Name);
            ValidateReplicateName(group.Id, null, inputModel.Name);

            // The first report in a group gets 1; with indexes 1 and 3 present the next is 4, and
            // gaps are not reused.
            int sortIndex = GetMaxSortIndex(group.Id) + 1;

            // A null VisibleToReportTypes becomes an empty set, and a given set is copied, so
            // later changes to the input model do not reach the definition; TempletType comes from
            // the group.
            var rd = new ReportDefinition()
            {
                GroupId = group.Id,
                DataFilterType = inputModel.DataFilterType,
                Name = inputModel.Name,                
                ReportType = inputModel.ReportType,
                TemplatePath = templatePath,
                VisibleToReportTypes = new HashSet<int>(inputModel.VisibleToReportTypes ?? new HashSet<int>()),
                SortIndex = sortIndex,
                Creator = MarsAppEnvironment.Role,
                TempletType = group.TempletType
            };

            if (DefinitionRepository.Add(rd) == 0)
            {
                throw new ZalviMexException("添加报表失败！");
            }

            return rd;
        }

        /// <summary>
        /// The passed definition is stored as given apart from its SortIndex, which is overwritten
        /// on the caller's own instance.
        /// </summary>
        public ReportDefinition Copy(Guid groupId, string templatePath,ReportDefinition rd,bool isShortCut)
        {
            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }

            ValidateInputModel(rd.Name);
            // isShortCut picks which set of names in the target group the new name must not
            // repeat.
            if (!isShortCut)
            {
                ValidateReplicateName(groupId, null, rd.Name);
            }
            else
            {
                ValidateReplicateShortCutName(groupId, rd.Name);
            }

            int sortIndex = GetMaxSortIndex(groupId) + 1;

            rd.SortIndex = sortIndex;

            if (DefinitionRepository.Add(rd) == 0)
            {
                throw new ZalviMexException("添加报表失败！");
            }

            return rd;
        }

        public void Update(Guid id, string templatePath, ReportDefinitionInputModel inputModel)
        {
            ValidateInputModel(inputModel.Name);

            var rd = DefinitionRepository.Get(id);
            if (rd == null)
            {
                throw new ZalviMexException("更新的报表不存在！");
            }

            // Passing id excludes this definition itself, so saving it with its own name unchanged
            // passes.
            ValidateReplicateName(rd.GroupId, id, inputModel.Name);

            rd.Name = inputModel.Name;
            rd.TemplatePath = templatePath;
            rd.ReportType = inputModel.ReportType;
            rd.VisibleToReportTypes = new HashSet<int>(inputModel.VisibleToReportTypes ?? new HashSet<int>());
            rd.DataFilterType = inputModel.DataFilterType;
            DefinitionRepository.Update(rd);
        }

        public void Update(ReportDefinition rd)
        {
            // Checks the name against the rest of its group but, unlike the other Update, does not
            // reject an empty name.
            ValidateReplicateName(rd.GroupId, rd.Id, rd.Name);

            DefinitionRepository.Update(rd);
        }

        public void Delete(Guid id)
        {
            DefinitionRepository.Delete(id);
        }

        public void BatchHandle(Action<ReportDefinition> action)
        {
            DefinitionRepository.BatchHandle(action);
        }

        public IEnumerable<ReportDefinition> GetAllFromUpdate()
        {
            return DefinitionRepository.GetAllFromUpdate();
        }

        public void SaveItems(List<ReportDefinition> definitions)
        {
            DefinitionRepository.SaveItems(definitions);
        }

        private void ValidateInputModel(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ZalviMexException("名称不能为空！");
            }
        }

        private void ValidateReplicateName(Guid groupId, Guid? id, string name)
        {
            // When id is null no Id equals it, so every ordinary definition in the group counts.
            if (DefinitionRepository.GetByGroup(groupId).Count(x => x.Id != id && x.Name == name && !x.IsShortcut) >= 1)
            {
                throw new ZalviMexException("分组下的报表不能重名！");
            }
        }

        private void ValidateReplicateShortCutName(Guid groupId,string name)
        {
            if (DefinitionRepository.GetByGroup(groupId).Count(x => x.Name == name && x.IsShortcut) >= 1)
            {
                throw new ZalviMexException("该报表快捷方式已存在！");
            }
        }
        private int GetMaxSortIndex(Guid groupId)
        {
            // Casting to int? makes Max return null for an empty group instead of throwing.
            int? maxSortIndex = DefinitionRepository.GetByGroup(groupId).Max(x => (int?)x.SortIndex);
            if (maxSortIndex == null)
            {
                return 0;
            }

            return maxSortIndex.Value;
        }
    }
}
