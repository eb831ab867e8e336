/*
 * Carries the content of one loaded invoice file: the PDF bytes, the XML bytes with the XML file
 * name, and facts read from the PDF envelope. All members are plain get/set pairs.
 */
namespace MelroLia
{
    public class FileData
    {
        private byte[] _baPDFFile;
        private byte[] _baXMLFile;
        /// <summary>
        /// XMLFileName starts empty, not null.
        /// </summary>
        private string _strXMLFilename = string.Empty;
        private PdfEnvelopeFacts _pdfEnvelope;

        public FileData() { }

        public byte[] PDFFileContent
        {
            get { return _baPDFFile; }
            set { _baPDFFile = value; }
        }

        public byte[] XMLFileContent
        {
            get { return _baXMLFile; }
            set { _baXMLFile = value; }
        }

        public string XMLFileName
        {
            get { return _strXMLFilename; }
            set { _strXMLFilename = value; }
        }

        public PdfEnvelopeFacts PdfEnvelope
        {
            get { return _pdfEnvelope; }
            set { _pdfEnvelope = value; }
        }
    }
}
