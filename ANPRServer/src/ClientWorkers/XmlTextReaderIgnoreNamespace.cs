/*
 * XML text reader that reports every namespace URI as empty, so elements match by local name.
 */
using System.IO;
using System.Xml;

namespace ANPRServer.ClientWorkers
{
    public class XmlTextReaderIgnoreNamespace : XmlTextReader
    {
        public XmlTextReaderIgnoreNamespace(Stream stream) : base(stream) { }
        public override string NamespaceURI => "";   // ignores incoming namespace
    }
}
