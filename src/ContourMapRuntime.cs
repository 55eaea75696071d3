/*
 * Host-facing runtime for the contour map model. Prepare builds a mountain terrain field and the
 * UI texts, reporting progress and logging a summary of the field. CreateView then hands only the
 * texts to a new ContourPage, which builds its own terrain fields. CreateView also works without
 * Prepare, and after Dispose, because it reloads the texts whenever they are null.
 */
using GC.ModelSdk;

namespace QuabeTec.ContourMap;

public sealed class ContourMapRuntime : IModelRuntime
{
    private TerrainField _field = null!;
    private Dictionary<string, string> _texts = null!;

    public void Prepare(IModelContext context)
    {
        context.ReportProgress(0.15, "生成地形高度场");
        _field = new TerrainField(TerrainKind.Mountain, 192);
        context.ReportProgress(0.7, "提取等高线");
        _texts = LoadTexts(context.DataDirectory, context.Language);
        context.ReportProgress(0.92, "准备界面");
        context.Log($"[contour-map] 地形 {_field.Size}×{_field.Size}，" +
                    $"海拔 {_field.MinHeight:0}~{_field.MaxHeight:0} m，等高距 {_field.EffectiveInterval:0} m");
    }

    public Avalonia.Controls.Control? CreateView(IModelContext context)
    {
        // Null when Prepare was skipped or Dispose ran first, so the texts are rebuilt here rather
        // than passing null to the page.
        if (_texts == null) _texts = LoadTexts(context.DataDirectory, context.Language);
        return new ContourPage(_texts).Build();
    }

    public void Dispose()
    {
        // After this, Prepare has to run again before the log summary has a field to read.
        _field = null!;
        _texts = null!;
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Starts from the full Chinese table and overwrites only the keys that the English table has,
    /// so for "en-US" any key missing from English keeps its Chinese text. Any language not
    /// beginning with "en" gets Chinese only.
    /// </summary>
    private static Dictionary<string, string> LoadTexts(string dataDir, string language)
    {
        var t = new Dictionary<string, string>(DefaultTexts.Zh);
        if (language.StartsWith("en", StringComparison.OrdinalIgnoreCase))
            foreach (var kv in DefaultTexts.En) t[kv.Key] = kv.Value;
        return t;
    }
}
