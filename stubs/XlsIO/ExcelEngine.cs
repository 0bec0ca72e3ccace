// Stand-in for the Syncfusion.XlsIO spreadsheet component, which the package registry does not
// serve; written from its callers in this project, with ClosedXML doing the work.
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    /// <summary>
    /// Opens workbooks, and releases them when it is disposed
    /// </summary>
    public class ExcelEngine : IDisposable
    {
        public ExcelApplication Excel { get; } = new ExcelApplication();

        public void Dispose()
        {
            Excel.Workbooks.Dispose();
        }
    }

    public class ExcelApplication
    {
        /// <summary>
        /// Workbooks are always saved as xlsx here, whatever this is set to
        /// </summary>
        public ExcelVersion DefaultVersion { get; set; }

        public WorkbookCollection Workbooks { get; } = new WorkbookCollection();
    }

    public class WorkbookCollection : IDisposable
    {
        private readonly List<XLWorkbook> _opened = new List<XLWorkbook>();

        public IWorkbook Open(Stream stream)
        {
            var workbook = new XLWorkbook(stream);
            _opened.Add(workbook);
            return new Workbook(workbook);
        }

        public void Dispose()
        {
            _opened.ForEach(x => x.Dispose());
            _opened.Clear();
        }
    }
}
