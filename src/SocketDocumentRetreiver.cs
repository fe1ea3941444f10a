using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket;

/// <summary>
/// A document retreiver that gets the document from the web socket.
/// This is used to gather information about the document currently
/// being viewed in the browser.
/// </summary>
public class SocketDocumentRetreiver : IDocumentRetreiver
{
    /// <summary>
    /// Instantiates a new SocketDocumentRetreiver
    /// </summary>
    public SocketDocumentRetreiver()
    {
        // This sets up the static caches and starts listening; the lookups in GetDocument depend
        // on it.
        _socket = new DocumentSocketServer();
    }
    
    /// <inheritdoc />
    public DocumentInfo? GetDocument(ApplicationInfo? application)
    {
        // Returns null when nothing is cached for the process or no document name can be derived.
        return DocumentSocketServer.GetDocument(application.ProcessName, application.ProcessId);
    }

    private DocumentSocketServer _socket;
}
