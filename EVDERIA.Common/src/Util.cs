using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace EVDERIA.Common
{
    public static class Util
    {
        /// <summary>
        /// Extracts every entry, with its folders, into outFolder, overwriting files already there.
        /// An empty password means none.
        /// </summary>
        public static void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
        {
            FastZip zip = new FastZip();
            if (!string.IsNullOrEmpty(password))
                zip.Password = password;
            zip.ExtractZip(archiveFilenameIn, outFolder, null);
        }

        public static void ExtractTar(string archive, string destFolder)
        {
            using (Stream stream = File.OpenRead(archive))
            using (TarArchive tar = TarArchive.CreateInputTarArchive(stream, Encoding.UTF8))
            {
                tar.ExtractContents(destFolder);
            }
        }

        /// <summary>
        /// Writes the gzip of input to output; leaveOpen keeps output open for the caller to read back.
        /// </summary>
        public static void GZipCompress(Stream input, Stream output, bool leaveOpen)
        {
            using (GZipStream zip = new GZipStream(output, CompressionMode.Compress, leaveOpen))
            {
                input.CopyTo(zip);
            }
        }

        /// <summary>
        /// Writes the raw deflate of input (no gzip header) to output.
        /// </summary>
        public static void RawCompress(Stream input, Stream output, bool leaveOpen)
        {
            using (DeflateStream zip = new DeflateStream(output, CompressionMode.Compress, leaveOpen))
            {
                input.CopyTo(zip);
            }
        }

        /// <summary>
        /// Escapes the five XML special characters; UnescapeXML gives the text back exactly.
        /// </summary>
        public static string EscapeXML(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// The inverse of EscapeXML: "&amp;" goes last, so an escaped entity text stays literal.
        /// </summary>
        public static string UnescapeXML(string text)
        {
            return text.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
        }

        /// <summary>
        /// Replaces the control characters that XML text cannot hold (tab and line breaks stay).
        /// </summary>
        public static string ReplaceNonPrintableChars(string text, string replacement)
        {
            return Regex.Replace(text, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", replacement);
        }
    }
}
