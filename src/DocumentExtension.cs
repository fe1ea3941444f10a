using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Plugins.Socket;

/// <summary>
/// Extension for receiving information about documents from the browser.
/// </summary>
public class DocumentExtension : WebSocketBehavior
{
    /// <summary>
    /// Instantiate a new <see cref="DocumentExtension"/>.
    /// </summary>
    public DocumentExtension()
    {
        // Accept the handshake without negotiating any WebSocket extensions the client offers.
        IgnoreExtensions = true;
        // A web page sends its own origin; a browser extension sends its extension's, another local program none.
        OriginValidator = origin => origin == null
            || (Uri.TryCreate(origin, UriKind.Absolute, out var uri) && uri.Scheme.EndsWith("-extension"));
    }

    /// <inheritdoc/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "PatternIsRedundant")]
    protected override void OnMessage(MessageEventArgs e)
    {
        var m = JsonConvert.DeserializeObject<BrowserMessage>(e.Data);
        
        // A process ID is the preferred key; the process name is only the fallback when the
        // browser sends no ID.
        if (m.ProcessId != null)
            DocumentSocketServer.DocumentCacheById[m.ProcessId.Value] = m;
        else
        {
            // Lowercased because GetMessage lowercases the name before looking it up, so lookups
            // ignore case.
            DocumentSocketServer.DocumentCacheByProcessName[m.ProcessName.ToLower()] = m;
        }
    }
    
    /// <inheritdoc/>
    protected override void OnOpen() { }

    /// <inheritdoc/>
    protected override void OnClose(CloseEventArgs e) { }

    /// <inheritdoc/>
    protected override void OnError(ErrorEventArgs e) { }
}
