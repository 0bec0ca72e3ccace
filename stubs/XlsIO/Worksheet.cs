// Stand-in for the Syncfusion.XlsIO spreadsheet component, which the package registry does not
// serve; written from its callers in this project, with ClosedXML doing the work.
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IWorksheet
    {
        /// <summary>
        /// The whole sheet; a cell ("A6") or a range ("E10:F10") is found by its address
        /// </summary>
        CellRange Range { get; }
    }

    internal class Worksheet : IWorksheet
    {
        private readonly IXLWorksheet _worksheet;

        public Worksheet(IXLWorksheet worksheet)
        {
            _worksheet = worksheet;
        }

        public CellRange Range => new CellRange(_worksheet.AsRange());
    }

    public class CellRange
    {
        private readonly IXLRange _range;

        internal CellRange(IXLRange range)
        {
            _range = range;
        }

        public CellRange this[string address] => new CellRange(_range.Worksheet.Range(address));

        /// <summary>
        /// Null leaves the cells empty
        /// </summary>
        public string Text
        {
            set => _range.Value = value == null ? Blank.Value : value;
        }

        public double Number
        {
            set => _range.Value = value;
        }

        /// <summary>
        /// Assigning a named style gives these cells its settings; changes made through the
        /// style read here touch these cells only.
        /// </summary>
        public IStyle CellStyle
        {
            get => new Style(_range);
            set => ((Style)value).ApplyTo(_range);
        }

        public double ColumnWidth
        {
            set => _range.Worksheet.Columns(_range.RangeAddress.FirstAddress.ColumnNumber, _range.RangeAddress.LastAddress.ColumnNumber).Width = value;
        }

        public void Merge()
        {
            _range.Merge();
        }
    }
}
