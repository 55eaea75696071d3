// Example host: stands in for the host program, which is not to be had. It loads the plug-in the
// way a host does and shows its page in a window, and no more.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;
using GC.ModelSdk;

namespace QuabeTec.ContourMap.Host;

internal static class Program
{
    /// <summary>The first argument is the language tag; "zh-CN" when there is none.</summary>
    [STAThread]
    public static int Main(string[] args) =>
        AppBuilder.Configure<HostApp>().UsePlatformDetect().StartWithClassicDesktopLifetime(args);
}

/// <summary>The host's application: the Fluent theme and one window holding the model's page.</summary>
internal sealed class HostApp : Application
{
    public override void Initialize() => Styles.Add(new FluentTheme());

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            ConsoleContext context = new(desktop.Args is [var language, ..] ? language : "zh-CN");
            IModelRuntime runtime = new ContourMapFactory().Create();
            runtime.Prepare(context);
            Window window = new()
            {
                Title = typeof(ContourMapFactory).Namespace,
                Width = 1200,
                Height = 760,
                Content = runtime.CreateView(context),
            };
            window.Closed += (_, _) => runtime.Dispose();
            desktop.MainWindow = window;
        }
        base.OnFrameworkInitializationCompleted();
    }
}

/// <summary>A host context that prints progress and log lines to the console.</summary>
internal sealed class ConsoleContext(string language) : IModelContext
{
    public string DataDirectory => AppContext.BaseDirectory;
    public string Language => language;
    public void ReportProgress(double progress, string message) => Console.WriteLine($"{progress:P0} {message}");
    public void Log(string message) => Console.WriteLine(message);
}
