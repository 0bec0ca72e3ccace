// Stand-in for the Syncfusion.XlsIO spreadsheet component, which the package registry does not
// serve; written from its callers in this project, with only the values they use.
namespace Syncfusion.XlsIO
{
    public enum ExcelVersion
    {
        Xlsx
    }

    public enum ExcelHAlign
    {
        HAlignCenter
    }

    public enum ExcelVAlign
    {
        VAlignCenter
    }

    public enum ExcelBordersIndex
    {
        EdgeLeft,
        EdgeTop,
        EdgeRight,
        EdgeBottom
    }

    public enum ExcelLineStyle
    {
        Thin
    }

    public enum ExcelKnownColors
    {
        Red
    }
}
