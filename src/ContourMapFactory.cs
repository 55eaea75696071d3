/*
 * Registers the contour map model with the host SDK and hands out a fresh runtime for each Create
 * call.
 */
using GC.ModelSdk;

namespace QuabeTec.ContourMap;

public sealed class ContourMapFactory : IModelFactory
{
    public int ApiVersion => 1;

    public IModelRuntime Create() => new ContourMapRuntime();
}
