using ClosedXML.Excel;

namespace BraviVex.Models
{
    /// <summary>
    /// Cell writers used by the Excel export.
    /// </summary>
    public static class XLWorksheetExtensions
    {
        public static void SetCell<T>(this IXLWorksheet worksheet, int row, int column, T value, bool bold)
        {
            var cell = worksheet.Cell(row, column).SetValue(value);
            cell.Style.Font.Bold = bold;
        }

        /// <summary>
        /// Writes the value with a thin border on every side. The number format is applied only
        /// when one is given.
        /// </summary>
        public static void SetBorderCell<T>(this IXLWorksheet worksheet, int row, int column, T value, string format = null)
        {
            var cell = worksheet.Cell(row, column).SetValue(value);
            cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

            if (format != null)
                cell.Style.NumberFormat.Format = format;
        }
    }
}
