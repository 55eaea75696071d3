/*
 * Tests the plug-in through the host's entry points: a ContourMapFactory, the runtimes it creates,
 * and Prepare and CreateView on them. A RecordingContext keeps every progress report and log line
 * for checking.
 */
using Avalonia.Controls;
using Avalonia.LogicalTree;
using GC.ModelSdk;

namespace QuabeTec.ContourMap.Tests;

/// <summary>The jobs the host asks of the plug-in, through the factory as the host calls it.</summary>
public sealed class RuntimeTests
{
    [Fact]
    public void Factory_GivesVersionOneAndAFreshRuntimeEachCall()
    {
        // Held as IModelFactory, so ApiVersion and Create are reached the way a host reaches them.
        IModelFactory factory = new ContourMapFactory();
        Assert.Equal(1, factory.ApiVersion);
        using IModelRuntime a = factory.Create();
        using IModelRuntime b = factory.Create();
        Assert.NotSame(a, b);
    }

    [Fact]
    public void Prepare_ReportsThreeStepsThenLogsTheFieldAndInterval()
    {
        RecordingContext context = new();
        using IModelRuntime runtime = new ContourMapFactory().Create();
        runtime.Prepare(context);

        // Only the progress values are compared, in order; the messages go unchecked.
        Assert.Equal(new[] { 0.15, 0.7, 0.92 }, context.Progress.Select(p => p.Progress));
        string line = Assert.Single(context.Lines);
        Assert.Contains("192×192", line);
        // The line is in Chinese because RecordingContext defaults to "zh-CN"; 100 m is the
        // mountain's interval.
        Assert.Contains("等高距 100 m", line);
    }

    [AvaloniaFact]
    public void CreateView_WithoutPrepare_PicksEnglishForAnyEnTagAndChineseOtherwise()
    {
        // "EN" gets English too, so the tag match ignores case and needs no region.
        foreach ((string language, string title) in new[] { ("EN", "Contour Map"), ("en-US", "Contour Map"), ("zh-CN", "等高线地形图") })
        {
            using IModelRuntime runtime = new ContourMapFactory().Create();
            Control view = runtime.CreateView(new RecordingContext(language))!;
            Assert.Contains(view.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == title);
        }
        // Both text tables must hold the same keys, so neither language lacks one.
        Assert.Equal(DefaultTexts.Zh.Keys.Order(), DefaultTexts.En.Keys.Order());
    }
}
