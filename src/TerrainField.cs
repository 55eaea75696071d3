/*
 * Builds a square grid of heights in metres for one of five landform kinds, in the constructor,
 * from fixed formulas, so the same kind and size always give the same surface. Each builder fills
 * Heights and records MinHeight and MaxHeight. BuildFeatures then uses those bounds to collect
 * guide data: candidate peaks, steep cliff points, and a river traced downhill from the highest
 * peak. Callers read the surface through nearest-neighbour HeightAt or bilinear SampleSmooth,
 * which TerrainAnalyzer uses throughout. Contours come from ContourLevels, which picks the
 * heights, and ExtractContour, which runs marching squares over each cell and chains the segments
 * into polylines.
 */
using System;
using System.Collections.Generic;

namespace QuabeTec.ContourMap;

/// <summary>高度采样网格（米级地形面）。坐标 u,v ∈ [0,1]，0 为西/北边。</summary>
public sealed class TerrainField
{
    /// <summary>
    /// Builders map column x to u = x/(Size-1), so Size must be at least 2. The peak and cliff
    /// scans only find points once Size is larger than 8 and 6.
    /// </summary>
    public int Size { get; }                       // 网格边长 N，高度采样 N*N
    /// <summary>
    /// Indexed [row, column], that is [y from v, x from u], so Heights[0, Size-1] is the north-east
    /// corner.
    /// </summary>
    public float[,] Heights { get; }               // 米
    /// <summary>
    /// Set once by whichever builder ran, from the heights after they are clamped at zero.
    /// BuildFeatures and ContourLevels read it.
    /// </summary>
    public float MinHeight { get; private set; }
    public float MaxHeight { get; private set; }
    public TerrainKind Kind { get; }

    /// <summary>课本教材常用的等高距（米），例如 100。</summary>
    public float Interval { get; init; } = 100f;

    // 地形部位标注（仅用于判读提示，导学图）
    public List<(double U, double V, double R, TerrainFeature Kind)> Tags { get; } = new()
    {
        (0.34, 0.34, 0.045, TerrainFeature.Peak),
        (0.66, 0.52, 0.042, TerrainFeature.Peak),
        (0.50, 0.44, 0.055, TerrainFeature.Saddle),
        (0.90, 0.45, 0.035, TerrainFeature.Cliff),
        (0.22, 0.70, 0.045, TerrainFeature.Ridge),
        (0.50, 0.22, 0.040, TerrainFeature.Valley),
    };

    /// <summary>
    /// Points run in order from the highest peak downhill. The list stays empty when Peaks is
    /// empty.
    /// </summary>
    public List<(double U, double V)> River { get; } = new();
    /// <summary>山顶坐标（山峰）和陡崖点，供等高线点击判读。</summary>
    public List<(double U, double V, float H)> Peaks { get; } = new();
    /// <summary>
    /// Holds grid points sampled every third cell whose height change over four cells passes the
    /// cliff threshold in BuildFeatures.
    /// </summary>
    public List<(double U, double V)> Cliffs { get; } = new();

    /// <summary>
    /// Size and Heights must be set before Build, because every builder loops over Size and writes
    /// into Heights.
    /// </summary>
    public TerrainField(TerrainKind kind = TerrainKind.Mountain, int size = 192)
    {
        Size = size;
        Kind = kind;
        Heights = new float[size, size];
        Build(kind);
    }

    // 等高距：丘陵取 10 米，平原取 5 米，其余取 100 米
    public float EffectiveInterval => Kind switch
    {
        TerrainKind.Hill => 10f,
        TerrainKind.Plain => 5f,
        _ => 100f,
    };

    /// <summary>最近邻取高度（米）。</summary>
    public float HeightAt(double u, double v)
    {
        // Rounds to the nearest cell and clamps after rounding, so coordinates outside [0, 1]
        // return edge heights. Math.Round rounds halves to even: with Size 192, u = 0.5 gives
        // 95.5, which becomes column 96.
        var ix = (int)Math.Round(u * (Size - 1));
        var iy = (int)Math.Round(v * (Size - 1));
        ix = Math.Clamp(ix, 0, Size - 1);
        iy = Math.Clamp(iy, 0, Size - 1);
        return Heights[iy, ix];
    }

    public float SampleSmooth(double u, double v)
    {
        // Clamping first keeps x0 and x1 on the grid. At u = 1, x0 = x1 = Size-1 and fx = 0, so
        // the edge column is returned unmixed.
        var x = Math.Clamp(u, 0, 1) * (Size - 1);
        var y = Math.Clamp(v, 0, 1) * (Size - 1);
        var x0 = (int)Math.Floor(x); var y0 = (int)Math.Floor(y);
        var x1 = Math.Min(x0 + 1, Size - 1); var y1 = Math.Min(y0 + 1, Size - 1);
        var fx = x - x0; var fy = y - y0;
        var h00 = Heights[y0, x0]; var h10 = Heights[y0, x1];
        var h01 = Heights[y1, x0]; var h11 = Heights[y1, x1];
        // Blends along u on both rows, then along v. For example, fx = 0.25 between 100 and 200
        // gives 125.
        var a = h00 * (1 - fx) + h10 * fx;
        var b = h01 * (1 - fx) + h11 * fx;
        return (float)(a * (1 - fy) + b * fy);
    }

    // ------------------------------------------------------------
    // 陆地形态构造 —— 以高斯峰叠加正弦起伏生成，结果可复现
    // ------------------------------------------------------------

    void Build(TerrainKind kind)
    {
        // There is no default case. A value outside the five kinds leaves every height at zero and
        // MinHeight and MaxHeight at 0.
        switch (kind)
        {
            case TerrainKind.Mountain: BuildMountain(); break;
            case TerrainKind.Basin: BuildBasin(); break;
            case TerrainKind.Hill: BuildHill(); break;
            case TerrainKind.Plateau: BuildPlateau(); break;
            case TerrainKind.Plain: BuildPlain(); break;
        }
        // Must run after the builder, because the peak threshold and the river stop both read
        // MaxHeight and MinHeight.
        BuildFeatures();
    }

    // 山地：两峰夹鞍、单侧急坡陡崖、一道山脊、一条山谷
    void BuildMountain()
    {
        // Each entry is an elliptical Gaussian bump. At one radius (e = 1) it adds exp(-1.15) ≈
        // 0.32 of its H; at two radii it adds about 1%.
        var peaks = new[]
        {
            (U: 0.34, V: 0.34, H: 1180d, Rx: 0.26, Ry: 0.24),
            (U: 0.66, V: 0.52, H: 860d,  Rx: 0.20, Ry: 0.20),
            (U: 0.22, V: 0.70, H: 520d,  Rx: 0.18, Ry: 0.16),
            (U: 0.78, V: 0.22, H: 430d,  Rx: 0.16, Ry: 0.15),
        };
        float min = float.MaxValue, max = float.MinValue;
        for (var y = 0; y < Size; y++)
            for (var x = 0; x < Size; x++)
            {
                var u = x / (double)(Size - 1);
                var v = y / (double)(Size - 1);
                // This 120 m base lies under every bump and is the floor before the saddle trough
                // is subtracted.
                var h = 120d;
                foreach (var p in peaks)
                {
                    var dx = (u - p.U) / p.Rx;
                    var dy = (v - p.V) / p.Ry;
                    var e = dx * dx + dy * dy;
                    h += p.H * Math.Exp(-e * 1.15);
                }
                // 两座峰之间的强凹 = 鞍部
                var saddleDist = Math.Abs((u - 0.5) * 0.8 + (v - 0.44) * 0.6);
                h -= 210 * Math.Exp(-saddleDist * saddleDist / 0.0016);
                // 右缘陡崖：高度阶跃近 260 米
                if (u > 0.86 && v > 0.18 && v < 0.72)
                    h += 260 * SmoothStep(0.86, 0.895, u);
                // 左下角抬升一道山脊
                if (u < 0.30 && v > 0.60)
                    h += 90 * (1 - u / 0.30) * ((v - 0.6) / 0.4);
                // 叠加轻微起伏
                h += 18 * Math.Sin(u * 9.1) * Math.Cos(v * 7.7);
                // Negative heights are clamped to 0 before min and max are tracked, so MinHeight
                // is never below zero.
                var hf = (float)Math.Max(0, h);
                Heights[y, x] = hf;
                if (hf < min) min = hf;
                if (hf > max) max = hf;
            }
        MinHeight = min; MaxHeight = max;
    }

    // 盆地：中心邻近平地、外围窄环和深凹谷
    void BuildBasin()
    {
        float min = float.MaxValue, max = float.MinValue;
        for (var y = 0; y < Size; y++)
            for (var x = 0; x < Size; x++)
            {
                var u = x / (double)(Size - 1);
                var v = y / (double)(Size - 1);
                var dx = u - 0.5;
                var dy = v - 0.5;
                // r is 1 at the edge midpoints and about 1.41 at the corners. Clamping to 1.15
                // caps the rise: the midpoints reach 1060 m and the corners about 160 +
                // 900·1.15^2.2 ≈ 1384 m before the notch and ripple.
                var r = Math.Sqrt(dx * dx + dy * dy) * 2;     // 0 中心 .. 1 边沿
                // 远离中心，高度从平地 160 米急升至约 1060 米
                var h = 160 + 900 * Math.Pow(Math.Clamp(r, 0, 1.15), 2.2);
                // 外围边沿处让凹谷下沉，凸显盆地轮廓
                var angular = Math.Abs(Math.Atan2(dy, dx) - 0.5);
                // Atan2 is measured from the u axis, so this cuts a notch only in a wedge about
                // 0.35 rad either side of 0.5 rad, deepening from nothing at the centre to full
                // depth at the rim where r reaches 1.
                if (angular < 0.35)
                    h -= 320 * (1 - angular / 0.35) * Math.Clamp(r, 0, 1);
                // This ±14 m ripple is applied after the notch, so it also roughens the cut
                // valley.
                h += 14 * Math.Sin(u * 7.3) * Math.Cos(v * 6.1);
                var hf = (float)Math.Max(0, h);
                Heights[y, x] = hf;
                if (hf < min) min = hf;
                if (hf > max) max = hf;
            }
        MinHeight = min; MaxHeight = max;
    }

    // 丘陵
    void BuildHill()
    {
        var peaks = new[]
        {
            (U: 0.30, V: 0.32, H: 120d,  Rx: 0.20, Ry: 0.20),
            (U: 0.66, V: 0.28, H: 95d,  Rx: 0.17, Ry: 0.17),
            (U: 0.52, V: 0.62, H: 140d,  Rx: 0.22, Ry: 0.22),
            (U: 0.22, V: 0.72, H: 88d,   Rx: 0.16, Ry: 0.16),
            (U: 0.78, V: 0.70, H: 110d,  Rx: 0.18, Ry: 0.18),
        };
        float min = float.MaxValue, max = float.MinValue;
        for (var y = 0; y < Size; y++)
            for (var x = 0; x < Size; x++)
            {
                var u = x / (double)(Size - 1);
                var v = y / (double)(Size - 1);
                var h = 60d;
                foreach (var p in peaks)
                {
                    var dx = (u - p.U) / p.Rx;
                    var dy = (v - p.V) / p.Ry;
                    var e = dx * dx + dy * dy;
                    h += p.H * Math.Exp(-e * 1.3);
                }
                h += 10 * Math.Sin(u * 11) * Math.Cos(v * 9);
                var hf = (float)Math.Max(0, h);
                Heights[y, x] = hf;
                if (hf < min) min = hf;
                if (hf > max) max = hf;
            }
        MinHeight = min; MaxHeight = max;
    }

    // 高原：巨大平顶台面，四周向下陡降至盆底
    void BuildPlateau()
    {
        float min = float.MaxValue, max = float.MinValue;
        for (var y = 0; y < Size; y++)
            for (var x = 0; x < Size; x++)
            {
                var u = x / (double)(Size - 1);
                var v = y / (double)(Size - 1);
                var dx = u - 0.5;
                var dy = v - 0.5;
                var r = Math.Sqrt(dx * dx + dy * dy) * 2;
                double h;
                // r < 0.55 is the flat top at 1250 m. SmoothStep lowers the rim from 1250 to 250 m
                // between r = 0.55 and 0.78, and beyond that the base stays at 250 m.
                if (r < 0.55)
                    h = 1250;                              // 平顶台面约 1.25 公里
                else
                    h = 1250 - 1000 * SmoothStep(0.55, 0.78, r); // 向四周陡降到 250 米
                                                               // 台面上轻微纹理
                if (r < 0.55) h += 25 * Math.Sin(u * 6) * Math.Cos(v * 5);
                // Adds 30 m at the centre, falling to 0 wherever r is 1 or more.
                h += 30 * (1 - Math.Clamp(r, 0, 1));           // 中心微隆
                var hf = (float)Math.Max(0, h);
                Heights[y, x] = hf;
                if (hf < min) min = hf;
                if (hf > max) max = hf;
            }
        MinHeight = min; MaxHeight = max;
    }

    // 平原
    void BuildPlain()
    {
        float min = float.MaxValue, max = float.MinValue;
        for (var y = 0; y < Size; y++)
            for (var x = 0; x < Size; x++)
            {
                var u = x / (double)(Size - 1);
                var v = y / (double)(Size - 1);
                // A 22 m rise from west to east plus a ±8 m ripple keeps every height between
                // about 32 and 70 m, so with the 5 m interval the plain draws only a few contours.
                var h = 40 + 22 * u + 8 * Math.Sin(u * 4.2) * Math.Cos(v * 3.6);
                var hf = (float)Math.Max(0, h);
                Heights[y, x] = hf;
                if (hf < min) min = hf;
                if (hf > max) max = hf;
            }
        MinHeight = min; MaxHeight = max;
    }

    static double SmoothStep(double a, double b, double x)
    {
        // t is clamped, so the result is exactly 0 at or below a and exactly 1 at or above b, with
        // zero slope at both ends.
        var t = Math.Clamp((x - a) / (b - a), 0, 1);
        return t * t * (3 - 2 * t);
    }

    // ------------------------------------------------------------
    // 地形标注 + 流水线 + 陡崖
    // ------------------------------------------------------------

    public TerrainFeature TagAt(double u, double v)
    {
        // The first matching tag wins, so overlapping circles resolve in list order. The tags
        // are the mountain's own features, so they answer on the Mountain field only.
        if (Kind != TerrainKind.Mountain) return TerrainFeature.None;
        // The test uses <=, so a point exactly on a tag circle's rim counts as inside.
        foreach (var t in Tags)
        {
            var du = u - t.U;
            var dv = v - t.V;
            if (du * du + dv * dv <= t.R * t.R) return t.Kind;
        }
        return TerrainFeature.None;
    }

    void BuildFeatures()
    {
        // 山顶：依序检查最近的 8 邻网格，作为图示判读参考
        for (var gy = 4; gy < Size - 4; gy += 4)
            for (var gx = 4; gx < Size - 4; gx += 4)
            {
                // The scan steps every 4 cells and compares each point with its 8 neighbours 4
                // cells away. A tie does not disqualify a point, so a flat top can yield several
                // peaks. Points below 55% of MaxHeight are skipped.
                var u = gx / (double)(Size - 1);
                var v = gy / (double)(Size - 1);
                var h = Heights[gy, gx];
                if (h < MaxHeight * 0.55) continue;
                var isLocalMax = true;
                // Checking isLocalMax in the outer loop's condition ends both loops once the inner
                // loop breaks.
                for (var j = -4; j <= 4 && isLocalMax; j += 4)
                    for (var i = -4; i <= 4; i += 4)
                    {
                        if (i == 0 && j == 0) continue;
                        if (Heights[gy + j, gx + i] > h) { isLocalMax = false; break; }
                    }
                if (isLocalMax) Peaks.Add((u, v, h));
            }
        // Sorted highest first, so Peaks[0] is the river's source.
        Peaks.Sort((a, b) => b.H.CompareTo(a.H));

        // 陡崖点：梯度模长超过阈值
        for (var gy = 3; gy < Size - 3; gy += 3)
            for (var gx = 3; gx < Size - 3; gx += 3)
            {
                var u = gx / (double)(Size - 1);
                var v = gy / (double)(Size - 1);
                var dU = 0.004;
                // The differences span four cells but are divided by 2·0.004·(Size-1), so with
                // Size 192 the threshold m > 0.11 means a combined change of about 168 m across
                // those four cells.
                var gu = (Heights[gy, gx + 2] - Heights[gy, gx - 2]) / (2 * dU * (Size - 1)) / 1000.0;
                var gv = (Heights[gy + 2, gx] - Heights[gy - 2, gx]) / (2 * dU * (Size - 1)) / 1000.0;
                var m = Math.Sqrt(gu * gu + gv * gv);
                if (m > 0.11) Cliffs.Add((u, v));
            }

        // 简单的汇流河：从主峰沿最陡方向下滑
        if (Peaks.Count > 0)
        {
            // The river starts only from the highest peak found; lower peaks never start one.
            var (pu, pv, _) = Peaks[0];
            double cu = pu, cv = pv;
            River.Add((cu, cv));
            // The trace takes at most 400 steps of 0.012 each, about 2.3 cells on the default
            // grid.
            for (var step = 0; step < 400; step++)
            {
                var h = SampleSmooth(cu, cv);
                double bestU = cu, bestV = cv, bestH = h;
                var found = false;
                // The trace tries 16 directions 22.5° apart and takes the lowest sample that is
                // below the current height. Directions that leave the map are skipped.
                for (var k = 0; k < 16; k++)
                {
                    var ang = k * Math.PI * 2 / 16;
                    var nu = cu + Math.Cos(ang) * 0.012;
                    var nv = cv + Math.Sin(ang) * 0.012;
                    if (nu < 0 || nu > 1 || nv < 0 || nv > 1) continue;
                    var nh = SampleSmooth(nu, nv);
                    if (nh < bestH)
                    {
                        bestH = nh; bestU = nu; bestV = nv; found = true;
                    }
                }
                // When no direction is lower, the trace is in a pit and the river ends there.
                if (!found) break;
                cu = bestU; cv = bestV;
                River.Add((cu, cv));
                // The river also stops at the map border or once it is within 20 m of the lowest
                // height.
                if (cu <= 0.001 || cu >= 0.999 || cv <= 0.001 || cv >= 0.999) break;
                if (bestH < MinHeight + 20) break;
            }
        }
    }

    /// <summary>按等高距生成各条等高线的高度：从不低于最低点的整倍数开始，步进等于等高距。</summary>
    public List<float> ContourLevels()
    {
        // The levels are whole multiples of the interval inside [MinHeight, MaxHeight]. For
        // example, with a 100 m interval, min 123 and max 1402 give 200 to 1400, which is 13
        // levels. If no multiple fits, the list is empty. The +0.01 slack absorbs float drift from
        // repeatedly adding the interval.
        var list = new List<float>();
        var interval = EffectiveInterval;
        var top = (float)(Math.Floor(MaxHeight / interval) * interval);
        var bottom = (float)(Math.Ceiling(MinHeight / interval) * interval);
        for (var h = bottom; h <= top + 0.01f; h += interval) list.Add(h);
        list.Sort();
        return list;
    }

    /// <summary>提取指定高度的等高线，返回折线列表。</summary>
    public List<List<(double U, double V)>> ExtractContour(float level)
    {
        // The mask has one bit per cell corner, set when the corner is at or above the level: 1
        // top-left, 2 top-right, 4 bottom-right, 8 bottom-left. Complementary masks cut the same
        // edges, so they share a case. The two diagonal cases, 5 and 10, are always split the same
        // way, without sampling the cell centre.
        var n = Size;
        // 使用 marching squares 逐格提取线段，再串联成折线。
        var segments = new List<(double StartU, double StartV, double EndU, double EndV)>();
        for (var gy = 0; gy < n - 1; gy++)
            for (var gx = 0; gx < n - 1; gx++)
            {
                var h00 = Heights[gy, gx];
                var h10 = Heights[gy, gx + 1];
                var h11 = Heights[gy + 1, gx + 1];
                var h01 = Heights[gy + 1, gx];
                var mask = 0;
                if (h00 >= level) mask |= 1;
                if (h10 >= level) mask |= 2;
                if (h11 >= level) mask |= 4;
                if (h01 >= level) mask |= 8;
                // These cells lie wholly below (0) or wholly at or above (15) the level, so no
                // contour crosses them.
                if (mask == 0 || mask == 15) continue;
                var u0 = gx / (double)(n - 1);
                var u1 = (gx + 1) / (double)(n - 1);
                var v0 = gy / (double)(n - 1);
                var v1 = (gy + 1) / (double)(n - 1);

                switch (mask)
                {
                    case 1: case 14: AddSeg(LeftEdge(), TopEdge()); break;   // 左 - 上
                    case 2: case 13: AddSeg(TopEdge(), RightEdge()); break;   // 上 - 右
                    case 3: case 12: AddSeg(LeftEdge(), RightEdge()); break;   // 左 - 右
                    case 4: case 11: AddSeg(RightEdge(), BottomEdge()); break;   // 右 - 下
                    case 6: case 9: AddSeg(TopEdge(), BottomEdge()); break;    // 上 - 下
                    case 7: case 8: AddSeg(LeftEdge(), BottomEdge()); break;    // 左 - 下
                    case 5: AddSeg(LeftEdge(), TopEdge()); AddSeg(RightEdge(), BottomEdge()); break;
                    case 10: AddSeg(TopEdge(), RightEdge()); AddSeg(LeftEdge(), BottomEdge()); break;
                }

                (double U, double V) TopEdge()
                {
                    // The crossing point is placed by linear interpolation along the edge. For
                    // example, h00 = 80, h10 = 120 and level 100 give t = 0.5, the edge midpoint.
                    // Neighbouring cells compute a shared edge from the same corner heights, so
                    // their endpoints coincide exactly.
                    return (Lerp(u0, u1, (level - h00) / (h10 - h00)), v0);
                }
                (double U, double V) BottomEdge()
                {
                    return (Lerp(u0, u1, (level - h01) / (h11 - h01)), v1);
                }
                (double U, double V) LeftEdge()
                {
                    return (u0, Lerp(v0, v1, (level - h00) / (h01 - h00)));
                }
                (double U, double V) RightEdge()
                {
                    return (u1, Lerp(v0, v1, (level - h10) / (h11 - h10)));
                }

                void AddSeg((double U, double V) a, (double U, double V) b)
                    => segments.Add((a.U, a.V, b.U, b.V));
            }

        // Segments come out cell by cell and unordered, and Chain joins them into polylines.
        return Chain(segments);
    }

    /// <summary>
    /// Equal end heights give 0/0 = NaN, which maps to the midpoint. A zero divisor with a nonzero
    /// numerator gives ±infinity, which the clamp turns into 0 or 1.
    /// </summary>
    static double Lerp(double a, double b, double t) => a + (b - a) * Math.Clamp(double.IsNaN(t) ? 0.5 : t, 0, 1);

    /// <summary>
    /// Greedy chaining that grows the tail, then reverses the chain and grows its other end the
    /// same way, so that a chain started in the middle of a line still comes out whole. Cost is
    /// quadratic in segment count.
    /// </summary>
    static List<List<(double U, double V)>> Chain(List<(double StartU, double StartV, double EndU, double EndV)> segs)
    {
        var result = new List<List<(double U, double V)>>();
        // Marks segments already placed in a chain, so each segment belongs to exactly one chain.
        var used = new bool[segs.Count];
        for (var i = 0; i < segs.Count; i++)
        {
            if (used[i]) continue;
            used[i] = true;
            var chain = new List<(double U, double V)>
            {
                (segs[i].StartU, segs[i].StartV), (segs[i].EndU, segs[i].EndV)
            };
            // 尾端延长
            var extended = true;
            var reversed = false;
            // The first time the tail cannot be extended, the chain is reversed and extension is
            // forced again, now from the old head. A second failure ends the loop.
            while (extended)
            {
                extended = false;
                var tail = chain[^1];
                for (var j = 0; j < segs.Count; j++)
                {
                    if (used[j]) continue;
                    var s = segs[j];
                    // The first unused segment in list order with either end near the tail is
                    // taken. Its far end is appended, whichever way round the segment was stored.
                    if (Near(tail.U, tail.V, s.StartU, s.StartV, 0.004))
                    {
                        chain.Add((s.EndU, s.EndV));
                        used[j] = true;
                        extended = true;
                        break;
                    }
                    if (Near(tail.U, tail.V, s.EndU, s.EndV, 0.004))
                    {
                        chain.Add((s.StartU, s.StartV));
                        used[j] = true;
                        extended = true;
                        break;
                    }
                }
                // 尾端接不上时，反转链条，从首端继续延长
                if (!extended && !reversed) { chain.Reverse(); reversed = extended = true; }
            }
            // Chains with fewer than 4 points, meaning fewer than 3 segments, are discarded.
            if (chain.Count >= 4) result.Add(chain);
        }
        return result;
    }

    /// <summary>
    /// This is a per-axis box test with strict &lt;. The 0.004 tolerance is under one cell on the
    /// default grid.
    /// </summary>
    static bool Near(double u1, double v1, double u2, double v2, double eps) =>
        Math.Abs(u1 - u2) < eps && Math.Abs(v1 - v2) < eps;
}

/// <summary>
/// 六种地形部位的分类。
/// </summary>
public enum TerrainFeature
{
    /// <summary>
    /// None means no fixed tag matched. TagAt returns it, and Classify then falls through to its
    /// computed tests.
    /// </summary>
    None, Peak, Ridge, Valley, Saddle, Cliff, Slope
}

/// <summary>常见地形类别。</summary>
public enum TerrainKind
{
    /// <summary>
    /// Mountain is the first value and the constructor's default kind.
    /// </summary>
    Mountain, Basin, Hill, Plateau, Plain,
}
