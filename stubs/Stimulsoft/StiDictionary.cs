// Stand-in for the report engine's data dictionary (Stimulsoft.Report.Dictionary), which is not
// available here: data sources with their columns, relations and variables, saved as XML and
// exported as a DataSet schema.
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace Stimulsoft.Report.Dictionary
{
    /// <summary>
    /// This stub keeps only data sources, relations and variables; the Stimulsoft dictionary also
    /// holds database connections, business objects and resources, which have no place here.
    /// </summary>
    public class StiDictionary
    {
        public StiDataSourcesCollection DataSources { get; } = new StiDataSourcesCollection();

        public StiDataRelationsCollection Relations { get; } = new StiDataRelationsCollection();

        public StiVariablesCollection Variables { get; } = new StiVariablesCollection();

        public void Clear()
        {
            DataSources.Clear();
            Relations.Clear();
            Variables.Clear();
        }

        public void Save(string path)
        {
            ToXml().Save(path);
        }

        /// <summary>
        /// Replaces the content with what was saved.
        /// </summary>
        public void Load(string path)
        {
            FromXml(XElement.Load(path));
        }

        /// <summary>
        /// One table per source, one column per data column (a nullable type becomes its underlying
        /// type) and one relation per relation, made without constraints.
        /// </summary>
        public DataSet ExportXMLSchema(string dataSetName)
        {
            var dataSet = new DataSet(dataSetName) { EnforceConstraints = false };
            foreach (var source in DataSources)
            {
                var table = dataSet.Tables.Add(source.Name);
                foreach (var column in source.Columns)
                {
                    table.Columns.Add(column.Name, Nullable.GetUnderlyingType(column.Type) ?? column.Type);
                }
            }
            foreach (var relation in Relations)
            {
                var parent = dataSet.Tables[relation.ParentSource.Name];
                var child = dataSet.Tables[relation.ChildSource.Name];
                dataSet.Relations.Add(new DataRelation(relation.Name,
                    relation.ParentColumns.Select(c => parent.Columns[c]).ToArray(),
                    relation.ChildColumns.Select(c => child.Columns[c]).ToArray(), false));
            }
            return dataSet;
        }

        internal XElement ToXml()
        {
            return new XElement("Dictionary",
                new XElement("DataSources", DataSources.Select(s => new XElement("DataSource",
                    new XAttribute("Type", s.GetType().FullName),
                    new XAttribute("Name", s.Name ?? string.Empty),
                    new XAttribute("Alias", s.Alias ?? string.Empty),
                    new XAttribute("NameInSource", s.NameInSource ?? string.Empty),
                    s.Columns.Select(c => new XElement("Column",
                        new XAttribute("Name", c.Name ?? string.Empty),
                        new XAttribute("Alias", c.Alias ?? string.Empty),
                        new XAttribute("Type", c.Type.AssemblyQualifiedName)))))),
                new XElement("Relations", Relations.Select(r => new XElement("Relation",
                    new XAttribute("Name", r.Name),
                    new XAttribute("Alias", r.Alias ?? string.Empty),
                    new XAttribute("Parent", r.ParentSource.Name),
                    new XAttribute("Child", r.ChildSource.Name),
                    new XAttribute("ParentColumns", string.Join(",", r.ParentColumns)),
                    new XAttribute("ChildColumns", string.Join(",", r.ChildColumns))))),
                new XElement("Variables", Variables.Select(v => new XElement("Variable",
                    new XAttribute("Name", v.Name ?? string.Empty),
                    new XAttribute("Value", v.Value ?? string.Empty)))));
        }

        internal void FromXml(XElement element)
        {
            Clear();
            if (element == null)
            {
                return;
            }
            foreach (var s in element.Element("DataSources").Elements())
            {
                var source = (StiDataSource)Activator.CreateInstance(Type.GetType((string)s.Attribute("Type"), true));
                source.Name = (string)s.Attribute("Name");
                source.Alias = (string)s.Attribute("Alias");
                source.NameInSource = (string)s.Attribute("NameInSource");
                foreach (var c in s.Elements())
                {
                    source.Columns.Add(new StiDataColumn
                    {
                        Name = (string)c.Attribute("Name"),
                        Alias = (string)c.Attribute("Alias"),
                        Type = Type.GetType((string)c.Attribute("Type"), true)
                    });
                }
                DataSources.Add(source);
            }
            foreach (var r in element.Element("Relations").Elements())
            {
                Relations.Add(new StiDataRelation((string)r.Attribute("Name"),
                    DataSources.First(x => x.Name == (string)r.Attribute("Parent")),
                    DataSources.First(x => x.Name == (string)r.Attribute("Child")),
                    ((string)r.Attribute("ParentColumns")).Split(','),
                    ((string)r.Attribute("ChildColumns")).Split(','))
                {
                    Alias = (string)r.Attribute("Alias")
                });
            }
            foreach (var v in element.Element("Variables").Elements())
            {
                Variables.Add(new StiVariable { Name = (string)v.Attribute("Name"), Value = (string)v.Attribute("Value") });
            }
        }
    }

    public class StiDataSource
    {
        public string Name { get; set; }

        public string Alias { get; set; }

        public string NameInSource { get; set; }

        public StiDataColumnsCollection Columns { get; } = new StiDataColumnsCollection();
    }

    public class StiDataTableSource : StiDataSource
    {
    }

    public class StiDataColumn
    {
        public string Name { get; set; }

        public string Alias { get; set; }

        public Type Type { get; set; }
    }

    public class StiDataRelation
    {
        public StiDataRelation(string name, StiDataSource parentSource, StiDataSource childSource, string[] parentColumns, string[] childColumns)
        {
            Name = name;
            ParentSource = parentSource;
            ChildSource = childSource;
            ParentColumns = parentColumns;
            ChildColumns = childColumns;
        }

        public string Name { get; set; }

        public string Alias { get; set; }

        public StiDataSource ParentSource { get; set; }

        public StiDataSource ChildSource { get; set; }

        public string[] ParentColumns { get; set; }

        public string[] ChildColumns { get; set; }
    }

    public class StiVariable
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class StiDataSourcesCollection : Collection<StiDataSource>
    {
    }

    public class StiDataColumnsCollection : Collection<StiDataColumn>
    {
    }

    public class StiDataRelationsCollection : Collection<StiDataRelation>
    {
    }

    public class StiVariablesCollection : Collection<StiVariable>
    {
    }
}
