using System.Net;
using System.Timers;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.Helpers;
using Finkit.ManicTime.Shared.Logging;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Plugins.Socket;

/// <summary>
/// A web-socket server that gathers information from a browser extension.
/// </summary>
public class DocumentSocketServer
{
    /// <summary>
    /// Instantiate a new <see cref="DocumentSocketServer"/>.
    /// </summary>
    public DocumentSocketServer()
    {
        // Both caches are built with the same size and expiry settings.
        var maxCacheSize = default(int?);
        var cacheTimeout = TimeSpan.FromMinutes(15);
        DocumentCacheByProcessName = new LruCache<string, BrowserMessage>(maxSize: maxCacheSize,
            expirationTimeout: cacheTimeout);
        DocumentCacheById = new LruCache<int?, BrowserMessage>(maxSize: maxCacheSize, expirationTimeout: cacheTimeout);
        // The caches are static but set here, so the static lookups work only after an instance
        // exists; a second instance replaces both caches.
        Init();

        // Every tick builds a new server on the same port. While one is already listening, the new
        // one fails to start and is logged as a warning, so this only matters after the port is
        // free again.
        var timer = new System.Timers.Timer
        {
            AutoReset = true,
            Interval = 60_000 // Check once a minute
        };
        
        timer.Elapsed += Init;
        timer.Start();
    }

    /// <summary>
    /// Used to cache the document by process ID.
    /// </summary>
    public static LruCache<int?, BrowserMessage> DocumentCacheById { get; private set; }
    /// <summary>
    /// Used to cache the document by process name.
    /// This is a fallback and is used when the process ID is not available.
    /// </summary>
    public static LruCache<string, BrowserMessage> DocumentCacheByProcessName { get; private set; }

    /// <summary>
    /// Get the document info for the specified process ID or name.
    /// </summary>
    public static DocumentInfo? GetDocument(string processName, int? processId)
    {
        var m = GetMessage(processName, processId);
        if (m == null) return null;
        
        return GetDocument(m);
    }

    /// <summary>
    /// Get the document info for the specified message.
    /// </summary>
    private static DocumentInfo GetDocument(BrowserMessage m)
    {
        // A message without a DocumentType is turned into an "http" document from its URL, and
        // this method runs once more with the type now set.
        if (m.DocumentType != null)
        {
            var (document, documentType) = (m.Document, m.DocumentType);
            var documentName = m.DocumentName ?? GetDocumentName(document, documentType);
            // No name can be derived, for example when no URL can be extracted, so nothing is
            // reported.
            if (documentName == null)
                return null;
            var documentGroup = m.DocumentGroup ?? GetDocumentGroup(documentName, documentType);
            return new DocumentInfo
            {
                DocumentGroupName = documentGroup,
                DocumentName = documentName,
                DocumentType = documentType,
                Title = m.Title
            };
        }

        return GetUrlDocument(m);
    }

    /// <summary>
    /// Get the document for the specified URL.
    /// </summary>
    private static DocumentInfo GetUrlDocument(BrowserMessage m)
    {
        // This writes into the cached message, so later lookups of the same entry take the
        // DocumentType branch directly.
        m.Document = m.Url;
        m.DocumentType = "http";
        return GetDocument(m);
    }

    /// <summary>
    /// Get the document name for the specified document and document type.
    /// </summary>
    private static string GetDocumentName(string document, string documentType)
    {
        if (documentType == "http")
        {
            var uri = UrlHelper.ExtractUrl(document);
            return uri?.ToString();
        }

        return document;
    }

    /// <summary>
    /// Get the document group for the specified document name and document type.
    /// </summary>
    private static string GetDocumentGroup(string documentName, string documentType)
    {
        if (documentType == "http")
        {
            var uri = UrlHelper.ExtractUrl(documentName);
            return uri?.Host;
        }

        // The group is the last path part, e.g. "/docs/a.pdf" gives "a.pdf".
        if (documentType == "pdf")
        {
            return Path.GetFileName(documentName);
        }

        return documentName;
    }

    /// <summary>
    /// Get a value indicating whether the specified process name and process ID are private.
    /// </summary>
    public static bool IsPrivate(string processName, int? processId) 
    {
        var message = GetMessage(processName, processId);
        // A missing message or a missing flag counts as not private.
        if (message?.IsPrivate != null)
            return message.IsPrivate.Value;

        return false;
    }

    /// <summary>
    /// Get the message associated with the specified process name and process ID.
    /// </summary>
    private static BrowserMessage GetMessage(string processName, int? processId) 
    {
        // The ID is tried first. The name is then mapped, e.g. "Brave-Browser" becomes "chrome",
        // to match messages cached under that name.
        var m = DocumentCacheById.GetValueOrDefault(processId);
        if (m == null)
            m = DocumentCacheByProcessName.GetValueOrDefault(
                _mapProcessNames.GetValueOrDefault(processName.ToLower())?.ToLower() ?? processName.ToLower());
        
        return m;
    }

    private void Init(object state, ElapsedEventArgs args) 
    {
        Init();
    }
    
    private void Init() 
    {
        try
        {
            // Bound to loopback on port 25566, so only local clients can connect.
            var server = new WebSocketServer(IPAddress.Loopback, 25566);
        
            server.AddWebSocketService<DocumentExtension>("/");
            server.Log.Output = (data, _) => ApplicationLog.WriteDebug(new Exception(data.ToString()));
        
            server.Start();
            _server = server;
        }
        catch (Exception e)
        {
            ApplicationLog.WriteWarning(e);
        }
    }
    
    /// <summary>
    /// A map of alternative browser process names to the names used for lookup.
    /// </summary>
    public static Dictionary<string, string> _mapProcessNames = new Dictionary<string, string>
    {
        ["chromium-browser"] = "chrome",
        ["chromium-browse"] = "chrome",
        ["brave-browser"] = "chrome",
        ["vivaldi-stable"] = "chrome",
    };

    private int _cacheTimeout;
    private WebSocketServer? _server;
}
