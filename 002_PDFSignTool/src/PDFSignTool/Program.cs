using System;
using Avalonia;
using Avalonia.ReactiveUI;
using NLog;

namespace PDFSignTool;

internal class Program
{
    // Initialization code. Don't use any Avalonia, third-party APIs or any
    // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
    // yet and stuff might break.
    public static void Main(string[] args)
    {
        // The logger is taken before Avalonia starts so startup failures can still be logged.
        var logger = LogManager.GetCurrentClassLogger();
        try
        {
            BuildAvaloniaApp()
                .StartWithClassicDesktopLifetime(args);
        }
        catch (Exception e)
        {
            // Exceptions from startup or the run loop are logged and swallowed, so the process
            // exits without rethrowing.
            logger.Error(e, e.Message);
        }
        finally
        {
            // Flushes pending NLog targets on every exit path, including after an exception.
            LogManager.Shutdown();
        }
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace()
            .UseReactiveUI();
}
