// Stand-in for Microsoft Word's interop (Microsoft.Office.Interop.Word): Word is a host program that is
// not on these machines. It opens a document and saves it as a plain HTML page of its text: a .docx
// gives its paragraphs' text, any other file its text as it stands. DocUpload calls it by reflection.
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Web;
using System.Xml;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatHTML = 8
    }

    public class ApplicationClass
    {
        public Documents Documents { get; } = new Documents();

        public void Quit()
        {
        }
    }

    public class Documents
    {
        public Document Open(object FileName, object ConfirmConversions, object ReadOnly)
        {
            return new Document((string)FileName);
        }
    }

    public class Document
    {
        private readonly string fileName;

        public Document(string fileName)
        {
            this.fileName = fileName;
        }

        public void SaveAs(object FileName, object FileFormat)
        {
            StringBuilder html = new StringBuilder("<html><body>");
            foreach (string paragraph in Paragraphs())
            {
                html.Append("<p>" + HttpUtility.HtmlEncode(paragraph) + "</p>");
            }
            File.WriteAllText((string)FileName, html.Append("</body></html>").ToString());
        }

        public void Close()
        {
        }

        private string[] Paragraphs()
        {
            if (!fileName.ToLower().EndsWith(".docx"))
            {
                return File.ReadAllLines(fileName);
            }
            using (ZipArchive zip = ZipFile.OpenRead(fileName))
            using (Stream stream = zip.GetEntry("word/document.xml").Open())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                XmlNodeList nodes = doc.SelectNodes("//w:p", ns);
                string[] paragraphs = new string[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                {
                    paragraphs[i] = nodes[i].InnerText;
                }
                return paragraphs;
            }
        }
    }
}
