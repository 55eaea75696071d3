// Stand-in for the host program's SDK (GC.ModelSdk): only the members this plug-in calls.
namespace GC.ModelSdk;

/// <summary>What the host tells a model and takes from it.</summary>
public interface IModelContext
{
    /// <summary>Folder of the model's data files.</summary>
    string DataDirectory { get; }

    /// <summary>The host's language tag, such as "zh-CN" or "en-US".</summary>
    string Language { get; }

    /// <summary>Reports progress from 0 to 1 with a message.</summary>
    void ReportProgress(double progress, string message);

    /// <summary>Writes one line to the host's log.</summary>
    void Log(string message);
}
