using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace VSAX3
{
    // Reads a whole document and records its validation errors, at most ErrorCounter of them.
    public class SnpXmlValidatingReader
    {
        public EVsaxValidateType ValidatingType { get; set; }
        public UInt16 ErrorCounter { get; set; }
        public IVsaxErrorHandler ErrorHandler { get; } = new VsaxErrorHandler();

        private Stream input;
        private XmlReader reader;
        // Element names from the root down to the element last read, one per depth.
        private List<String> names = new List<String>();

        public void Validate(Stream stream, String documentName, XmlSchemaSet schemas)
        {
            input = stream;
            XmlReaderSettings settings = new XmlReaderSettings();
            if (ValidatingType == EVsaxValidateType.EV_VALIDATE_ALL)
            {
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = schemas;
                settings.ValidationEventHandler += OnValidationEvent;
            }
            reader = XmlReader.Create(stream, settings, documentName);
            while (reader.Read())
                if (reader.NodeType == XmlNodeType.Element)
                {
                    names.RemoveRange(reader.Depth, names.Count - reader.Depth);
                    names.Add(reader.Name);
                }
        }

        private void OnValidationEvent(object sender, ValidationEventArgs e)
        {
            if (ErrorHandler.Errors.Count >= ErrorCounter)
                return;
            String xpath = "";
            for (int i = 0; i < reader.Depth; i++)
                xpath += "/" + names[i];
            // The element the reader stands on may not be in names yet.
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.EndElement)
                xpath += "/" + reader.Name;
            ErrorHandler.Errors.Add(new ErrorsStruct { XPath = xpath, ErrorCode = e.Exception.HResult.ToString("X8"), ErrorText = e.Message });
        }

        public void Close()
        {
            reader.Close();
            input.Close();
        }
    }
}
