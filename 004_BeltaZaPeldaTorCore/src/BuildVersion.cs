namespace BeltaZa.PeldaTor.Core;

using System.Reflection;

/// <summary>
/// Version helper for PeldaTor.
/// Reads its identity from the compiled assembly metadata
/// rather than hardcoding string values.
/// </summary>
public static class BuildVersion
{
    /// <summary>
    /// The lookup runs once on first access and is cached, so a version attribute's value is read
    /// once per process.
    /// </summary>
    private static readonly System.Lazy<string> CachedVersion = new System.Lazy<string>(() =>
    {
        System.Reflection.Assembly assembly = typeof(BuildVersion).Assembly;
        System.Reflection.AssemblyInformationalVersionAttribute? attribute = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>(assembly);
        string? informational = attribute?.InformationalVersion;

        // An empty or whitespace-only attribute counts as missing and falls through to the
        // assembly version.
        if (!string.IsNullOrWhiteSpace(informational))
        {
            // E.g. "0.4.0-rc.19"
            return informational;
        }

        // Only Major.Minor.Build are kept, so the revision part of the assembly version is
        // dropped.
        System.Version? fallbackVersion = assembly.GetName().Version;
        if (fallbackVersion != null)
        {
            // Fallback to the assembly version: E.g. 0.28.0 -> "0.28.0"
            return $"{fallbackVersion.Major}.{fallbackVersion.Minor}.{fallbackVersion.Build}";
        }

        // Used only when neither the informational attribute nor an assembly version is available.
        return "0.4.0"; 
    });

    /// <summary>
    /// Gets the complete, untruncated version string (e.g. "0.4.0-rc.19+5" or "0.4.0-rc.19+5+dirty").
    /// </summary>
    public static string VersionString
    {
        get
        {
            return CachedVersion.Value;
        }
    }

    /// <summary>
    /// Gets a clean, truncated version string containing only the release portion (e.g. "0.4.0-rc.19").
    /// </summary>
    public static string SimpleVersion
    {
        get
        {
            string full = VersionString;
            int plusIndex = full.IndexOf('+', System.StringComparison.Ordinal);
            // Everything from the first '+' on is dropped: "0.4.0-rc.19+5+dirty" gives
            // "0.4.0-rc.19". A string starting with '+' (index 0) comes back unchanged.
            return plusIndex > 0 ? full.Substring(0, plusIndex) : full;
        }
    }
}
