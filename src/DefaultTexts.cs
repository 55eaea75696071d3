/*
 * Holds the built-in interface strings as two parallel lookup tables, Chinese (Zh) and English
 * (En), that share one set of dotted keys, so the display language is switched by choosing which
 * table to read. The kind.* keys match the five TerrainKind values and the feature.* keys match
 * the TerrainFeature values other than None, with an extra *Desc entry for each of the five
 * features shown in the side panel.
 */
using System.Collections.Generic;

namespace QuabeTec.ContourMap;

internal static class DefaultTexts
{
    /// <summary>
    /// Both tables hold exactly the same keys, so either can answer any key the other can. The
    /// Dictionary indexer throws KeyNotFoundException for a missing key, so a key added to one
    /// table should be added to the other as well. Keys use the default ordinal comparer and are
    /// case-sensitive. btn.color and btn.colorOn are the two labels of one toggle: the first turns
    /// tinting on, the second turns it off.
    /// </summary>
    public static readonly Dictionary<string, string> Zh = new()
    {
        ["app.title"] = "等高线地形图",
        ["app.subtitle"] = "七年级上册 · 地形图的判读：从立体地形到平面等高线",

        ["kind.mountain"] = "山地",
        ["kind.basin"] = "盆地",
        ["kind.hill"] = "丘陵",
        ["kind.plateau"] = "高原",
        ["kind.plain"] = "平原",

        ["legend.title"] = "分层设色",
        ["profile.title"] = "地形剖面图",
        ["btn.color"] = "上色",
        ["btn.colorOn"] = "取消上色",

        ["side.features"] = "五种地形部位",
        ["feature.peak"] = "山峰",
        ["feature.peakDesc"] = "等高线闭合，数值由中心向四周递减。",
        ["feature.ridge"] = "山脊",
        ["feature.ridgeDesc"] = "等高线凸向低处，脊线是分水线。",
        ["feature.valley"] = "山谷",
        ["feature.valleyDesc"] = "等高线凸向高处，谷线是集水线，常发育河流。",
        ["feature.saddle"] = "鞍部",
        ["feature.saddleDesc"] = "两个山峰之间的低地，形如马鞍。",
        ["feature.cliff"] = "陡崖",
        ["feature.cliffDesc"] = "等高线重叠或非常密集，近乎垂直。",
        ["feature.slope"] = "坡面",

        ["side.rules"] = "判读要点",
        ["rule.interval"] = "等高距：相邻两条等高线的高度差，本图 100 米。",
        ["rule.dense"] = "等高线越密坡越陡，越疏坡越缓。",
        ["rule.index"] = "每 5 条加粗一条计曲线，标注海拔便于读数。",
        ["rule.height"] = "海拔：某地高出海平面的垂直距离；相对高度：两点海拔之差。",

        ["footer.hint"] = "把鼠标移到任意一侧，可查看该点的海拔与地形部位",
        ["footer.readout"] = "海拔 {0} m\u3000相对高度 {1} m",
    };

    /// <summary>
    /// footer.readout is a composite format string in both tables. {0} takes elevation and {1}
    /// takes relative height, with an ideographic space (U+3000) between them, so one set of
    /// string.Format arguments fits either language.
    /// </summary>
    public static readonly Dictionary<string, string> En = new()
    {
        ["app.title"] = "Contour Map",
        ["app.subtitle"] = "Grade 7 · Reading terrain maps: from 3D relief to contour lines",

        ["kind.mountain"] = "Mountains",
        ["kind.basin"] = "Basin",
        ["kind.hill"] = "Hills",
        ["kind.plateau"] = "Plateau",
        ["kind.plain"] = "Plain",

        ["legend.title"] = "Hypsometric tint",
        ["profile.title"] = "Terrain profile",
        ["btn.color"] = "Colour",
        ["btn.colorOn"] = "No colour",

        ["side.features"] = "Five terrain features",
        ["feature.peak"] = "Peak",
        ["feature.peakDesc"] = "Closed contours; values decrease outward from the centre.",
        ["feature.ridge"] = "Ridge",
        ["feature.ridgeDesc"] = "Contours bulge toward lower ground; a watershed line.",
        ["feature.valley"] = "Valley",
        ["feature.valleyDesc"] = "Contours bulge toward higher ground; a drainage line, often a stream.",
        ["feature.saddle"] = "Saddle",
        ["feature.saddleDesc"] = "Low ground between two peaks, shaped like a saddle.",
        ["feature.cliff"] = "Cliff",
        ["feature.cliffDesc"] = "Contours overlap or crowd tightly — nearly vertical.",
        ["feature.slope"] = "Slope",

        ["side.rules"] = "Key rules",
        ["rule.interval"] = "Contour interval: height gap between neighbours (100 m here).",
        ["rule.dense"] = "Closer contours = steeper slope; wider spacing = gentler.",
        ["rule.index"] = "Every 5th contour is bolded and labelled as an index contour.",
        ["rule.height"] = "Elevation above sea level; relative height is the difference of two elevations.",

        ["footer.hint"] = "Move the pointer over either side to read elevation and terrain feature",
        ["footer.readout"] = "Elevation {0} m\u3000Relative height {1} m",
    };
}
