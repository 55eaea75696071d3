// Stand-in for the host program's SDK (GC.ModelSdk): only the members this plug-in calls.
namespace GC.ModelSdk;

/// <summary>One running model: the host prepares it, asks for its view and disposes it.</summary>
public interface IModelRuntime : System.IDisposable
{
    /// <summary>Loads what the model needs, reporting progress and log lines to the host.</summary>
    void Prepare(IModelContext context);

    /// <summary>Returns the model's whole page, or null when it has none.</summary>
    Avalonia.Controls.Control? CreateView(IModelContext context);
}
