// A stand-in for the host's cache, which can't be had here.
namespace Finkit.ManicTime.Shared;

/// <summary>
/// A thread-safe cache: an entry older than the timeout is no longer found and,
/// past the maximum size, the least recently used entry goes first.
/// </summary>
public class LruCache<TKey, TValue>
{
    /// <summary>
    /// Instantiate a new <see cref="LruCache{TKey,TValue}"/>; null means no limit.
    /// </summary>
    public LruCache(int? maxSize, TimeSpan? expirationTimeout)
    {
        _maxSize = maxSize;
        _expirationTimeout = expirationTimeout;
    }

    /// <summary>
    /// Store the value under the key, as the most recently used entry.
    /// </summary>
    public TValue this[TKey key]
    {
        set
        {
            lock (_order)
            {
                if (_entries.Remove(key, out var old))
                    _order.Remove(old);
                _entries[key] = _order.AddFirst((key, value, DateTime.UtcNow));
                if (_entries.Count > _maxSize)
                {
                    _entries.Remove(_order.Last!.Value.Key);
                    _order.RemoveLast();
                }
            }
        }
    }

    /// <summary>
    /// Get the value stored under the key, or the default where there is none or it has expired.
    /// </summary>
    public TValue GetValueOrDefault(TKey key)
    {
        lock (_order)
        {
            if (!_entries.TryGetValue(key, out var node))
                return default;
            _order.Remove(node);
            if (DateTime.UtcNow - node.Value.Written > _expirationTimeout)
            {
                _entries.Remove(key);
                return default;
            }
            _order.AddFirst(node);
            return node.Value.Value;
        }
    }

    private readonly int? _maxSize;
    private readonly TimeSpan? _expirationTimeout;
    private readonly Dictionary<TKey, LinkedListNode<(TKey Key, TValue Value, DateTime Written)>> _entries = new();
    private readonly LinkedList<(TKey Key, TValue Value, DateTime Written)> _order = new();
}
