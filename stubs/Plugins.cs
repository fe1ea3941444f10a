// A stand-in for the host's plug-in types, which can't be had here.
namespace Finkit.ManicTime.Shared.Plugins;

/// <summary>
/// Marks the class that the host constructs to load a plug-in.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PluginAttribute : Attribute { }

/// <summary>
/// Where a plug-in registers its services.
/// </summary>
public interface IServiceRegistry
{
    /// <summary>
    /// Register the instance as the service <typeparamref name="T"/>.
    /// </summary>
    void RegisterInstance<T>(T instance);
}

/// <summary>
/// Keeps the registered instances by type.
/// </summary>
public class ServiceRegistry : IServiceRegistry
{
    /// <inheritdoc />
    public void RegisterInstance<T>(T instance) => _instances[typeof(T)] = instance;

    /// <summary>
    /// Get the instance registered as the service <typeparamref name="T"/>.
    /// </summary>
    public T Get<T>() => (T)_instances[typeof(T)];

    private readonly Dictionary<Type, object> _instances = new();
}
