using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace QuabeTec.ContourMap.Tests;

/// <summary>What a user does on the page: tabs, hover readout, the colour button and the drawing.</summary>
public sealed class PageTests
{
    private static readonly Color Accent = Color.Parse("#4D8CFF");

    [AvaloniaFact]
    public void KindTabs_SwitchTheFieldHighlightTheTabAloneAndReuseCachedFields()
    {
        OpenPage page = new();
        TerrainField mountain = page.View.Field;

        page.Click(page.Tab(TerrainKind.Hill));
        Assert.Equal(TerrainKind.Hill, page.View.Field.Kind);
        Assert.Equal(10f, page.View.Field.EffectiveInterval);
        foreach (TerrainKind kind in Enum.GetValues<TerrainKind>())
            Assert.Equal(kind == TerrainKind.Hill, ((ISolidColorBrush)page.Tab(kind).Background!).Color == Accent);

        page.Click(page.Tab(TerrainKind.Mountain));
        Assert.Same(mountain, page.View.Field);
    }

    [AvaloniaFact]
    public void Hover_ReadsOutTheMapAndTheReliefAndLeavingClearsIt()
    {
        OpenPage page = new();
        // The plateau's lowest point is 250 m, so relative height differs from elevation.
        page.Click(page.Tab(TerrainKind.Plateau));
        TerrainField field = page.View.Field;
        TextBlock readout = page.TextBlock(DefaultTexts.En["footer.hint"]);
        string Expected(double u, double v) =>
            $"Elevation {(int)field.SampleSmooth(u, v)} m\u3000Relative height {(int)(field.SampleSmooth(u, v) - field.MinHeight)} m";

        page.MoveTo(page.OverMap(0.5, 0.8));
        Assert.Equal(Expected(0.5, 0.8), readout.Text);
        string name = DefaultTexts.En["feature." + TerrainAnalyzer.Classify(field, 0.5, 0.8).ToString().ToLowerInvariant()];
        Assert.Equal(name, page.Find<TextBlock>(t => t.HorizontalAlignment == HorizontalAlignment.Right).Text);

        page.MoveTo(page.OverRelief(0.25, 0.4));
        Assert.Equal(Expected(0.25, 0.4), readout.Text);
        // The relief's hover shows on the map too, as a crosshair right across it, off the
        // dashed section line at v = 0.5.
        Point onCrosshair = page.OverMap(0.75, 0.4);
        Assert.True(IsAccent(page.PixelAt(onCrosshair)));

        page.MoveTo(new(600, 755));
        Assert.False(IsAccent(page.PixelAt(onCrosshair)));
    }

    /// <summary>The view's accent blue, which no height tint, contour or label comes near.</summary>
    private static bool IsAccent(Color c) => c.B > 200 && c.R < 120;

    [AvaloniaFact]
    public void ColourButton_TogglesTheTintAndItsLabel()
    {
        OpenPage page = new();
        TextBlock label = page.TextBlock("No colour");
        Border button = (Border)label.Parent!;

        page.Click(button);
        Assert.False(page.View.Colored);
        Assert.Equal("Colour", label.Text);

        page.Click(button);
        Assert.True(page.View.Colored);
        Assert.Equal("No colour", label.Text);
    }

    [AvaloniaFact]
    public void Drawing_TintsTheContourMapAndItsLegendAlikeByHeightOnlyWhileColoured()
    {
        OpenPage page = new();
        // The centre of fill cell (60, 84) of 96, where no contour, label or marker passes.
        (double u, double v) = (60.5 / 96, 84.5 / 96);
        Point p = page.OverMap(u, v);
        float h = page.View.Field.SampleSmooth(u, v);
        (byte r, byte g, byte b) = TerrainAnalyzer.ColorForHeight(h, 0, 0);

        Assert.Equal(Color.FromRgb(r, g, b), page.PixelAt(p));
        // The mountain spans 0 to about 1320 m, yet its legend's swatch for that 200 m band, in
        // the box at the map's bottom right corner, shows the same tint.
        Point corner = page.OverMap(1, 1);
        Assert.Equal(Color.FromRgb(r, g, b), page.PixelAt(new(corner.X - 62, corner.Y - 108.5 + 11 * (int)(h / 200))));
        page.Click((Border)page.TextBlock("No colour").Parent!);
        Assert.Equal(Color.Parse("#F3F0E6"), page.PixelAt(p));
    }
}
