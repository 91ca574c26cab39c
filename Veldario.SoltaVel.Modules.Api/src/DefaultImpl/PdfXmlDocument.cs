/*
 * An XmlDocument whose generic form loads the DataContractSerializer output of a given value, so a
 * data contract object can be handled as XML.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class PdfXmlDocument : XmlDocument
    {
        protected PdfXmlDocument()
        {
        }
    }

    public class PdfXmlDocument<T> : PdfXmlDocument
    {
        public PdfXmlDocument()
        {
        }

        public PdfXmlDocument(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            var sb = new StringBuilder();
            using (var stringWriter = new StringWriter(sb))
            {
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    serializer.WriteObject(writer, value);
                }
            }
            // The writers are disposed before loading, so all the XML has been flushed into the
            // StringBuilder.
            LoadXml(sb.ToString());
        }
    }
}
