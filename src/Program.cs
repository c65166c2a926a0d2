/*
 * Validates an XML file against XSD schemas named on the command line and writes the outcome as an
 * XML report. Each validation error the reader collects becomes an error element under the report
 * root. Any exception during loading or validation adds one fatalerror element instead. The full
 * report is saved last, whether or not validation failed.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Schema;
using System.Xml;

namespace VSAX3.StaticTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // Needed so the windows-1251 encoding named in the report's declaration is available
            // when the report is saved.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            XmlDocument xmlreport = new XmlDocument();
            xmlreport.LoadXml("<?xml version=\"1.0\" encoding=\"windows-1251\"?><report></report>");

            // Arguments in order: XML file, schema path, report path, error limit, "1" to validate
            // everything, then the schema list used in '+' mode.
            string xmlfilename = args[0];
            string schemafile = args[1];
            string reportfile = args[2];
            UInt16 numerrors = UInt16.Parse(args[3]);
            Boolean validateall = (args[4] == "1");

            // An empty report is written to the ".net" path before any validation work begins.
            xmlreport.Save(reportfile + ".net");

            try
            {
                using FileStream stream = new FileStream(xmlfilename, FileMode.Open, FileAccess.Read);
                XmlSchemaSet schemas = new XmlSchemaSet();
                // A trailing '+' makes the schema argument a path prefix and args[5] a list of
                // namespace;file pairs. For example, "xsd/+" with "urn:a;a.xsd" loads xsd/a.xsd
                // for namespace urn:a. An odd item count throws inside the try and ends as a
                // fatalerror.
                if (schemafile[schemafile.Length - 1] == '+')
                {
                    String schemaprefix = schemafile.Substring(0, schemafile.Length - 1);
                    string[] schemanames = args[5].Split(';');
                    for (int i = 0; i < schemanames.Length; i += 2)
                        schemas.Add(schemanames[i], schemaprefix + schemanames[i + 1]);
                }
                else
                    schemas.Add("", schemafile);

                SnpXmlValidatingReader Snap = new SnpXmlValidatingReader();
                Snap.ValidatingType = validateall ? EVsaxValidateType.EV_VALIDATE_ALL : EVsaxValidateType.EV_NO_VALIDATE;
                Snap.ErrorCounter = numerrors;

                Snap.Validate(stream, Path.GetFileName(xmlfilename), schemas);

                foreach (ErrorsStruct err in Snap.ErrorHandler.Errors)
                {
                    XmlElement errelem = xmlreport.CreateElement("error");

                    // name, linenumber and lineposition are always written empty; only xpath,
                    // errorcode and message carry data.
                    errelem.Attributes.Append(xmlreport.CreateAttribute("name"));
                    errelem.Attributes["name"].Value = "";

                    errelem.Attributes.Append(xmlreport.CreateAttribute("xpath"));
                    errelem.Attributes["xpath"].Value = err.XPath;

                    errelem.Attributes.Append(xmlreport.CreateAttribute("linenumber"));
                    errelem.Attributes["linenumber"].Value = "";

                    errelem.Attributes.Append(xmlreport.CreateAttribute("lineposition"));
                    errelem.Attributes["lineposition"].Value = "";

                    errelem.Attributes.Append(xmlreport.CreateAttribute("errorcode"));
                    errelem.Attributes["errorcode"].Value = err.ErrorCode;

                    errelem.Attributes.Append(xmlreport.CreateAttribute("message"));
                    errelem.Attributes["message"].Value = err.ErrorText;

                    // ChildNodes[0] is the XML declaration, so index 1 is the report element.
                    xmlreport.ChildNodes[1].AppendChild(errelem);
                }
                Snap.Close();
            }
            catch (Exception e)
            {
                // Error elements appended before the exception stay in the report.
                XmlElement errelem = xmlreport.CreateElement("fatalerror");

                errelem.Attributes.Append(xmlreport.CreateAttribute("message"));
                errelem.Attributes["message"].Value = e.Message;

                errelem.Attributes.Append(xmlreport.CreateAttribute("source"));
                errelem.Attributes["source"].Value = e.Source;

                errelem.Attributes.Append(xmlreport.CreateAttribute("stacktrace"));
                errelem.Attributes["stacktrace"].Value = e.StackTrace;

                xmlreport.ChildNodes[1].AppendChild(errelem);
            }
            xmlreport.Save(reportfile);
        }
    }
}
