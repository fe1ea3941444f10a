using System.Net.WebSockets;
using System.Text;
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
        // The registrator is built directly, as the host would build a class marked with the
        // plug-in attribute, and it registers both services that the next lines fetch.
        var registry = new ServiceRegistry();
        new PluginRegistrator(registry);
        _documents = registry.Get<IDocumentRetreiver>();
        _status = registry.Get<IApplicationStatusProvider>();
    }

    [Fact]
    public void Load_ServicesKnowNothingOfAProcessThatSentNoReport()
    {
        Assert.Null(Document("silent", 1));
        // An unknown process is expected to get Active rather than null.
        Assert.Equal(ApplicationStatus.Active, Status("silent", 1));
    }

    [Fact]
    public async Task WebPageReport_GivesItsDocumentAndPrivateStatus()
    {
        // The expected document uses the URL's host as group, the whole URL as name and "http" as
        // type, even for an https address.
        await Send("""{"ProcessName":"firefox","ProcessId":4242,"Url":"https://example.org/a","Title":"A","IsPrivate":true}""");

        var document = Document("firefox", 4242);
        Assert.Equal(("example.org", "https://example.org/a", "http", "A"),
            (document.DocumentGroupName, document.DocumentName, document.DocumentType, document.Title));
        Assert.Equal(ApplicationStatus.Private, Status("firefox", 4242));
    }

    [Fact]
    public async Task TypedReport_NamesAndGroupsItsDocument()
    {
        await Send(
            """{"ProcessId":1,"DocumentType":"pdf","Document":"/home/a/report.pdf"}""",
            """{"ProcessId":2,"DocumentType":"pdf","Document":"/home/a/report.pdf","DocumentName":"Report","DocumentGroup":"Work"}""",
            """{"ProcessId":3,"DocumentType":"text","Document":"notes"}""");

        // Without DocumentName or DocumentGroup, the expected group is the file name "report.pdf"
        // and the name is the full path. "notes" has no path separators, so both are "notes".
        Assert.Equal(("report.pdf", "/home/a/report.pdf", "pdf"), GroupNameAndType(1));
        Assert.Equal(("Work", "Report", "pdf"), GroupNameAndType(2));
        Assert.Equal(("notes", "notes", "text"), GroupNameAndType(3));
    }

    [Fact]
    public async Task ReportWithoutProcessId_IsFoundByProcessNameAndChromeAlias()
    {
        await Send(
            """{"ProcessName":"Opera","Url":"https://opera.example/"}""",
            """{"ProcessName":"chrome","Url":"https://chrome.example/"}""");

        // These reports carry no ProcessId, so lookup goes by name: "Opera" is found as "opera"
        // under ID 7, and "chromium-browser" finds the "chrome" report.
        Assert.Equal("opera.example", Document("opera", 7).DocumentGroupName);
        Assert.Equal("chrome.example", Document("chromium-browser", 8).DocumentGroupName);
    }

    [Fact]
    public async Task ReportsWithoutDocumentOrPrivacy_AndNonJson_GiveNoDocumentAndActive()
    {
        // The marker sent after "not json" on the same connection must still arrive, so malformed
        // text must not end the connection.
        await Send("not json", """{"ProcessId":5,"Title":"Empty","IsPrivate":false}""", """{"ProcessId":6,"Url":"https://example.org/"}""");

        Assert.Null(Document("x", 5));
        Assert.NotNull(Document("x", 6));
        Assert.Equal(ApplicationStatus.Active, Status("x", 5));
        Assert.Equal(ApplicationStatus.Active, Status("x", 6));
    }

    [Fact]
    public async Task WebPageConnection_IsRefused_OneWithoutOriginIsNot()
    {
        // A handshake carrying a web page Origin is expected to fail, while one with no Origin
        // succeeds and is closed at once.
        await Assert.ThrowsAsync<WebSocketException>(() => Connect("https://page.example"));
        (await Connect(null)).Dispose();
    }

    /// <summary>
    /// Send the messages over one connection, then a marker; return once the marker has arrived.
    /// </summary>
    private async Task Send(params string[] messages)
    {
        using var socket = await Connect("moz-extension://test");
        await Task.Delay(100); // websocket-sharp drops a connection whose first message comes while it opens the session
        foreach (var message in messages.Append($$"""{"ProcessId":{{Marker}},"Url":"http://marker/"}"""))
            await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
        // Polls up to 100 times at 50 ms, about five seconds, before the assertion fails.
        for (var i = 0; i < 100 && Document("marker", Marker) == null; i++)
            await Task.Delay(50);
        Assert.NotNull(Document("marker", Marker));
        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
    }

    /// <summary>
    /// Connect to the server, sending the origin where one is given, as a browser does.
    /// </summary>
    private static async Task<ClientWebSocket> Connect(string origin)
    {
        var socket = new ClientWebSocket();
        if (origin != null)
            socket.Options.SetRequestHeader("Origin", origin);
        await socket.ConnectAsync(new Uri("ws://127.0.0.1:25566/"), CancellationToken.None);
        return socket;
    }

    private DocumentInfo Document(string processName, int processId) =>
        _documents.GetDocument(new ApplicationInfo { ProcessName = processName, ProcessId = processId });

    private (string, string, string) GroupNameAndType(int processId)
    {
        // The process name is arbitrary here, because these reports are found by ID.
        var document = Document("x", processId);
        return (document.DocumentGroupName, document.DocumentName, document.DocumentType);
    }

    private ApplicationStatus? Status(string processName, int processId) =>
        _status.GetApplicationStatus(new ActiveProcess { ProcessName = processName, ProcessId = processId }, IntPtr.Zero);

    /// <summary>
    /// Differs from every process ID the tests report, so the marker never collides with a test's
    /// document.
    /// </summary>
    private const int Marker = 99999;
    private readonly IDocumentRetreiver _documents;
    private readonly IApplicationStatusProvider _status;
}
