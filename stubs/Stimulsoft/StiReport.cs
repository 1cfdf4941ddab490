// Stand-in for the report engine's report class (Stimulsoft.Report.StiReport), which is not
// available here. A report holds pages of components and a data dictionary, and saves them as XML:
// the public settable plain-valued properties of the report (its subclasses' included), of each
// page and of each component, each component restored as its own type.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report
{
    public enum StiPageOrientation
    {
        Portrait,
        Landscape
    }

    public static class StiOptions
    {
        public static class Engine
        {
            public static string[] ReferencedAssemblies { get; set; } =
            {
                "System.dll", "System.Data.dll", "System.Drawing.dll", "System.Windows.Forms.dll", "System.Xml.dll"
            };
        }
    }

    public class StiReport : IDisposable
    {
        public StiReport()
        {
            Pages = new List<StiPage> { new StiPage { Name = "Page1" } };
            Dictionary = new StiDictionary();
        }

        public string ReportName { get; set; } = "Report";

        public string ReportAlias { get; set; } = "Report";

        public string ReportDescription { get; set; } = string.Empty;

        public string Script { get; set; } = string.Empty;

        public string[] ReferencedAssemblies { get; set; } = new string[0];

        public List<StiPage> Pages { get; private set; }

        public StiDictionary Dictionary { get; private set; }

        /// <summary>
        /// Data registered for rendering; not saved with the layout.
        /// </summary>
        public List<DataSet> DataStore { get; } = new List<DataSet>();

        public void RegData(DataSet dataSet)
        {
            // Stimulsoft registers each table of the set under its name so the report can render
            // from it; this stub only keeps the set in DataStore and renders nothing.
            DataStore.Add(dataSet);
        }

        /// <summary>
        /// Writes a new script holding the report class.
        /// </summary>
        public void ScriptNew()
        {
            // Stimulsoft's ScriptNew writes a full script with using directives, a namespace and
            // generated members; this stub writes only an empty class named after ReportName that
            // derives from the report's own type.
            Script = string.Format("public class {0} : {1}\n{{\n}}\n", ReportName, GetType().Name);
        }

        public StiComponentsCollection GetComponents()
        {
            var result = new StiComponentsCollection(null);
            foreach (var page in Pages)
            {
                result.Add(page);
                foreach (var component in page.GetComponents())
                {
                    result.Add(component);
                }
            }
            return result;
        }

        public void Save(string path)
        {
            File.WriteAllText(path, SaveToString());
        }

        public void Load(string path)
        {
            LoadFromString(File.ReadAllText(path));
        }

        /// <summary>
        /// Stimulsoft saves layouts in its own serializer format, while this stub writes its own
        /// XML of plain property values, so layouts saved by one are not in the format of the
        /// other.
        /// </summary>
        public string SaveToString()
        {
            var root = new XElement("StiReport", new XAttribute("Type", GetType().FullName));
            WriteValues(root, this);
            root.Add(Dictionary.ToXml());
            root.Add(new XElement("Pages", Pages.Select(ToXml)));
            return root.ToString();
        }

        /// <summary>
        /// Replaces the content of this report; text that is not a saved report throws.
        /// </summary>
        public void LoadFromString(string content)
        {
            var root = XElement.Parse(content);
            var pages = root.Element("Pages");
            if (root.Name != "StiReport" || pages == null)
            {
                throw new FormatException("The text is not a saved report.");
            }
            ReadValues(root, this);
            Dictionary.FromXml(root.Element("Dictionary"));
            Pages.Clear();
            Pages.AddRange(pages.Elements().Select(x => (StiPage)FromXml(x)));
        }

        /// <summary>
        /// A deep copy of the same type.
        /// </summary>
        public object Clone()
        {
            var copy = (StiReport)Activator.CreateInstance(GetType(), true);
            copy.LoadFromString(SaveToString());
            return copy;
        }

        public void Dispose()
        {
            DataStore.Clear();
        }

        private static XElement ToXml(StiComponent component)
        {
            var type = component.GetType();
            var element = new XElement("Component", new XAttribute("Type", type.FullName + ", " + type.Assembly.GetName().Name));
            WriteValues(element, component);
            var page = component as StiPage;
            if (page != null)
            {
                var margins = new XElement("Margins");
                WriteValues(margins, page.Margins);
                var watermark = new XElement("Watermark");
                WriteValues(watermark, page.Watermark);
                element.Add(margins, watermark);
            }
            var container = component as StiContainer;
            if (container != null)
            {
                element.Add(new XElement("Components", container.Components.Select(ToXml)));
            }
            return element;
        }

        private static StiComponent FromXml(XElement element)
        {
            var type = Type.GetType((string)element.Attribute("Type"), true);
            var component = (StiComponent)Activator.CreateInstance(type, true);
            ReadValues(element, component);
            var page = component as StiPage;
            if (page != null)
            {
                ReadValues(element.Element("Margins"), page.Margins);
                ReadValues(element.Element("Watermark"), page.Watermark);
            }
            var container = component as StiContainer;
            if (container != null)
            {
                foreach (var child in element.Element("Components").Elements())
                {
                    container.Components.Add(FromXml(child));
                }
            }
            return component;
        }

        /// <summary>
        /// Properties that a type converter turns into text and back (text, numbers, enums, colours,
        /// fonts) and string arrays are saved; other collections and references are not.
        /// </summary>
        private static IEnumerable<PropertyDescriptor> PlainProperties(object obj)
        {
            return TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>()
                .Where(p => !p.IsReadOnly && (p.PropertyType == typeof(string[]) || (!p.PropertyType.IsArray
                    && p.Converter.CanConvertTo(typeof(string)) && p.Converter.CanConvertFrom(typeof(string)))));
        }

        private static void WriteValues(XElement element, object obj)
        {
            foreach (var p in PlainProperties(obj))
            {
                var value = p.GetValue(obj);
                var items = value as string[];
                if (items != null)
                {
                    element.Add(new XElement(p.Name, items.Select(x => new XElement("Item", x))));
                }
                else if (value != null)
                {
                    element.Add(new XElement(p.Name, p.Converter.ConvertToString(null, CultureInfo.InvariantCulture, value)));
                }
            }
        }

        private static void ReadValues(XElement element, object obj)
        {
            if (element == null)
            {
                return;
            }
            foreach (var p in PlainProperties(obj))
            {
                var value = element.Element(p.Name);
                if (value != null && p.PropertyType == typeof(string[]))
                {
                    p.SetValue(obj, value.Elements("Item").Select(x => x.Value).ToArray());
                }
                else if (value != null)
                {
                    p.SetValue(obj, p.Converter.ConvertFromString(null, CultureInfo.InvariantCulture, value.Value));
                }
            }
        }
    }

    /// <summary>
    /// The look that a style copies from one component onto another: the brush colour, and the font
    /// of a text.
    /// </summary>
    public class StiStyle
    {
        public string Name { get; set; }

        public System.Drawing.Color BackColor { get; set; }

        public System.Drawing.Font Font { get; set; }

        /// <summary>
        /// Stimulsoft styles also carry the border, the text brush and the alignments; this stub
        /// copies only the back colour and a text's font.
        /// </summary>
        public void GetStyleFromComponent(StiComponent component)
        {
            BackColor = component.BackColor;
            Font = (component as StiText)?.Font?.Clone() as System.Drawing.Font;
        }

        public void SetStyleToComponent(StiComponent component)
        {
            component.BackColor = BackColor;
            var text = component as StiText;
            if (text != null && Font != null)
            {
                text.Font = Font.Clone() as System.Drawing.Font;
            }
        }
    }
}
