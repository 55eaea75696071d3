using GC.ModelSdk;
using Xunit;

namespace QuabeTec.ContourMap.Tests;

/// <summary>The jobs the host asks of the plug-in, through the factory as the host calls it.</summary>
public sealed class RuntimeTests
{
    [Fact]
    public void Factory_GivesVersionOneAndAFreshRuntimeEachCall()
    {
        IModelFactory factory = new ContourMapFactory();
        Assert.Equal(1, factory.ApiVersion);
        using IModelRuntime a = factory.Create();
        using IModelRuntime b = factory.Create();
        Assert.NotSame(a, b);
    }
}
