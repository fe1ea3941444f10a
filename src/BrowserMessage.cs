namespace Plugins.Socket;

/// <summary>
/// A message from the browser extension.
/// </summary>
public class BrowserMessage
{
    /// <summary>
    /// The name of the process.
    /// </summary>
    public string ProcessName { get; set; }

    /// <summary>
    /// The process ID.
    /// </summary>
    public int? ProcessId { get; set; }
    
    /// <summary>
    /// The title of the document.
    /// </summary>
    public string Title { get; set; }
    
    /// <summary>
    /// True if the document is private.
    /// </summary>
    public bool? IsPrivate { get; set; }
    
    /// <summary>
    /// The URL of the document.
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// The type of the document.
    /// </summary>
    public string DocumentType { get; set; }
    /// <summary>
    /// The document.
    /// </summary>
    public string Document { get; set; }
    /// <summary>
    /// The name of the document.
    /// </summary>
    public string DocumentName { get; set; }
    /// <summary>
    /// The name of the document group.
    /// </summary>
    public string DocumentGroup { get; set; }
}
