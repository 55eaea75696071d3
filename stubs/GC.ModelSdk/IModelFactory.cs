// Stand-in for the host program's SDK (GC.ModelSdk): only the members this plug-in calls.
namespace GC.ModelSdk;

/// <summary>The class a host loads from a model plug-in to obtain runtimes.</summary>
public interface IModelFactory
{
    /// <summary>Version of the SDK contract the plug-in was written against.</summary>
    int ApiVersion { get; }

    /// <summary>Returns a new runtime for one showing of the model.</summary>
    IModelRuntime Create();
}
