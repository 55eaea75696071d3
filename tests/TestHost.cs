using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Fluent;
using GC.ModelSdk;

[assembly: AvaloniaTestApplication(typeof(QuabeTec.ContourMap.Tests.TestApp))]

namespace QuabeTec.ContourMap.Tests;

/// <summary>The test application: Fluent theme, Skia drawing with no display.</summary>
public sealed class TestApp : Application
{
    public override void Initialize() => Styles.Add(new FluentTheme());

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .UseHeadless(new() { UseHeadlessDrawing = false });
}

/// <summary>A host context that records what the plug-in tells it.</summary>
public sealed class RecordingContext(string language = "zh-CN") : IModelContext
{
    public List<(double Progress, string Message)> Progress { get; } = new();
    public List<string> Lines { get; } = new();
    public string DataDirectory => AppContext.BaseDirectory;
    public string Language => language;
    public void ReportProgress(double progress, string message) => Progress.Add((progress, message));
    public void Log(string message) => Lines.Add(message);
}
