/*
 * Saves the preferences snapshot as an indented JSON file and loads it back. A save writes to a
 * ".tmp" sibling first, copies the existing file to ".bak", and then moves the temp file over the
 * target, so the target is never rewritten in place. A load tries the file, then the backup, then
 * falls back to defaults. It reads the stored SchemaVersion and either deserializes the file
 * directly or rebuilds an older layout onto defaults. Malformed JSON yields defaults; file-system
 * exceptions are not caught.
 */
using System.Text.Json;

namespace BeltaZa.PeldaTor.Core.Config;

public static class ClientSettingsRepository
{
    /// <summary>
    /// Case-insensitive matching applies only to JsonSerializer.Deserialize. The TryGetProperty
    /// lookups in MigrateSchema stay case-sensitive.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true
    };

    public static async ValueTask SaveSettingsAsync(
        string filePath,
        ClientPreferencesSnapshot preferences,
        CancellationToken ct = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        ArgumentNullException.ThrowIfNull(preferences);

        // A bare file name such as "settings.json" has no directory part, so nothing is created
        // and the path resolves against the current directory.
        string dir = Path.GetDirectoryName(filePath) ?? string.Empty;
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }

        string tempPath = filePath + ".tmp";
        string backupPath = filePath + ".bak";

        // FileMode.Create truncates any stale ".tmp" left by an earlier interrupted save.
        await using (FileStream fs = new(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, useAsync: true))
        {
            await JsonSerializer.SerializeAsync(fs, preferences, JsonOptions, ct).ConfigureAwait(false);
            await fs.FlushAsync(ct).ConfigureAwait(false);
        }

        // The backup is copied only after the temp file is fully written, so a failed
        // serialization leaves both the target and the old backup untouched. The first save has
        // nothing to copy and creates no ".bak".
        if (File.Exists(filePath))
        {
            File.Copy(filePath, backupPath, overwrite: true);
        }

        File.Move(tempPath, filePath, overwrite: true);
    }

    public static async ValueTask<ClientPreferencesSnapshot> LoadSettingsAsync(
        string filePath,
        CancellationToken ct = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);

        // The backup is read only when the main file is missing. A main file with malformed JSON
        // produces defaults instead, and the backup is not consulted.
        if (!File.Exists(filePath))
        {
            string backupPath = filePath + ".bak";
            if (File.Exists(backupPath))
            {
                return await ReadAndMigrateAsync(backupPath, ct).ConfigureAwait(false);
            }

            return ClientPreferencesSnapshot.CreateDefault();
        }

        return await ReadAndMigrateAsync(filePath, ct).ConfigureAwait(false);
    }

    private static async ValueTask<ClientPreferencesSnapshot> ReadAndMigrateAsync(
        string path,
        CancellationToken ct)
    {
        try
        {
            await using FileStream fs = new(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true);
            using JsonDocument doc = await JsonDocument.ParseAsync(fs, cancellationToken: ct).ConfigureAwait(false);

            JsonElement root = doc.RootElement;

            // A file with no SchemaVersion property is treated as version 1.
            int version = root.TryGetProperty("SchemaVersion", out JsonElement vProp)
                ? vProp.GetInt32()
                : 1;

            // Any version other than the current one, including a higher one, is sent to
            // MigrateSchema.
            if (version == ClientPreferencesSnapshot.CurrentSchemaVersion)
            {
                ClientPreferencesSnapshot? loaded = JsonSerializer.Deserialize<ClientPreferencesSnapshot>(root.GetRawText(), JsonOptions);
                return loaded ?? ClientPreferencesSnapshot.CreateDefault();
            }

            return MigrateSchema(root, version);
        }
        catch (JsonException)
        {
            return ClientPreferencesSnapshot.CreateDefault();
        }
    }

    /// <summary>
    /// Copies at most seven known fields from an old file onto the defaults and stamps the current
    /// version. For example, a file holding MasterVolume 0.5 and no EngineVolume yields 0.5 and
    /// 0.85.
    /// </summary>
    private static ClientPreferencesSnapshot MigrateSchema(JsonElement root, int fromVersion)
    {
        ClientPreferencesSnapshot defaults = ClientPreferencesSnapshot.CreateDefault();

        float master = root.TryGetProperty("MasterVolume", out JsonElement m) ? m.GetSingle() : defaults.MasterVolume;
        float engine = root.TryGetProperty("EngineVolume", out JsonElement e) ? e.GetSingle() : defaults.EngineVolume;
        float weapon = root.TryGetProperty("WeaponVolume", out JsonElement w) ? w.GetSingle() : defaults.WeaponVolume;
        // A missing flag short-circuits to false, which matches the default value.
        bool muted = root.TryGetProperty("IsMasterMuted", out JsonElement mu) && mu.GetBoolean();

        float inner = root.TryGetProperty("InnerDeadzoneRadius", out JsonElement id) ? id.GetSingle() : defaults.InnerDeadzoneRadius;
        float outer = root.TryGetProperty("OuterRingSensitivity", out JsonElement os) ? os.GetSingle() : defaults.OuterRingSensitivity;
        bool invert = root.TryGetProperty("InvertPitch", out JsonElement ip) && ip.GetBoolean();

        return defaults with
        {
            SchemaVersion = ClientPreferencesSnapshot.CurrentSchemaVersion,
            MasterVolume = master,
            EngineVolume = engine,
            WeaponVolume = weapon,
            IsMasterMuted = muted,
            InnerDeadzoneRadius = inner,
            OuterRingSensitivity = outer,
            InvertPitch = invert
        };
    }
}
