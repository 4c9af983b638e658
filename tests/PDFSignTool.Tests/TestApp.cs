using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using PDFSignTool;

[assembly: AvaloniaTestApplication(typeof(PDFSignTool.Tests.TestAppBuilder))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// One app for the run, as the program has: its font collection is registered once a process.
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace PDFSignTool.Tests;

/// <summary>The program's own App, on Avalonia's headless platform with Skia drawing.</summary>
public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .UseReactiveUI();
}
