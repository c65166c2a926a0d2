/*
 * Runs the program's Main end to end and checks the XML report it writes. Each test writes a
 * schema and a document into a temp folder of its own, then calls Main with the document, schema
 * and report paths plus extra arguments. It then parses the report and inspects the root's child
 * elements. The shared Invalid document breaks the schema twice: "soon" is not an xs:int, and
 * magazine is not allowed in the sequence.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace VSAX3.StaticTest.Tests
{
    // Each test runs Program's Main on files that it writes to a fresh folder.
    public class ProgramTests
    {
        const string Schema = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' {0}>{1}</xs:schema>";
        const string Invalid = "<library><book>soon</book><magazine/></library>";

        /// <summary>
        /// The trailing slash lets file names be appended directly. xUnit builds a new instance for
        /// each test, so each test gets a new folder.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory().FullName + "/";

        XmlNodeList Run(string doc, params string[] args)
        {
            File.WriteAllText(dir + "lib.xsd", string.Format(Schema, "",
                "<xs:element name='library'><xs:complexType><xs:sequence><xs:element name='book' type='xs:int' maxOccurs='9'/></xs:sequence></xs:complexType></xs:element>"));
            if (doc != null)
                File.WriteAllText(dir + "doc.xml", doc);
            // Main receives the document, the schema (args[0] under dir, so "+" becomes a path
            // ending in +), the report, and then the remaining args as given, including a null
            // pairs value.
            string[] main = new[] { dir + "doc.xml", dir + args[0], dir + "report.xml" }.Concat(args.Skip(1)).ToArray();
            // Calls Main by reflection through the assembly's entry point, inside the test
            // process.
            typeof(SnpXmlValidatingReader).Assembly.EntryPoint.Invoke(null, new object[] { main });
            XmlDocument report = new XmlDocument();
            report.Load(dir + "report.xml");
            return report.DocumentElement.ChildNodes;
        }

        static string[] XPaths(XmlNodeList errors) => errors.Cast<XmlElement>().Select(e => e.GetAttribute("xpath")).ToArray();

        [Fact]
        public void OneSchemaReportsEachErrorWithItsPath()
        {
            XmlNodeList errors = Run(Invalid, "lib.xsd", "10", "1");
            Assert.Equal(new[] { "/library/book", "/library/magazine" }, XPaths(errors));
            Assert.Equal("80131941", ((XmlElement)errors[0]).GetAttribute("errorcode"));
            Assert.Contains("soon", ((XmlElement)errors[0]).GetAttribute("message"));
            // The file written beside the report with a .net suffix must not contain the text
            // "error".
            Assert.DoesNotContain("error", File.ReadAllText(dir + "report.xml.net"));
            Assert.Empty(Run("<library><book>1</book></library>", "lib.xsd", "10", "1"));
        }

        [Fact]
        public void SchemaListReportsErrorsInEachNamespace()
        {
            File.WriteAllText(dir + "p.xsd", string.Format(Schema, "targetNamespace='urn:p'",
                "<xs:element name='a'><xs:complexType><xs:sequence><xs:any namespace='urn:q'/></xs:sequence><xs:attribute name='n' type='xs:int'/></xs:complexType></xs:element>"));
            File.WriteAllText(dir + "q.xsd", string.Format(Schema, "targetNamespace='urn:q'", "<xs:element name='b' type='xs:int'/>"));
            // The fifth argument alternates namespace and schema path, separated by semicolons.
            // Both the bad attribute n on a and the non-integer b are reported.
            XmlNodeList errors = Run("<a xmlns='urn:p' n='x'><b xmlns='urn:q'>y</b></a>", "+", "10", "1", "urn:p;p.xsd;urn:q;q.xsd");
            Assert.Equal(new[] { "/a", "/a/b" }, XPaths(errors));
        }

        [Theory]
        [InlineData("1", "1", 1)]
        [InlineData("10", "0", 0)]
        public void CapAndParseOnlyLimitTheErrors(string cap, string validate, int count)
        {
            // A cap of 1 keeps one of the two errors, and validate "0" yields none even though the
            // cap allows ten.
            Assert.Equal(count, Run(Invalid, "lib.xsd", cap, validate).Count);
        }

        [Theory]
        [InlineData(null, "Could not find file", "lib.xsd")]
        [InlineData("<library>", "Unexpected end of file", "lib.xsd")]
        [InlineData(Invalid, "outside the bounds", "+", ";lib.xsd;urn:q")]
        public void FatalErrorIsReported(string doc, string message, string schema, string pairs = null)
        {
            XmlElement fatal = (XmlElement)Assert.Single(Run(doc, schema, "10", "1", pairs));
            Assert.Equal("fatalerror", fatal.Name);
            Assert.Contains(message, fatal.GetAttribute("message"));
            Assert.NotEmpty(fatal.GetAttribute("source") + fatal.GetAttribute("stacktrace"));
            if (doc != null)
                File.Open(dir + "doc.xml", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }
    }
}
