/*
 * Keeps report definitions and their template files in step. It adds, copies, updates, deletes and
 * restores reports by writing content through FileService and then storing the returned relative
 * path through DefinitionService. Content comes from ContentGenerator, either as a blank template
 * or from an existing file, and is saved in the group's folder under a name that does not clash.
 * Shortcut definitions point at another report's file, so copying as a shortcut reuses that path,
 * and delete and update leave the shared file in place. All dependencies are settable properties
 * and must be assigned before use.
 */
using System;
using System.IO;
using System.Linq;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.Designer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;
using Stimulsoft.Report;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    /// <summary>
    /// 报表管理服务（整合集成）
    /// 包括定义、模板内容、分组文件夹等管理操作
    /// </summary>
    public class ReportTemplateManager : IReportTemplateManager
    {
        /// <summary>
        /// 报表模板文件服务
        /// </summary>
        public IReportTemplateFileService FileService { get; set; }

        public IReportDefinitionService DefinitionService { get; set; }

        public IReportDefinitionGroupRepository GroupRepository { get; set; }

        public IReportTemplateContentGenerator ContentGenerator { get; set; }

        public IReportTypeRepository ReportTypeRepository { get; set; }

        public ITemplateHandler TemplateHandler { get; set; }

        public IReportDefinitionRepository DefinitionRepository { get; set; }

        public ReportDefinition Add(System.Guid groupId, ReportTemplateInputModel inputModel)
        {
            var group = GroupRepository.Get(groupId);
            if (group == null)
            {
                throw new ZalviMexException("选择的分组不存在！");
            }

            // Only non-shortcut definitions count as a name clash, so a shortcut with the same
            // name does not block a new report.
            if (DefinitionRepository.GetByGroup(groupId).Count(x => x.Name == inputModel.Definition.Name && (x.IsShortcut == false)) >= 1)
            {
                throw new ZalviMexException("分组下的报表不能重名！");
            }

            // The file is written first, so its relative path can be stored on the new definition.
            var path = this.SaveTemplateContent(groupId, inputModel);
            return DefinitionService.Add(group, path, inputModel.Definition);
        }

        /// <summary>
        /// The definition passed in is changed in place and then handed to DefinitionService.Copy.
        /// </summary>
        public ReportDefinition Copy(System.Guid groupId, ReportDefinition definition, bool isShortCut)
        {
            var group = GroupRepository.Get(groupId);
            if (group == null) throw new ZalviMexException("选择的分组不存在！");
            var path = string.Empty;
            if (isShortCut)
            {
                // A shortcut shares the source's file path, so no new file is written.
                path = definition.TemplatePath;
                definition.IsShortcut = true;
            }
            else
            {
                // The copy name is set first, so the new file is saved under that name.
                this.SetCopyName(groupId, definition);
                path = this.SaveTemplateContent(groupId, definition);
                definition.TemplatePath = path;
            }

            definition.GroupId = groupId;
            definition.Creator = MarsAppEnvironment.Role;
            definition.TempletType = group.TempletType;
            return DefinitionService.Copy(groupId, path, definition, isShortCut);
        }

        /// <summary>
        /// Copies into the same group without renaming. SaveContent's numbering still keeps the
        /// files apart: a copy of Sales gets Sales1.mrt while its definition keeps the name Sales.
        /// </summary>
        public ReportDefinition Copy( ReportDefinition definition)
        {
            //先获取模板内容（文件复制为新的报表）
			var path=SaveTemplateContent(definition.GroupId, definition);
			//设置为新的报表文件路径
            definition.TemplatePath = path;
  			//设置创建人
            definition.Creator = Role.Unknown;
            return DefinitionService.Copy(definition.GroupId, path, definition, false);
        }

        private string SaveTemplateContent(Guid groupId,ReportTemplateInputModel inputModel)
        {
            string content;
            if (string.IsNullOrEmpty(inputModel.ImportTemlatePath))
            {
                // Without an import path, a blank template named after the report is generated.
                content = (ContentGenerator.GenerateDefault(inputModel.Definition.Name) as ZalviMexDesignTemplate).SaveToString();
            }
            else
            {
                content =(ContentGenerator.GenerateFromTemplate(inputModel.Definition.Name, inputModel.ImportTemlatePath) as ZalviMexDesignTemplate).SaveToString();
            }
            return FileService.SaveContent(groupId, inputModel.Definition.Name, content, false);
        }

        private string SaveTemplateContent(Guid groupId, ReportDefinition rd)
        {
            string content;
            // rd.TemplatePath is read relative to the template root and re-saved under rd.Name.
            content = (ContentGenerator.GenerateFromTemplate(rd.Name, rd.TemplatePath) as ZalviMexDesignTemplate).SaveToString();
            return FileService.SaveContent(groupId, rd.Name, content, false);          
        }

        public void Delete(ReportDefinition rd)
        {
            DefinitionService.Delete(rd.Id);
            // Deleting a shortcut removes only its definition, because the file belongs to the
            // source report.
            if (!rd.IsShortcut)
                FileService.Delete(rd.TemplatePath);
        }

        public void Recovery(ReportDefinition rd)
        {
            // Only reports that record an OriginalTempletPath can be restored.
            if (string.IsNullOrEmpty(rd.OriginalTempletPath)) throw new ZalviMexException("该报表不提供恢复功能");
            var content = FileService.ReadContent(rd.OriginalTempletPath);

            var fileName = Path.GetFileNameWithoutExtension(rd.TemplatePath);
            // The original content overwrites the file with the current base name in the group's
            // folder. The definition itself is not changed.
            FileService.SaveContent(rd.GroupId, fileName, content, true);
        }

        public void MoveUp(ReportDefinition selectedDefinition, ReportDefinition aboveDefinition)
        {
            // Swaps the two SortIndex values and then saves both definitions; MoveDown does the
            // same with the row below.
            int index = selectedDefinition.SortIndex;
            selectedDefinition.SortIndex = aboveDefinition.SortIndex;
            aboveDefinition.SortIndex = index;
            DefinitionService.Update(selectedDefinition);
            DefinitionService.Update(aboveDefinition);
        }

        public void MoveDown(ReportDefinition selectedDefinition, ReportDefinition belowDefinition)
        {
            int index = selectedDefinition.SortIndex;
            selectedDefinition.SortIndex = belowDefinition.SortIndex;
            belowDefinition.SortIndex = index;
            DefinitionService.Update(selectedDefinition);
            DefinitionService.Update(belowDefinition);
        }

        /// <summary>
        /// The caller owns the returned report and is expected to dispose it. Null means no
        /// definition has this id.
        /// </summary>
        public StiReport Get(Guid id)
        {
            var rd = DefinitionService.Get(id);
            if (rd == null)
                return null;
            string fileName = System.IO.Path.Combine(AppEnvironment.WorkPath, "ReportTemplates", rd.TemplatePath);
            var rpt = new StiReport();
            rpt.Load(fileName);
            return rpt;
        }

        public void Update(System.Guid id, ReportTemplateInputModel inputModel)
        {
            var rd = DefinitionService.Get(id);
            if (rd == null)
            {
                throw new ZalviMexException("更新的报表不存在！");
            }
            var content = string.Empty;
            // An import path replaces the content with that file, renamed to the new report name.
            if (!string.IsNullOrEmpty(inputModel.ImportTemlatePath))
            {
                //获取新模板内容
                content = (ContentGenerator.GenerateFromTemplate(inputModel.Definition.Name, inputModel.ImportTemlatePath)
                                                                        as ZalviMexDesignTemplate).SaveToString();
            }
            else
            {
                //读取旧模板内容
                if (rd.Name != inputModel.Definition.Name)
                {
                    // Without an import, the existing content is re-saved only when the name
                    // changes. With the same name, content stays empty and the current path is
                    // kept.
                    content = FileService.ReadContent(rd.TemplatePath);
                }
            }
            var oldPath = rd.TemplatePath;
            var newPath = rd.TemplatePath;
            if (content != string.Empty)
            {
                // The save never overwrites. For example, re-importing into a report named Sales
                // writes Sales1.mrt next to Sales.mrt, and the old file is then removed below.
                newPath = FileService.SaveContent(rd.GroupId, inputModel.Definition.Name, content, false);               
            }
            DefinitionService.Update(id, newPath, inputModel.Definition);
            // Deletes only after the content is saved under a different path; a shortcut shares
            // its source's file, so only real reports delete it.
            if (newPath != oldPath && !rd.IsShortcut)
                FileService.Delete(oldPath);
        }

        public void Update(ReportDefinition rd)
        {
            DefinitionService.Update(rd);
        }

        private void SetCopyName(Guid groupId,ReportDefinition definition)
        {
            //同一个分组下，相同名称下的个数
            var count = DefinitionService
                .GetAll()
                .Count(a => a.GroupId == groupId && a.Name.StartsWith(definition.Name + " - 副本"));
            // Counts every name in the group that starts with the copy suffix. If "Sales - 副本" and
            // "Sales - 副本(2)" exist, the count is 2 and the new name is "Sales - 副本(3)"; with no
            // match the plain suffix is used.
            if (count != 0)
                definition.Name = (definition.Name + " - 副本(" + (count + 1) + ")");
            else
                definition.Name = (definition.Name + " - 副本");
        }
    }
}
