using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace VSAX3
{
    // Reads a whole document and records its validation errors, at most ErrorCounter of them.
    public class SnpXmlValidatingReader
    {
        public EVsaxValidateType ValidatingType { get; set; }
        public UInt16 ErrorCounter { get; set; }
        public VsaxErrorHandler ErrorHandler { get; } = new VsaxErrorHandler();

        private Stream input;
        private XmlReader reader;
        // Element names from the root down to the element last read, one per depth.
        private List<String> names = new List<String>();
        // Events of the current Read(), recorded once the reader stands on the node they belong to.
        private List<ValidationEventArgs> pending = new List<ValidationEventArgs>();

        public void Validate(Stream stream, String documentName, XmlSchemaSet schemas)
        {
            input = stream;
            XmlReaderSettings settings = new XmlReaderSettings();
            if (ValidatingType == EVsaxValidateType.EV_VALIDATE_ALL)
            {
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = schemas;
                settings.ValidationEventHandler += (sender, e) => pending.Add(e);
            }
            reader = XmlReader.Create(stream, settings, documentName);
            bool more;
            do
            {
                more = reader.Read();
                int depth = reader.Depth;
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.EndElement)
                    depth++;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    names.RemoveRange(reader.Depth, names.Count - reader.Depth);
                    names.Add(reader.Name);
                }
                foreach (ValidationEventArgs e in pending)
                    if (ErrorHandler.Errors.Count < ErrorCounter)
                        ErrorHandler.Errors.Add(new ErrorsStruct { XPath = String.Concat(names.Take(depth).Select(n => "/" + n)), ErrorCode = e.Exception.HResult.ToString("X8"), ErrorText = e.Message });
                pending.Clear();
            } while (more);
        }

        public void Close()
        {
            reader.Close();
            input.Close();
        }
    }
}
