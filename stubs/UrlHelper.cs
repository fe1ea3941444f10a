// A stand-in for the host's URL helper, which can't be had here.
namespace Finkit.ManicTime.Shared.Helpers;

/// <summary>
/// Helpers for URLs.
/// </summary>
public static class UrlHelper
{
    /// <summary>
    /// Get the first absolute URL the text holds, or null where the text is null or holds none.
    /// </summary>
    public static Uri ExtractUrl(string text)
    {
        return text?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
            .Select(word => Uri.TryCreate(word, UriKind.Absolute, out var uri) && !uri.IsFile ? uri : null)
            .FirstOrDefault(uri => uri != null);
    }
}
