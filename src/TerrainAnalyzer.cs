/*
 * Labels a point (u, v) of a TerrainField with one terrain feature. It runs a fixed chain of tests
 * and returns the first that matches: a fixed tag from the field, then steep gradient (cliff), a
 * local maximum (peak), a saddle, and finally the sign of the height change along the contour
 * (ridge or valley), with slope as the fallback. Every height it reads comes from the field's
 * bilinear SampleSmooth, and every offset is in the field's 0–1 map coordinates. It also maps an
 * absolute height to a 200 m colour band and to a matching band label.
 */
using System;

namespace QuabeTec.ContourMap;

/// <summary>
/// 等高线上每个点的地形部位粗分类（用于拨开视图时区分山峰 / 山脊 / 山谷 / 鞍部 / 陡崖）。
/// </summary>
public static class TerrainAnalyzer
{
    /// <summary>
    /// The order sets priority. A tagged spot keeps its tag even on steep ground, and a point
    /// steeper than the cliff threshold is never reported as a peak or a saddle.
    /// </summary>
    public static TerrainFeature Classify(TerrainField field, double u, double v)
    {
        var tag = field.TagAt(u, v);
        if (tag != TerrainFeature.None) return tag;

        var (gu, gv) = Gradient(field, u, v);

        var mag = Math.Sqrt(gu * gu + gv * gv);
        // The gradient is in thousands of metres per whole map width. For example, the mountain's
        // east cliff spreads 260 m over 0.035 of u through SmoothStep, whose steepest slope is
        // 1.5/0.035, giving about 11,100 m per unit, or 11.1 after scaling, which is above 8.5.
        if (mag > 8.5) return TerrainFeature.Cliff;

        if (IsLocalMax(field, u, v)) return TerrainFeature.Peak;
        if (IsSaddle(field, u, v)) return TerrainFeature.Saddle;

        // 等高线的法线方向上曲率的符号区分山脊(凸起)与山谷(凹进)
        var curvature = CrossCurvature(field, u, v, (gu, gv));
        // CrossCurvature returns 6/1000 of the second difference, so ±0.55 means the two
        // along-contour samples together differ from twice the centre by about 92 m. A negative
        // value means both sides are lower, which is a ridge.
        if (curvature < -0.55) return TerrainFeature.Ridge;
        if (curvature > 0.55) return TerrainFeature.Valley;
        return TerrainFeature.Slope;
    }

    // 中心差分求梯度，结果缩小 1000 倍
    static (double Gu, double Gv) Gradient(TerrainField f, double u, double v)
    {
        // The step of 0.004 is less than one grid cell on the default 192 grid (1/191 ≈ 0.0052),
        // so the difference reads the bilinear surface inside the neighbouring cells.
        const double H = 0.004;
        var dHu = (f.SampleSmooth(u + H, v) - f.SampleSmooth(u - H, v)) / (2 * H);
        var dHv = (f.SampleSmooth(u, v + H) - f.SampleSmooth(u, v - H)) / (2 * H);
        return (dHu / 1000.0, dHv / 1000.0);
    }

    static bool IsLocalMax(TerrainField f, double u, double v)
    {
        // The point is a peak only if all four axis neighbours, each 0.035 away, are more than 4 m
        // lower. Any neighbour off the map rejects the point, so points within 0.035 of an edge
        // never count as peaks.
        var r = 0.035;
        var c = f.SampleSmooth(u, v);
        var ring = new (double Du, double Dv)[]
        {
            (r, 0), (-r, 0), (0, r), (0, -r)
        };
        foreach (var (du, dv) in ring)
        {
            var nu = u + du;
            var nv = v + dv;
            if (nu < 0 || nu > 1 || nv < 0 || nv > 1) return false;
            if (f.SampleSmooth(nu, nv) >= c - 4) return false;
        }
        return true;
    }

    static bool IsSaddle(TerrainField f, double u, double v)
    {
        var d = 0.05;
        // Only the two grid axes are tested, at distance 0.05. One axis must rise more than 8 m on
        // both sides while the other falls more than 8 m on both sides. Points within 0.05 of an
        // edge are rejected.
        if (u - d < 0 || u + d > 1 || v - d < 0 || v + d > 1) return false;
        var c = f.SampleSmooth(u, v);
        var left = f.SampleSmooth(u - d, v);
        var right = f.SampleSmooth(u + d, v);
        var top = f.SampleSmooth(u, v - d);
        var bottom = f.SampleSmooth(u, v + d);
        var hill = left > c + 8 && right > c + 8;
        var valley = top < c - 8 && bottom < c - 8;
        var hill2 = top > c + 8 && bottom > c + 8;
        var valley2 = left < c - 8 && right < c - 8;
        return (hill && valley) || (hill2 && valley2);
    }

    static double CrossCurvature(TerrainField f, double u, double v, (double gu, double gv) grad)
    {
        var mag = Math.Sqrt(grad.gu * grad.gu + grad.gv * grad.gv);
        // On flat ground the contour direction is undefined, so the function returns 0, which
        // Classify treats as slope.
        if (mag < 1e-6) return 0;
        // 与梯度垂直的方向（沿等高线）
        var nu = -grad.gv / mag;
        var nv = grad.gu / mag;
        var d = 0.045;
        var center = f.SampleSmooth(u, v);
        // If either sample along the contour would fall off the map, the function returns 0
        // instead of reading clamped edge heights.
        if (u + nu * d < 0 || u + nu * d > 1 || v + nv * d < 0 || v + nv * d > 1) return 0;
        if (u - nu * d < 0 || u - nu * d > 1 || v - nv * d < 0 || v - nv * d > 1) return 0;
        var high = f.SampleSmooth(u + nu * d, v + nv * d);
        var low = f.SampleSmooth(u - nu * d, v - nv * d);
        // 两侧都比中间高（山谷）=> high+low-2*center > 0
        return ((high + low) - 2 * center) / 1000.0 * 6.0;
    }

    /// <summary>针对高度绘制的分层设色（海拔由低到高从绿到白）。</summary>
    public static (byte R, byte G, byte B) ColorForHeight(float h, float min, float max)
    {
        // 分层分区：每 200 米一个颜色段
        if (h < 200) return (30, 107, 58);     // 深绿
        // The bands are absolute 200 m steps and each lower bound is inclusive. h = 200 gives (78,
        // 158, 78), and any height of 1600 or more is white, whatever the terrain kind.
        if (h < 400) return (78, 158, 78);     // 绿
        if (h < 600) return (168, 198, 102);   // 黄绿
        if (h < 800) return (232, 226, 154);   // 淡黄
        if (h < 1000) return (224, 192, 90);   // 土黄
        if (h < 1200) return (200, 154, 99);   // 棕黄
        if (h < 1400) return (168, 116, 76);   // 深棕
        if (h < 1600) return (200, 168, 140);  // 灰棕
        return (245, 245, 240);                // 白
    }

    /// <summary>
    /// Uses the same thresholds as ColorForHeight, so a legend label always names the band of the
    /// colour drawn. Change both methods together.
    /// </summary>
    public static string BandName(float h) =>
        h < 200 ? "200 米以下" :
        h < 400 ? "200–400 米" :
        h < 600 ? "400–600 米" :
        h < 800 ? "600–800 米" :
        h < 1000 ? "800–1000 米" :
        h < 1200 ? "1000–1200 米" :
        h < 1400 ? "1200–1400 米" :
        h < 1600 ? "1400–1600 米" : "1600 米以上";

    /// <summary>
    /// The result is clamped to 0–255 before the cast, so a t outside [0, 1] saturates instead of
    /// wrapping around.
    /// </summary>
    static byte Lerp(byte a, byte b, double t) => (byte)Math.Clamp(a + (b - a) * t, 0d, 255d);
}
