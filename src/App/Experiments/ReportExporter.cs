using System.Data;
using System.IO;
using System.Text;
using App.Text;
using ClosedXML.Excel;

namespace App.Experiments
{
    /// <summary>
    /// Writes reports to files: an HTML page as it is, a results table as an Excel workbook
    /// </summary>
    static class ReportExporter
    {
        public static void SaveToFile(string html, string path)
        {
            // Encoding.UTF8 writes a byte order mark, and any existing file is overwritten.
            File.WriteAllText(path, html, Encoding.UTF8);
        }

        public static void Export(DataTable table, string path)
        {
            using (XLWorkbook workbook = new XLWorkbook())
            {
                // Column headers come from the DataTable columns; SaveAs overwrites an existing
                // file at path.
                workbook.Worksheets.Add(table, StringTable.ResultsSheetName());
                workbook.SaveAs(path);
            }
        }
    }
}
