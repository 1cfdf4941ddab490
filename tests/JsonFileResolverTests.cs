/*
 * Saves a one-item group list to a nested path, reads it back with JsonFileResolver, and checks
 * that absent files, whitespace-only files and empty strings all give null instead of an object or
 * an error.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalviMex.Infrastructure.FileResolve;
using ZalviMex.Infrastructure.Helpers;
using ZalviMex.Models.ReportDefinitions;

namespace ZalviMex.Tests
{
    public class JsonFileResolverTests
    {
        [Fact]
        public void SavedListReadsBackWithPrivateSettersAndMissingOrBlankFileGivesNull()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The random folder and its sub folder are never created here, so the read-back only
            // works if Save creates the directories it needs.
            var path = Path.Combine(dir, "sub", "groups.conf");
            var resolver = new JsonFileResolver();
            var group = new ReportDefinitionGroup { DisplayName = "财务报表", SortCode = "001" };

            resolver.Save(path, new List<ReportDefinitionGroup> { group });
            var read = resolver.Resolve<List<ReportDefinitionGroup>>(path);

            // The test never assigns Id, so a match shows that the value the group already holds
            // is written out and restored on read.
            Assert.Equal(group.Id, read[0].Id);
            Assert.Equal("财务报表", read[0].DisplayName);
            Assert.Null(resolver.Resolve<List<ReportDefinitionGroup>>(Path.Combine(dir, "none.conf")));
            // A file of spaces counts as blank rather than malformed JSON.
            File.WriteAllText(path, "  ");
            Assert.Null(resolver.Resolve<List<ReportDefinitionGroup>>(path));
            Assert.Null(DomainModelSerializer.Deserialize<ReportDefinitionGroup>(""));
        }
    }
}
