// Stand-in for the Syncfusion.XlsIO spreadsheet component, which the package registry does not
// serve; written from its callers in this project, with ClosedXML doing the work.
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    /// <summary>
    /// Setters only, while Syncfusion's IStyle also lets these be read.
    /// </summary>
    public interface IStyle
    {
        StyleFont Font { get; }

        IReadOnlyDictionary<ExcelBordersIndex, StyleBorder> Borders { get; }

        bool WrapText { set; }

        ExcelHAlign HorizontalAlignment { set; }

        ExcelVAlign VerticalAlignment { set; }
    }

    /// <summary>
    /// The style of some cells, changed in place, or a named style (no cells) that records its
    /// settings until it is assigned to cells.
    /// </summary>
    internal class Style : IStyle
    {
        private readonly IXLRange _cells;
        private readonly List<Action<IXLStyle>> _settings = new List<Action<IXLStyle>>();

        public Style(IXLRange cells)
        {
            _cells = cells;
            Font = new StyleFont(Set);
            Borders = Enum.GetValues<ExcelBordersIndex>().ToDictionary(x => x, x => new StyleBorder(Set, x));
        }

        public StyleFont Font { get; }

        public IReadOnlyDictionary<ExcelBordersIndex, StyleBorder> Borders { get; }

        public bool WrapText
        {
            set => Set(x => x.Alignment.WrapText = value);
        }

        public ExcelHAlign HorizontalAlignment
        {
            set => Set(x => x.Alignment.Horizontal = Enum.Parse<XLAlignmentHorizontalValues>(value.ToString().Replace("HAlign", "")));
        }

        public ExcelVAlign VerticalAlignment
        {
            set => Set(x => x.Alignment.Vertical = Enum.Parse<XLAlignmentVerticalValues>(value.ToString().Replace("VAlign", "")));
        }

        public void ApplyTo(IXLRange cells)
        {
            _settings.ForEach(x => x(cells.Style));
        }

        private void Set(Action<IXLStyle> setting)
        {
            if (_cells == null)
            {
                _settings.Add(setting);
            }
            else
            {
                setting(_cells.Style);
            }
        }
    }

    public class StyleFont
    {
        private readonly Action<Action<IXLStyle>> _set;

        internal StyleFont(Action<Action<IXLStyle>> set)
        {
            _set = set;
        }

        public string FontName
        {
            set => _set(x => x.Font.FontName = value);
        }

        public double Size
        {
            set => _set(x => x.Font.FontSize = value);
        }

        public bool Bold
        {
            set => _set(x => x.Font.Bold = value);
        }

        public ExcelKnownColors Color
        {
            set => _set(x => x.Font.FontColor = XLColor.FromName(value.ToString()));
        }
    }

    public class StyleBorder
    {
        private readonly Action<Action<IXLStyle>> _set;
        private readonly ExcelBordersIndex _index;

        internal StyleBorder(Action<Action<IXLStyle>> set, ExcelBordersIndex index)
        {
            _set = set;
            _index = index;
        }

        public ExcelLineStyle LineStyle
        {
            set => _set(x =>
            {
                var lineStyle = Enum.Parse<XLBorderStyleValues>(value.ToString());
                switch (_index)
                {
                    case ExcelBordersIndex.EdgeLeft:
                        x.Border.LeftBorder = lineStyle;
                        break;
                    case ExcelBordersIndex.EdgeTop:
                        x.Border.TopBorder = lineStyle;
                        break;
                    case ExcelBordersIndex.EdgeRight:
                        x.Border.RightBorder = lineStyle;
                        break;
                    case ExcelBordersIndex.EdgeBottom:
                        x.Border.BottomBorder = lineStyle;
                        break;
                }
            });
        }
    }
}
