// A stand-in for the host's application-tracking types, which can't be had here.
namespace ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

/// <summary>
/// The document an application shows.
/// </summary>
public class DocumentInfo
{
    /// <summary>The group of the document.</summary>
    public string DocumentGroupName { get; set; }
    /// <summary>The name of the document.</summary>
    public string DocumentName { get; set; }
    /// <summary>The type of the document.</summary>
    public string DocumentType { get; set; }
    /// <summary>The title of the document.</summary>
    public string Title { get; set; }
}

/// <summary>
/// An application the host tracks.
/// </summary>
public class ApplicationInfo
{
    /// <summary>The name of the process.</summary>
    public string ProcessName { get; set; }
    /// <summary>The process ID.</summary>
    public int ProcessId { get; set; }
}

/// <summary>
/// The process of the active window.
/// </summary>
public class ActiveProcess
{
    /// <summary>The name of the process.</summary>
    public string ProcessName { get; set; }
    /// <summary>The process ID.</summary>
    public int ProcessId { get; set; }
}

/// <summary>
/// The status of an application.
/// </summary>
public enum ApplicationStatus
{
    /// <summary>Tracked as usual.</summary>
    Active,
    /// <summary>Private: not tracked.</summary>
    Private
}

/// <summary>
/// Tells the document an application shows.
/// </summary>
public interface IDocumentRetreiver
{
    /// <summary>Get the document of the application, or null.</summary>
    DocumentInfo? GetDocument(ApplicationInfo? application);
}

/// <summary>
/// Tells the status of an application.
/// </summary>
public interface IApplicationStatusProvider
{
    /// <summary>Get the status of the process and window, or null.</summary>
    ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle);
}
