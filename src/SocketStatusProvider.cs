using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket;

/// <summary>
/// Application status through the socket.
/// This is used to gather privacy information.
/// </summary>
public class SocketStatusProvider : IApplicationStatusProvider
{
    /// <inheritdoc />
    public ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle)
    {
        // Private only when the browser reported IsPrivate as true; otherwise the process is
        // reported as Active.
        return DocumentSocketServer.IsPrivate(process.ProcessName, process.ProcessId)
            ? ApplicationStatus.Private
            : ApplicationStatus.Active;
    }
}
