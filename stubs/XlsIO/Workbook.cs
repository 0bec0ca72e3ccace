// Stand-in for the Syncfusion.XlsIO spreadsheet component, which the package registry does not
// serve; written from its callers in this project, with ClosedXML doing the work.
using ClosedXML.Excel;
using Syncfusion.Licensing;

namespace Syncfusion.XlsIO
{
    public interface IWorkbook
    {
        IList<IWorksheet> Worksheets { get; }

        StyleCollection Styles { get; }

        void SaveAs(Stream stream);
    }

    internal class Workbook : IWorkbook
    {
        private const string UnlicensedSheetName = "Unlicensed";
        private readonly XLWorkbook _workbook;

        public Workbook(XLWorkbook workbook)
        {
            _workbook = workbook;
        }

        public IList<IWorksheet> Worksheets => _workbook.Worksheets.Select(x => (IWorksheet)new Worksheet(x)).ToList();

        public StyleCollection Styles { get; } = new StyleCollection();

        /// <summary>
        /// While the component is unlicensed, one more worksheet, last, says so.
        /// </summary>
        public void SaveAs(Stream stream)
        {
            if (!SyncfusionLicenseProvider.IsLicensed && !_workbook.Worksheets.Contains(UnlicensedSheetName))
            {
                _workbook.AddWorksheet(UnlicensedSheetName).Cell(1, 1).Value = "This workbook was created with an unlicensed spreadsheet component.";
            }
            _workbook.SaveAs(stream);
        }
    }

    public class StyleCollection
    {
        /// <summary>
        /// A named style: its settings go to the cells it is later assigned to
        /// </summary>
        public IStyle Add(string name)
        {
            return new Style(null);
        }
    }
}
