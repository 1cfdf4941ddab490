/*
 * Checks the shared AppContext container in four ways. Services resolved from AppContext.CURRENT
 * must hold the same instances the context hands out, and every interface-typed settable property
 * on the registered objects must be filled. Get and GetAll must resolve by type as expected, and
 * adding a report group must write it to the work folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalviMex.Designer.Interfaces.InputModels;
using ZalviMex.Infrastructure.FileResolve;
using ZalviMex.Mars.Models;
using ZalviMex.Models;
using ZalviMex.Models.ReportDefinitions;
using ZalviMex.Viewer.Interfaces.Implement.Services;
using ZalviMex.Viewer.Interfaces.Services;
using AppContext = ZalviMex.Infrastructure.AppContext;

namespace ZalviMex.Tests
{
    [Collection("WorkPath")]
    public class AppContextTests
    {
        [Fact]
        public void ServicesShareTheContextSingletons()
        {
            var context = AppContext.CURRENT;
            // The cast to ReportTemplateManager exposes its injected properties, and Assert.Same
            // proves injection reuses the context's own instances rather than creating new ones.
            var manager = (ReportTemplateManager)context.Get<IReportTemplateManager>();
            Assert.Same(context.Get<IReportDefinitionService>(), manager.DefinitionService);
            Assert.Same(context.Get<IReportTemplateFileService>(), manager.FileService);
            Assert.Same(context.Get<ITemplateHandler>(), manager.TemplateHandler);
        }

        [Fact]
        public void EveryInjectablePropertyIsSet()
        {
            // Every registered object is scanned by reflection. A property is reported as
            // "Type.Property" only if it is interface-typed, has a public setter and reads null.
            var unset = from o in AppContext.CURRENT.GetAll(typeof(object))
                        from p in o.GetType().GetProperties()
                        where p.PropertyType.IsInterface && p.GetSetMethod() != null && p.GetValue(o) == null
                        select o.GetType().Name + "." + p.Name;
            Assert.Empty(unset);
        }

        [Fact]
        public void LookUpsByType()
        {
            // Nothing is an AppContextTests, and many objects are objects.
            Assert.Null(AppContext.CURRENT.Get<AppContextTests>());
            Assert.Null(AppContext.CURRENT.Get<object>());
            // Both the Type overload and the generic overload of GetAll find exactly one
            // IFileResolver, and it is a JsonFileResolver.
            Assert.IsType<JsonFileResolver>(Assert.Single(AppContext.CURRENT.GetAll(typeof(IFileResolver))));
            Assert.Single(AppContext.CURRENT.GetAll<IFileResolver>());
        }

        [Fact]
        public void AddedGroupIsSavedInTheWorkFolder()
        {
            // A brand-new temp folder means ReportDefinitionGroups.conf starts absent, so the file
            // read back holds only what this Add wrote.
            AppEnvironment.WorkPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"))).FullName;
            MarsAppEnvironment.Role = Role.财务;
            var group = AppContext.CURRENT.Get<IReportDefinitionGroupService>().Add(null, new ReportDefinitionGroupInputModel { Name = "财务报表" });
            var saved = new JsonFileResolver().Resolve<List<ReportDefinitionGroup>>(Path.Combine(AppEnvironment.WorkPath, "ReportDefinitionGroups.conf"));
            // The first root group added to an empty folder is expected to get SortCode "001", the
            // same three-digit form ToThreeDigit produces.
            Assert.Contains(saved, g => g.Id == group.Id && g.DisplayName == "财务报表" && g.SortCode == "001");
        }
    }
}
