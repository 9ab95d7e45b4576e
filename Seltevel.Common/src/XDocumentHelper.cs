namespace Seltevel.Common
{
    using System.IO;
    using System.Xml.Linq;

    public static class XDocumentHelper
    {
        /// <summary>
        /// Loads an XML file that another program may hold open for writing.
        /// </summary>
        public static XDocument LoadUsingStream(string path)
        {
            // Sharing ReadWrite and Delete lets the open succeed while another process holds the
            // file open for writing or deleting.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                return XDocument.Load(stream);
            }
        }
    }
}
