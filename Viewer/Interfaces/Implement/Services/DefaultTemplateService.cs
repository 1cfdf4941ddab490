/*
 * Keeps one default report template, shared by all instances through static fields, which is
 * loaded from or created as DefaultTemplate.mrt under the work path. It is applied to other
 * reports in two ways: component styles resolved from it are copied onto components that opt in,
 * and its first page's layout is copied onto every page of a report that opts in. Set saves a new
 * template and clears the resolved styles so they are rebuilt on next use. Get hands out clones,
 * so callers cannot change the cached copy.
 */
using System.Collections.Generic;
using System.IO;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.StiReportExtensions.Winform.Components;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class DefaultTemplateService : IDefaultTemplateService
    {
        #region 设置组件的默认样式(自动设置组件的 ComponentStyle)
        /// <summary>
        /// Resolved lazily by ComponentStyles; Set resets it to null.
        /// </summary>
        static Dictionary<string, FutureComponentStyle> _componentStyles;
        private static Dictionary<string, FutureComponentStyle> ComponentStyles
        {
            get
            {
                // The template is read outside the lock and only the resolve step is locked, with
                // a second null check, so only the first thread to enter assigns the styles.
                if (_componentStyles == null)
                {
                    //先尝试从内存中找
                    var report = _template;

                    //如果内存中也没有，尝试从磁盘加载一下
                    if (report == null && File.Exists(TemplatePath))
                    {
                        // With nothing in memory, the template file on disk is loaded; if there is
                        // no file either, report stays null when passed to Resolve.
                        report = new ZalviMexDesignTemplate();
                        report.Load(TemplatePath);
                    }

                    lock (_lock)
                    {
                        if (_componentStyles == null)
                        {
                            _componentStyles = StyleResolver.Resolve(report);
                        }
                    }
                }

                return _componentStyles;
            }
        }

        public static void SetComponentStyle(StiComponent component)
        {
            var futureComponent = component as IFutureComponent;
            // Components that are not IFutureComponent, or that have ApplyDefaultTemplateStyle
            // turned off, are left untouched.
            if (futureComponent == null || !futureComponent.ApplyDefaultTemplateStyle)
            {
                return;
            }

            var styleName = StyleResolver.GenerateComponentStyleName(component);
            // Read once, so a Set that clears the styles cannot come between the check and the
            // lookup.
            var componentStyles = ComponentStyles;
            // A component whose generated style name has no match keeps its current look.
            if (!componentStyles.ContainsKey(styleName))
            {
                return;
            }

            var style = componentStyles[styleName];
            style.InnerStyle.SetStyleToComponent(component);
            // Style values are copied straight onto the component, and the style name is cleared
            // so the component does not also refer to a named style.
            component.ComponentStyle = string.Empty;
        }
        #endregion

        public IReportTemplateContentGenerator TemplateContentGenerator { get; set; }
        public ITemplateHandler TemplateHandler { get; set; }

        #region 设计默认模板
        static object _lock = new object();
        static string TemplatePath
        {
            get
            {
                // Each read creates the ReportTemplates directory if it is missing, so callers can
                // save or check the file without preparing the directory.
                var path = Path.Combine(AppEnvironment.WorkPath, "ReportTemplates", "DefaultTemplate.mrt");
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                return path;
            }
        }

        static ZalviMexDesignTemplate _template = null;
        /// <summary>
        /// Set only once _template is loaded and handled; until then every reader takes the lock
        /// and waits for the thread that is loading it.
        /// </summary>
        static volatile bool _templateHandled;
        /// <summary>
        /// Double-checked load: the volatile flag lets readers skip the lock after the first load,
        /// and the null check inside the lock stops a second thread from loading again.
        /// </summary>
        private ZalviMexDesignTemplate Template
        {
            get
            {
                if (!_templateHandled)
                {
                    lock (_lock)
                    {
                        if (_template == null)
                        {
                            _template = new ZalviMexDesignTemplate();
                            if (File.Exists(TemplatePath))
                            {
                                _template.Load(TemplatePath);
                            }
                            else
                            {
                                // With no file on disk, a default template is generated, marked as
                                // the default and saved through Set, which also replaces _template
                                // with a clone of it.
                                _template = TemplateContentGenerator.GenerateDefault("报表模板") as ZalviMexDesignTemplate;
                                _template.ReportName = "ReportDefaultTemplate";
                                _template.ReportDescription = "用于设置报表设计中使用到的各种控件的默认样式";
                                _template.IsDefaultTemplate = true;

                                Set(_template);
                            }

                            // Handle runs on the in-memory template only after any save, so the
                            // file keeps the unhandled form.
                            TemplateHandler.Handle(_template, TemplateHandleStep.AfterLoad);
                            _templateHandled = true;
                        }
                    }
                }
                return _template;
            }
        }

        public IReportDesignTemplate Get()
        {
            // Callers get a clone, so their edits do not reach the shared template.
            return Template.Clone() as ZalviMexDesignTemplate;
        }

        public void Set(IReportDesignTemplate template)
        {
            var newTemplate = template as ZalviMexDesignTemplate;
            if (newTemplate == null)
            {
                throw new System.Exception("请传入FutureBaseStiReport的实例");
            }

            // The clone is taken before Unhandle, so the in-memory copy keeps its state while the
            // caller's own object is unhandled and written to disk.
            _template = newTemplate.Clone() as ZalviMexDesignTemplate;
            TemplateHandler.Unhandle(newTemplate);
            newTemplate.Save(TemplatePath);

            // Forces ComponentStyles to resolve again from the new template.
            _componentStyles = null;
        }

        /// <summary>
        /// 给报表设置模板样式
        /// </summary>
        public void LoadTemplateStyle(IReportDesignTemplate template)
        {
            var report = template as ZalviMexDesignTemplate;
            if (report == null)
            {
                return;
            }

            // Component styles follow each component's own flag, while page settings depend on the
            // report's flag.
            ResetComponentStyle(report);
            LoadPageSetting(report);
        }

        void ResetComponentStyle(ZalviMexDesignTemplate report)
        {
            foreach (StiComponent component in report.GetComponents())
            {
                DefaultTemplateService.SetComponentStyle(component);
            }
        }

        void LoadPageSetting(ZalviMexDesignTemplate report)
        {
            if (!report.ApplyDefaultTemplateStyle)
            {
                return;
            }

            // Only the first page of the default template supplies page settings.
            var templatePage = Template.Pages[0];
            foreach (StiPage page in report.Pages)
            {
                // Watermark and margins are cloned so the pages do not share objects with the
                // default template.
                page.Watermark = templatePage.Watermark.Clone() as StiWatermark;
                page.Orientation = templatePage.Orientation;
                page.Margins = templatePage.Margins.Clone() as StiMargins;
                page.PaperSize = templatePage.PaperSize;
            }
        }
        #endregion
    }
}
