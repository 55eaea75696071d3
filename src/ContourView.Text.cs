using System.Globalization;
using Avalonia;
using Avalonia.Media;

namespace QuabeTec.ContourMap;

public sealed partial class ContourView
{
    /// <summary>
    /// Draws one line of text in the view's typeface. y is the top of the text; x is the left edge
    /// for Left, the centre for Center and the right edge for Right.
    /// </summary>
    private static void Text(DrawingContext dc, string text, double x, double y, double size, Color color, bool bold, TextAlignment align)
    {
        Typeface face = new(Font.FontFamily, Font.Style, bold ? FontWeight.Bold : Font.Weight, Font.Stretch);
        FormattedText ft = new(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, face, size, new SolidColorBrush(color));
        double left = align switch
        {
            TextAlignment.Center => x - ft.Width / 2,
            TextAlignment.Right => x - ft.Width,
            _ => x,
        };
        dc.DrawText(ft, new Point(left, y));
    }
}
