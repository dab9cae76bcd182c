using System.IO;
using System.Text;


namespace Acoustics.Charting
{
    internal static class FileContentReader
    {
        #region Interactions

        /// <summary>
        /// Reads the text of a data file (the experiment and apparatus catalogs, the settings and product config).
        /// The data files ship as plain text, so the key is not needed to read them.
        /// </summary>
        public static string ReadText(string path, string key, Encoding encoding)
        {
            // A null encoding falls back to UTF-8; File.ReadAllText still switches encoding when
            // the file starts with a byte-order mark.
            return File.ReadAllText(path, encoding ?? Encoding.UTF8);
        }

        #endregion
    }
}
