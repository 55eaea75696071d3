/*
 * Draws a two-panel terrain view. The left panel shows the height field as a shaded isometric
 * surface built from a 54×54 grid of quads. The right panel shows a planar map: a 96×96 colour
 * fill, contour polylines with index labels, the river, peaks, cliff marks, a north arrow, a scale
 * bar, a legend and, when there is room, a west–east height profile along the row v = 0.5. Contour
 * polylines are extracted once per field into _contours and reused on every Render. Pointer moves
 * over either panel are mapped back to normalised (u, v), reported through HoverChanged and drawn
 * as a marker in both panels, using the same layout helpers as rendering.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeTec.ContourMap;

/// <summary>Custom drawing surface: isometric height surface + planar contour map.</summary>
public sealed partial class ContourView : Control
{
    /// <summary>
    /// Contour cache, one entry per level in the order ContourLevels returned them, each holding
    /// open polylines in normalised (U, V) map coordinates; filled by the constructor and SetField
    /// and only read during Render.
    /// </summary>
    private readonly List<(float Level, List<List<(double U, double V)>> Segments)> _contours = new();
    private List<float> _levels = new();
    /// <summary>
    /// Maps a key such as "profile.title" or "legend.title" to display text; the default returns
    /// the key unchanged.
    /// </summary>
    public Func<string, string> T { get; set; } = static k => k;
    public TerrainField Field { get; private set; }

    /// <summary>
    /// Swaps the field and rebuilds the contour cache; the Clear is needed because otherwise the
    /// previous field's segments would remain and be drawn over the new map. Hover state is left
    /// untouched.
    /// </summary>
    public void SetField(TerrainField field)
    {
        Field = field;
        _levels = Field.ContourLevels();
        _contours.Clear();
        foreach (float level in _levels) _contours.Add((level, Field.ExtractContour(level)));
        InvalidateVisual();
    }

    /// <summary>
    /// Hover position in normalised field coordinates; it starts at the centre but nothing is drawn
    /// until _hasHover becomes true.
    /// </summary>
    private double _hoverU = 0.5;
    private double _hoverV = 0.5;
    private bool _hasHover;
    /// <summary>
    /// Raw pointer position, kept so the terrain-panel marker sits exactly under the cursor instead
    /// of being reprojected.
    /// </summary>
    private Point _pointerPosition;
    private HoverRegion _hoverRegion;

    /// <summary>
    /// Raised with u, v, smoothed height and classified feature on each pointer move that lands on
    /// a valid point; ClearHover does not raise it.
    /// </summary>
    public event Action<double, double, float, TerrainFeature>? HoverChanged;

    public bool ShowContours { get => _showContours; set => SetFlag(ref _showContours, value); }
    public bool ShowLabels { get => _showLabels; set => SetFlag(ref _showLabels, value); }
    public bool ShowSlope { get => _showSlope; set => SetFlag(ref _showSlope, value); }
    public bool Colored { get => _colored; set => SetFlag(ref _colored, value); }

    private bool _showContours = true;
    private bool _showLabels = true;
    private bool _showSlope = true;
    private bool _colored = true;

    /// <summary>
    /// Writes the backing field through ref and repaints only on an actual change, so setting the
    /// same value twice costs nothing.
    /// </summary>
    private void SetFlag(ref bool slot, bool value)
    {
        if (slot == value) return;
        slot = value;
        InvalidateVisual();
    }

    public ContourView(TerrainField field, Func<string, string> text)
    {
        Field = field;
        T = text;
        // Clipping keeps the isometric surface, which height lifts upward, from drawing outside
        // the control.
        ClipToBounds = true;
        _levels = Field.ContourLevels();
        // Same cache build as SetField; _contours starts empty here, so no Clear is needed.
        foreach (float level in _levels) _contours.Add((level, Field.ExtractContour(level)));

        PointerMoved += (_, e) =>
            {
                Point p = e.GetPosition(this);
                UpdateHover(p);
            };
        PointerExited += (_, _) => ClearHover();
    }

    /// <summary>
    /// Hit-tests the map area before the left panel. On the map the mapping is linear: a pointer at
    /// mapRect.X + 0.25 × Width gives u = 0.25.
    /// </summary>
    private void UpdateHover(Point p)
    {
        Size size = Bounds.Size;
        if (size.Width < 40 || size.Height < 40) return;

        (Rect panelLeft, Rect panelRight) = SplitRects(size);
        // The profile strip below the map is outside mapRect and outside panelLeft, so hovering
        // over it ends in ClearHover.
        Rect mapRect = ContourMapRect(panelRight);

        double u = -1, v = -1;
        HoverRegion region = HoverRegion.None;
        if (mapRect.Contains(p))
        {
            u = (p.X - mapRect.X) / mapRect.Width;
            v = (p.Y - mapRect.Y) / mapRect.Height;
            region = HoverRegion.ContourMap;
        }
        else if (panelLeft.Contains(p))
        {
            (u, v) = UnprojectIso(panelLeft, p);
            region = HoverRegion.Terrain;
        }

        // The range check matters mainly for the terrain panel, where points inside the panel but
        // outside the projected square give u or v outside [0, 1].
        if (region is not HoverRegion.None && u >= 0 && u <= 1 && v >= 0 && v <= 1)
        {
            _hoverU = u;
            _hoverV = v;
            _hasHover = true;
            _pointerPosition = p;
            _hoverRegion = region;
            float h = Field.SampleSmooth(u, v);
            TerrainFeature feature = TerrainAnalyzer.Classify(Field, u, v);
            HoverChanged?.Invoke(u, v, h, feature);
            InvalidateVisual();
        }
        else
        {
            ClearHover();
        }
    }

    private void ClearHover()
    {
        // The early return avoids a repaint on every pointer move while nothing is hovered.
        if (!_hasHover) return;
        _hasHover = false;
        _hoverRegion = HoverRegion.None;
        InvalidateVisual();
    }

    /// <summary>
    /// Uses 16 px padding at both sides and between two equal panels. For example, a width of 1000
    /// gives panelW = (1000 − 48) / 2 = 476, with the left panel at x = 16 and the right at x =
    /// 508.
    /// </summary>
    private (Rect left, Rect right) SplitRects(Size size)
    {
        const double pad = 16.0;
        double panelW = (size.Width - pad * 3) / 2.0;
        double panelH = size.Height - pad * 2;
        return (new Rect(pad, pad, panelW, panelH), new Rect(pad * 2 + panelW, pad, panelW, panelH));
    }

    /// <summary>
    /// Reserves a profile strip at the bottom of the panel: 30% of its height, capped at 132 px. At
    /// 50 px or less (panel height ≤ about 166) the map takes the whole panel. A 568 px panel gives
    /// min(132, 170.4) = 132, leaving a 436 px map.
    /// </summary>
    private static Rect ContourMapRect(Rect panel)
    {
        double profileH = Math.Min(132.0, panel.Height * 0.30);
        if (profileH <= 50) return panel;
        return new Rect(panel.X, panel.Y, panel.Width, panel.Height - profileH);
    }

    public override void Render(DrawingContext dc)
    {
        Size size = Bounds.Size;
        // Below 80 px in either direction nothing is drawn, not even the background.
        if (size.Width < 80 || size.Height < 80) return;

        dc.FillRectangle(new SolidColorBrush(Color.Parse("#0B1524")), new Rect(size));
        (Rect panelLeft, Rect panelRight) = SplitRects(size);
        DrawIsoTerrain(dc, panelLeft);
        DrawContourMap(dc, panelRight);
    }

    // -------------------------------------------------------- isometric terrain

    private void DrawIsoTerrain(DrawingContext dc, Rect r)
    {
        // Projection: u spreads across 62% of the width, v is squashed into 30% of the height, and
        // h lifts the point up. The centre sits 62% down to leave room above for raised terrain.
        // For a 500 px panel, heightScale is 0.055 px per unit, so 1000 m rises 55 px.
        double cx = r.X + r.Width * 0.5;
        double cy = r.Y + r.Height * 0.62;
        double scaleX = r.Width * 0.62;
        double scaleY = r.Height * 0.30;
        double heightScale = r.Height * 0.00011;

        Point Project(double u, double v, double h)
            => new(cx + (u - 0.5) * scaleX, cy + (v - 0.5) * scaleY - h * heightScale);

        // Quads are painted row by row from v = 0 (higher on screen) to v = 1, so later, nearer
        // rows overwrite farther ones where they overlap.
        const int gridN = 54;
        for (int j = 0; j < gridN; j++)
        {
            for (int i = 0; i < gridN; i++)
            {
                double u0 = i / (double)gridN;
                double u1 = (i + 1) / (double)gridN;
                double v0 = j / (double)gridN;
                double v1 = (j + 1) / (double)gridN;
                float h00 = Field.SampleSmooth(u0, v0);
                float h10 = Field.SampleSmooth(u1, v0);
                float h11 = Field.SampleSmooth(u1, v1);
                float h01 = Field.SampleSmooth(u0, v1);

                (byte R, byte G, byte B) = TerrainAnalyzer.ColorForHeight((h00 + h10 + h11 + h01) / 4f, Field.MinHeight, Field.MaxHeight);
                // This is the normalized height rise along the quad diagonal from (u0,v0) to
                // (u1,v1). Dividing by at least 1 avoids a divide-by-zero
                // on a flat field. A flat quad gives dh = 0, so shade = 0.78 + 0.21 = 0.99, close
                // to the base colour.
                float dh = (h11 - h00) / Math.Max(1f, Field.MaxHeight - Field.MinHeight);
                // Rising quads brighten and falling ones darken: dh = 0.5 gives 1.20, and dh = −1
                // gives 0.57. The clamp bounds shading to 0.55–1.25.
                double shade = 0.78 + 0.42 * (dh + 0.5);
                shade = Math.Clamp(shade, 0.55, 1.25);

                // Each channel is clamped because shade above 1 can push it past 255.
                SolidColorBrush fill = new(Color.FromRgb(
                    (byte)Math.Clamp(R * shade, 0, 255),
                    (byte)Math.Clamp(G * shade, 0, 255),
                    (byte)Math.Clamp(B * shade, 0, 255)));

                Point p00 = Project(u0, v0, h00);
                Point p10 = Project(u1, v0, h10);
                Point p11 = Project(u1, v1, h11);
                Point p01 = Project(u0, v1, h01);

                StreamGeometry quad = new();
                using (var ctx = quad.Open())
                {
                    ctx.BeginFigure(p00, true);
                    ctx.LineTo(p10);
                    ctx.LineTo(p11);
                    ctx.LineTo(p01);
                    ctx.EndFigure(true);
                }
                // Fill only, with no outline, so neighbouring quads meet without visible grid
                // lines.
                dc.DrawGeometry(fill, null, quad);
            }
        }

        if (_hasHover)
        {
            float hz = Field.SampleSmooth(_hoverU, _hoverV);
            // Hovering the terrain uses the pointer position. Hovering the map projects (u, v) at
            // its height, so the marker lands on the surface. The label shows the height truncated
            // to whole metres.
            Point hp = _hoverRegion == HoverRegion.Terrain ? _pointerPosition : Project(_hoverU, _hoverV, hz);
            dc.DrawEllipse(new SolidColorBrush(Colors.White), new Pen(new SolidColorBrush(CAccent), 2), hp, 5, 5);
            Point axisTo = new(hp.X, hp.Y + 30);
            dc.DrawLine(new Pen(new SolidColorBrush(CAccent), 1.5), hp, axisTo);
            Text(dc, $"{(int)hz} m", axisTo.X, axisTo.Y + 3, 11.5, Colors.White, bold: true, TextAlignment.Center);
        }
    }

    /// <summary>
    /// Inverse of Project with h = 0; the centre and scale constants must match DrawIsoTerrain, or
    /// hover and drawing drift apart.
    /// </summary>
    private (double u, double v) UnprojectIso(Rect r, Point p)
    {
        double cx = r.X + r.Width * 0.5;
        double cy = r.Y + r.Height * 0.62;
        double scaleX = r.Width * 0.62;
        double scaleY = r.Height * 0.30;
        double u = (p.X - cx) / scaleX + 0.5;
        double v = (p.Y - cy) / scaleY + 0.5;
        return (u, v);
    }

    // -------------------------------------------------------- contour map

    private void DrawContourMap(DrawingContext dc, Rect r)
    {
        Rect panelRect = r;
        Rect mapRect = ContourMapRect(panelRect);
        // The profile rectangle runs from the map's bottom to the panel's bottom; its height is
        // zero when ContourMapRect returned the whole panel.
        Rect profileRect = new(panelRect.X, mapRect.Bottom, panelRect.Width, panelRect.Bottom - mapRect.Bottom);
        r = mapRect;

        // Normalised to map pixels, with v = 0 at the top edge.
        Point P(double u, double v) => new(r.X + u * r.Width, r.Y + v * r.Height);

        const int fillN = 96;
        for (int j = 0; j < fillN; j++)
        {
            for (int i = 0; i < fillN; i++)
            {
                // Each cell is coloured by the height at its centre. The +1 px added to width and
                // height overlaps neighbours, so fractional cell sizes leave no seams.
                double u = (i + 0.5) / fillN;
                double v = (j + 0.5) / fillN;
                (byte R, byte G, byte B) = TerrainAnalyzer.ColorForHeight(Field.SampleSmooth(u, v), Field.MinHeight, Field.MaxHeight);
                // In uncoloured mode a single paper tone is used; the height colour is still
                // computed but ignored.
                SolidColorBrush fill = _colored
                    ? new SolidColorBrush(Color.FromRgb(R, G, B))
                    : new SolidColorBrush(Color.Parse("#F3F0E6"));
                dc.FillRectangle(fill, new Rect(r.X + r.Width * i / fillN, r.Y + r.Height * j / fillN, r.Width / fillN + 1, r.Height / fillN + 1));
            }
        }

        if (_showContours)
        {
            foreach ((float level, List<List<(double U, double V)>> segments) in _contours)
            {
                // A level within 0.5 of a multiple of 500 is an index contour, drawn thicker and
                // darker: 1500 % 500 = 0 qualifies, while 1520 % 500 = 20 does not.
                bool isIndex = Math.Abs(level % 500f) < 0.5f;
                Pen pen = new(new SolidColorBrush(isIndex ? CContourIndex : CContour), isIndex ? 2.0 : 1.0);
                foreach (var seg in segments)
                {
                    // Single-point segments cannot form a line and are skipped.
                    if (seg.Count < 2) continue;
                    StreamGeometry path = new();
                    using (var ctx = path.Open())
                    {
                        ctx.BeginFigure(P(seg[0].U, seg[0].V), false);
                        for (int k = 1; k < seg.Count; k++) ctx.LineTo(P(seg[k].U, seg[k].V));
                        ctx.EndFigure(false);
                    }
                    dc.DrawGeometry(null, pen, path);
                }
            }
        }

        if (_showLabels)
        {
            foreach ((float level, List<List<(double U, double V)>> segments) in _contours)
            {
                // The opposite test to the index check above, so only index levels get labels.
                if (Math.Abs(level % 500f) > 0.5f) continue;
                foreach (var seg in segments)
                {
                    // Labels go only on segments of at least 12 points, one per segment at its
                    // middle point, and only when at least 16 px from the left and right map
                    // edges.
                    if (seg.Count < 12) continue;
                    var mid = seg[seg.Count / 2];
                    Point lp = P(mid.U, mid.V);
                    if (lp.X >= r.X + 16 && lp.X <= r.Right - 16)
                        Text(dc, $"{(int)level}", lp.X, lp.Y - 7, 9.5, CContourIndex, bold: true, TextAlignment.Center);
                }
            }
        }

        // A river needs at least two points to form a line.
        if (Field.River.Count > 1)
        {
            StreamGeometry river = new();
            using (var ctx = river.Open())
            {
                ctx.BeginFigure(P(Field.River[0].U, Field.River[0].V), false);
                for (int i = 1; i < Field.River.Count; i++) ctx.LineTo(P(Field.River[i].U, Field.River[i].V));
                ctx.EndFigure(false);
            }
            Pen riverPen = new(new SolidColorBrush(Color.Parse("#2F7FD0")), 2.2) { LineJoin = PenLineJoin.Round, LineCap = PenLineCap.Round };
            dc.DrawGeometry(null, riverPen, river);
        }

        // Only the first four entries of Peaks are marked, each with a triangle and its height
        // label to the right.
        foreach ((double u, double v, float h) in Field.Peaks.Take(4))
        {
            Point p = P(u, v);
            // small triangular marker
            StreamGeometry tri = new();
            using (var ctx = tri.Open())
            {
                ctx.BeginFigure(new Point(p.X, p.Y - 6), true);
                ctx.LineTo(new Point(p.X - 5.5, p.Y + 4));
                ctx.LineTo(new Point(p.X + 5.5, p.Y + 4));
                ctx.EndFigure(true);
            }
            dc.DrawGeometry(new SolidColorBrush(Color.Parse("#3A2A18")), null, tri);
            Text(dc, $"{(int)h}", p.X + 8, p.Y - 8, 10, Color.Parse("#3A2A18"), bold: true, TextAlignment.Left);
        }

        // Marks up to 40 cliff points with a three-tooth zigzag spanning from x − 3 to x + 6
        // around each point.
        foreach ((double u, double v) in Field.Cliffs.Take(40))
        {
            Point p = P(u, v);
            StreamGeometry wave = new();
            using (var ctx = wave.Open())
            {
                ctx.BeginFigure(new Point(p.X - 3, p.Y + 3), false);
                for (int k = 0; k < 3; k++)
                {
                    double xx = p.X - 3 + k * 3.0;
                    ctx.LineTo(new Point(xx + 1.5, p.Y - 2));
                    ctx.LineTo(new Point(xx + 3.0, p.Y + 3));
                }
                ctx.EndFigure(false);
            }
            dc.DrawGeometry(null, new Pen(new SolidColorBrush(Color.Parse("#8B2E2E")), 1.4), wave);
        }

        // The crosshair spans the full map and is drawn from (u, v), whichever panel the hover
        // came from.
        if (_hasHover)
        {
            Point c = P(_hoverU, _hoverV);
            Pen crossPen = new(new SolidColorBrush(CAccent), 1.6);
            dc.DrawLine(crossPen, new Point(r.X, c.Y), new Point(r.Right, c.Y));
            dc.DrawLine(crossPen, new Point(c.X, r.Y), new Point(c.X, r.Bottom));
            dc.DrawEllipse(new SolidColorBrush(Colors.White), new Pen(new SolidColorBrush(CAccent), 2), c, 5, 5);
        }

        // Overlays are drawn after the data so they sit on top; the border is drawn last of all.
        DrawNorthArrow(dc, r);
        DrawScaleBar(dc, r);
        DrawLegend(dc, r);
        if (profileRect.Height > 50)
            DrawProfile(dc, profileRect, mapRect);

        dc.DrawRectangle(null, new Pen(new SolidColorBrush(CLine), 1.2), r);
    }

    /// <summary>
    /// The vertical scale runs from 0 at yBottom to maxH at yTop, so negative heights fall below
    /// the baseline. With a 132 px strip and maxH 2000, the usable span is 98 px and 1000 m sits 49
    /// px above the baseline.
    /// </summary>
    private void DrawProfile(DrawingContext dc, Rect r, Rect mapRect)
    {
        if (r.Height < 50) return;

        dc.FillRectangle(new SolidColorBrush(Color.FromArgb(235, 252, 250, 244)), r);
        dc.DrawRectangle(null, new Pen(new SolidColorBrush(Color.Parse("#2A3446")), 1.0), r);

        // The divisor is floored at 1 so that a field with MaxHeight 0 or below cannot divide by
        // zero. The y scale runs from height 0 at yBottom up to the divisor at yTop, with 16 px
        // headroom above and 18 px below.
        float maxH = MathF.Max(1f, Field.MaxHeight);
        double yBottom = r.Bottom - 18;
        double yTop = r.Y + 16;

        // Grid lines are drawn every 200 m, only strictly below maxH.
        for (float hv = 200f; hv < maxH; hv += 200f)
        {
            double y = yBottom - (hv / maxH) * (yBottom - yTop);
            dc.DrawLine(new Pen(new SolidColorBrush(Color.FromArgb(70, 42, 52, 70)), 0.8), new Point(r.X, y), new Point(r.Right, y));
            Text(dc, $"{hv:0}", r.X + 2, y - 8, 7.5, Color.Parse("#5A6B80"), false, TextAlignment.Left);
        }
        dc.DrawLine(new Pen(new SolidColorBrush(Color.Parse("#2A3446")), 1.2), new Point(r.X, yBottom), new Point(r.Right, yBottom));

        StreamGeometry profile = new();
        using (var ctx = profile.Open())
        {
            // Takes 161 samples along v = 0.5 from u = 0 to u = 1.
            for (int i = 0; i <= 160; i++)
            {
                double u = i / 160.0;
                float h = Field.SampleSmooth(u, 0.5);
                double y = yBottom - (h / maxH) * (yBottom - yTop);
                double x = r.X + u * r.Width;
                if (i == 0) ctx.BeginFigure(new Point(x, y), false);
                else ctx.LineTo(new Point(x, y));
            }
            ctx.EndFigure(false);
        }
        dc.DrawGeometry(null, new Pen(new SolidColorBrush(Color.Parse("#B03A2E")), 2.0), profile);

        // Dots and height labels mark the five quarter points of the profile.
        foreach (double u in new[] { 0.0, 0.25, 0.5, 0.75, 1.0 })
        {
            float h = Field.SampleSmooth(u, 0.5);
            double y = yBottom - (h / maxH) * (yBottom - yTop);
            double x = r.X + u * r.Width;
            dc.DrawEllipse(new SolidColorBrush(Color.Parse("#B03A2E")), null, new Point(x, y), 3, 3);
            Text(dc, $"{h:0}", x, y - 13, 8, Color.Parse("#8B2E24"), bold: true, TextAlignment.Center);
        }
        Text(dc, T("profile.title"), r.X + 6, r.Y + 3, 9, Color.Parse("#2A3446"), bold: true, TextAlignment.Left);

        // The dashed line marks the v = 0.5 row on the map that the profile shows; it appears only
        // when the profile is drawn.
        double py = mapRect.Y + mapRect.Height / 2;
        dc.DrawLine(new Pen(new SolidColorBrush(Color.Parse("#2A3446")), 1.2, DashStyle.Dash), new Point(mapRect.X, py), new Point(mapRect.Right, py));
    }

    private void DrawNorthArrow(DrawingContext dc, Rect r)
    {
        // The arrow sits 26 px from the map's right edge and points toward v = 0. Its dark left
        // half and light right half share the apex and the inner notch at y + 2.
        double x = r.Right - 26, y = r.Y + 20;
        StreamGeometry arrow = new();
        using (var ctx = arrow.Open())
        {
            ctx.BeginFigure(new Point(x, y - 12), true);
            ctx.LineTo(new Point(x - 5, y + 6));
            ctx.LineTo(new Point(x, y + 2));
            ctx.EndFigure(true);
        }
        dc.DrawGeometry(new SolidColorBrush(Color.Parse("#2A3446")), null, arrow);
        StreamGeometry half = new();
        using (var ctx = half.Open())
        {
            ctx.BeginFigure(new Point(x, y - 12), true);
            ctx.LineTo(new Point(x + 5, y + 6));
            ctx.LineTo(new Point(x, y + 2));
            ctx.EndFigure(true);
        }
        dc.DrawGeometry(new SolidColorBrush(Color.Parse("#8FA0B8")), null, half);
        Text(dc, "N", x, y + 8, 9.5, Color.Parse("#2A3446"), bold: true, TextAlignment.Center);
    }

    private void DrawScaleBar(DrawingContext dc, Rect r)
    {
        // The bar has a fixed 90 px length in four alternating 22.5 px segments labelled "0" and
        // "1 km", independent of panel or field size.
        const double lengthPx = 90;
        double x0 = r.X + 14, y0 = r.Bottom - 22;
        const double seg = lengthPx / 4.0;
        const double h = 5;
        for (int i = 0; i < 4; i++)
        {
            Rect seg0 = new(x0 + i * seg, y0, seg, h);
            dc.FillRectangle(new SolidColorBrush(i % 2 == 0 ? Color.Parse("#2A3446") : Colors.White), seg0);
            dc.DrawRectangle(new Pen(new SolidColorBrush(Color.Parse("#2A3446")), 0.8), seg0);
        }
        Text(dc, "0", x0, y0 - 11, 8.5, Color.Parse("#2A3446"), false, TextAlignment.Center);
        Text(dc, "1 km", x0 + lengthPx, y0 - 11, 8.5, Color.Parse("#2A3446"), false, TextAlignment.Center);
    }

    /// <summary>
    /// Nine height bins. Swatch colours use each bin's midpoint against a fixed 0–2000 range, not
    /// the field's MinHeight and MaxHeight.
    /// </summary>
    private void DrawLegend(DrawingContext dc, Rect r)
    {
        (float From, float To)[] bins =
        {
            (0f, 200f), (200f, 400f), (400f, 600f), (600f, 800f), (800f, 1000f),
            (1000f, 1200f), (1200f, 1400f), (1400f, 1600f), (1600f, 2000f),
        };

        const double w = 62, row = 11;
        // Nine rows of 11 px plus 16 px for the title gives 115 px, placed 12 px in from the map's
        // bottom-right corner.
        double panelH = bins.Length * row + 16;
        double px = r.Right - w - 12;
        double py = r.Bottom - panelH - 12;

        dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(210, 255, 255, 255)), null, new Rect(px, py, w, panelH));
        dc.DrawRectangle(null, new Pen(new SolidColorBrush(Color.Parse("#2A3446")), 0.9), new Rect(px, py, w, panelH));
        Text(dc, T("legend.title"), px + 5, py + 3, 8.5, Color.Parse("#2A3446"), bold: true, TextAlignment.Left);

        for (int i = 0; i < bins.Length; i++)
        {
            (float from, float to) = bins[i];
            (byte R, byte G, byte B) = TerrainAnalyzer.ColorForHeight((from + to) / 2f, 0f, 2000f);
            double y = py + 14 + i * row;
            dc.FillRectangle(new SolidColorBrush(Color.FromRgb(R, G, B)), new Rect(px + 5, y, 14, row - 2));
            dc.DrawRectangle(null, new Pen(new SolidColorBrush(Color.Parse("#2A3446")), 0.6), new Rect(px + 5, y, 14, row - 2));
            // The last bin (1600–2000) is labelled as open-ended.
            string label = to >= 2000f ? ">1600 m" : $"{from:0}–{to:0} m";
            Text(dc, label, px + 23, y, 8, Color.Parse("#2A3446"), false, TextAlignment.Left);
        }
    }

    private static readonly Color CInk = Color.Parse("#111A2E");
    private static readonly Color CLine = Color.Parse("#DCE7F8");
    private static readonly Color CContour = Color.Parse("#3B2A18");
    /// <summary>
    /// This colour serves both index contour lines and their labels, so labels match their lines.
    /// </summary>
    private static readonly Color CContourIndex = Color.Parse("#1F1508");
    private static readonly Color CAccent = Color.Parse("#2F6BFF");
    private static readonly Color CWarn = Color.Parse("#FF6B4A");
    private static readonly Typeface Font = new("Noto Sans CJK SC, Microsoft YaHei, Arial", FontStyle.Normal, FontWeight.Normal, FontStretch.Normal);

    /// <summary>
    /// Records which panel the hover came from. Terrain makes the isometric marker use the raw
    /// pointer position; ContourMap makes it reproject from (u, v).
    /// </summary>
    private enum HoverRegion
    {
        None,
        Terrain,
        ContourMap,
    }
}
