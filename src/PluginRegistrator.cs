using Finkit.ManicTime.Shared.Plugins;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket;

/// <summary>
/// Plugin registration model.
/// </summary>
[Plugin]
public class PluginRegistrator
{
    /// <summary>
    /// Register plugin services.
    /// </summary>
    public PluginRegistrator(IServiceRegistry serviceRegistry)
    {
        // The retriever's constructor starts the socket server. Both services read the same static
        // caches.
        serviceRegistry.RegisterInstance<IDocumentRetreiver>(new SocketDocumentRetreiver());
        serviceRegistry.RegisterInstance<IApplicationStatusProvider>(new SocketStatusProvider());
    }
}
