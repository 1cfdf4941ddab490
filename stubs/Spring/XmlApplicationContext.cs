// Stands in for Spring.NET's XmlApplicationContext, which is not available.
using Spring.Objects.Factory.Support;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Spring.Context.Support
{
    /// <summary>
    /// Reads the objects of an objects.xml file in Spring's format: object elements with id and
    /// type ("Namespace.Class, Assembly"), holding property elements with name and ref.
    /// </summary>
    public class XmlApplicationContext : DefaultListableObjectFactory, IApplicationContext
    {
        private static readonly XNamespace Ns = "http://www.springframework.net";

        public XmlApplicationContext(string path)
        {
            foreach (var element in XDocument.Load(path).Root.Elements(Ns + "object"))
            {
                RegisterObjectDefinition(
                    (string)element.Attribute("id"),
                    Type.GetType((string)element.Attribute("type"), true),
                    element.Elements(Ns + "property").ToDictionary(x => (string)x.Attribute("name"), x => (string)x.Attribute("ref")));
            }
        }
    }
}
