using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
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

/// <summary>
/// The page as the host shows it: factory, runtime, Prepare, CreateView, in a 1200×760 window.
/// </summary>
public sealed class OpenPage
{
    public Window Window { get; }
    public ContourView View { get; }

    public OpenPage(string language = "en-US")
    {
        RecordingContext context = new(language);
        IModelRuntime runtime = new ContourMapFactory().Create();
        runtime.Prepare(context);
        Window = new() { Width = 1200, Height = 760, Content = runtime.CreateView(context) };
        Window.Show();
        Dispatcher.UIThread.RunJobs();
        View = Window.GetVisualDescendants().OfType<ContourView>().Single();
    }

    public T Find<T>(Func<T, bool> match) where T : ILogical =>
        Window.GetLogicalDescendants().OfType<T>().Single(match);

    public TextBlock TextBlock(string text) => Find<TextBlock>(t => t.Text == text);

    /// <summary>The header's tab for a terrain kind, found by the kind it carries as its Tag.</summary>
    public Button Tab(TerrainKind kind) => Find<Button>(b => kind.Equals(b.Tag));

    public void Click(Control control)
    {
        Point p = control.TranslatePoint(new(control.Bounds.Width / 2, control.Bounds.Height / 2), Window)!.Value;
        Window.MouseDown(p, MouseButton.Left);
        Window.MouseUp(p, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    public void MoveTo(Point inWindow)
    {
        Window.MouseMove(inWindow);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>The window point over (u, v) of the contour map: the right panel less its profile strip.</summary>
    public Point OverMap(double u, double v)
    {
        (double panelW, double panelH) = Panels();
        double mapH = panelH - Math.Min(132.0, panelH * 0.30);
        return InWindow(32 + panelW + u * panelW, 16 + v * mapH);
    }

    /// <summary>The window point over (u, v) of the 3-D relief at height zero.</summary>
    public Point OverRelief(double u, double v)
    {
        (double panelW, double panelH) = Panels();
        return InWindow(16 + panelW * 0.5 + (u - 0.5) * panelW * 0.62, 16 + panelH * 0.62 + (v - 0.5) * panelH * 0.30);
    }

    private (double W, double H) Panels() => ((View.Bounds.Width - 48) / 2, View.Bounds.Height - 32);

    private Point InWindow(double x, double y) => View.TranslatePoint(new(x, y), Window)!.Value;

    /// <summary>Renders the window with Skia and reads one pixel.</summary>
    public Color PixelAt(Point inWindow)
    {
        using var frame = Window.CaptureRenderedFrame()!;
        using var buffer = frame.Lock();
        byte[] px = new byte[4];
        Marshal.Copy(buffer.Address + (int)inWindow.Y * buffer.RowBytes + (int)inWindow.X * 4, px, 0, 4);
        return buffer.Format == PixelFormat.Bgra8888 ? Color.FromRgb(px[2], px[1], px[0]) : Color.FromRgb(px[0], px[1], px[2]);
    }
}
