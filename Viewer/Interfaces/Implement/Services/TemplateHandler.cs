/*
 * Prepares a design template for use. Handle creates a new script, copies the engine's referenced
 * assemblies, then runs the steps selected in the flags in a fixed order: data schema, default
 * style, data. Unhandle clears the template's dictionary. Both methods ignore templates that are
 * not ZalviMexDesignTemplate. DataSchemaService and DefaultTemplateService must be assigned for
 * the steps that use them.
 */
using System.Data;
using ZalviMex.StiReportExtensions.Winform;
using ZalviMex.Viewer.Interfaces.Services;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
	public class TemplateHandler : ITemplateHandler
	{
		public IDefaultTemplateService DefaultTemplateService { get; set; }

		public IDataSchemaService DataSchemaService { get; set; }

		/// <summary>
		/// 将报表模板处理Section，已获得可用的报表模板
		/// </summary>
		/// <param name="template"></param>
		public void Handle(IReportDesignTemplate template,TemplateHandleStep steps)
		{
			var rpt = template as ZalviMexDesignTemplate;
			if (rpt == null)
				return;
			//创建一个script
			rpt.ScriptNew();
            rpt.ReferencedAssemblies = Stimulsoft.Report.StiOptions.Engine.ReferencedAssemblies;
			// Each flag is tested on its own, so any combination of steps may run, or none at all.
			if ((steps & TemplateHandleStep.LoadDataSchema) == TemplateHandleStep.LoadDataSchema)
				DataSchemaService.LoadDataSchema(rpt);
			if ((steps & TemplateHandleStep.LoadDefaultTempalte) == TemplateHandleStep.LoadDefaultTempalte)
				DefaultTemplateService.LoadTemplateStyle(rpt);
			if ((steps & TemplateHandleStep.LoadData) == TemplateHandleStep.LoadData)
				LoadData(rpt);
		}

		/// <summary>
		/// 取消报表模板处理
		/// </summary>
		/// <param name="template"></param>
		public void Unhandle(IReportDesignTemplate template)
		{
			var rpt = template as ZalviMexDesignTemplate;
			if (rpt == null)
				return;
			rpt.ClearDictionary();
		}

		/// <summary>
		/// 从数据库中加载报表数据
		/// </summary>
		private void LoadData(ZalviMexDesignTemplate template)
		{
			// The data set from DataSchemaService becomes the template's data source.
			var ds = this.DataSchemaService.GetData(true);
			template.SetDataSource(ds);
		}

	}
}
