using System.Xml.Linq;

namespace PelvatraPrerequisiteXml
{
    /// <summary>
    /// One element of a product's prerequisite XML, e.g. &lt;psmodule name="ActiveDirectory" /&gt;.
    /// </summary>
    public class Prerequiste
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }

        public static Prerequiste Parse(XElement element)
        {
            return new Prerequiste { Type = element.Name.LocalName, Name = (string)element.Attribute("name"), Version = (string)element.Attribute("version") };
        }
    }
}
