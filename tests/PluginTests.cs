using Finkit.ManicTime.Shared.Plugins;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

// The server binds one fixed port and keeps its reports in static caches.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugins.Socket.Tests;

/// <summary>
/// The jobs of the plug-in, through the services it registers with the host.
/// </summary>
public class PluginTests
{
    /// <summary>
    /// Load the plug-in as the host does.
    /// </summary>
    public PluginTests()
    {
        var registry = new ServiceRegistry();
        new PluginRegistrator(registry);
        _documents = registry.Get<IDocumentRetreiver>();
        _status = registry.Get<IApplicationStatusProvider>();
    }

    [Fact]
    public void Load_ServicesKnowNothingOfAProcessThatSentNoReport()
    {
        Assert.Null(Document("silent", 1));
        Assert.Equal(ApplicationStatus.Active, Status("silent", 1));
    }

    private DocumentInfo Document(string processName, int processId) =>
        _documents.GetDocument(new ApplicationInfo { ProcessName = processName, ProcessId = processId });

    private ApplicationStatus? Status(string processName, int processId) =>
        _status.GetApplicationStatus(new ActiveProcess { ProcessName = processName, ProcessId = processId }, IntPtr.Zero);

    private readonly IDocumentRetreiver _documents;
    private readonly IApplicationStatusProvider _status;
}
