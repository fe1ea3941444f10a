// A stand-in for the host's log, which can't be had here: it writes to standard error.
namespace Finkit.ManicTime.Shared.Logging;

/// <summary>
/// The application's log.
/// </summary>
public static class ApplicationLog
{
    /// <summary>
    /// Write a debug entry.
    /// </summary>
    public static void WriteDebug(Exception e) => Console.Error.WriteLine($"debug: {e.Message}");

    /// <summary>
    /// Write a warning.
    /// </summary>
    public static void WriteWarning(Exception e) => Console.Error.WriteLine($"warning: {e.Message}");
}
