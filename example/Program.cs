using System.Reflection;
using Finkit.ManicTime.Shared.Plugins;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket.Example;

/// <summary>
/// Does the host's part: loads the plug-in, then asks its services about each process typed.
/// </summary>
public static class Program
{
    /// <summary>
    /// Load the plug-in; then, for each line "processName [processId]", print that process's document and status.
    /// </summary>
    public static void Main()
    {
        var registry = new ServiceRegistry();
        foreach (var type in typeof(PluginRegistrator).Assembly.GetTypes())
            if (type.GetCustomAttribute<PluginAttribute>() != null)
                Activator.CreateInstance(type, registry);

        var documents = registry.Get<IDocumentRetreiver>();
        var statusProvider = registry.Get<IApplicationStatusProvider>();
        Console.WriteLine("Listening on ws://127.0.0.1:25566/. Type: processName [processId]");
        while (Console.ReadLine() is { } line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            int.TryParse(words.ElementAtOrDefault(1), out var processId);

            var document = documents.GetDocument(new ApplicationInfo { ProcessName = words[0], ProcessId = processId });
            var status = statusProvider.GetApplicationStatus(
                new ActiveProcess { ProcessName = words[0], ProcessId = processId }, IntPtr.Zero);
            Console.WriteLine((document == null
                ? "no document"
                : $"group {document.DocumentGroupName}, name {document.DocumentName}, type {document.DocumentType}, title {document.Title}")
                + $"; status {status}");
        }
    }
}
