/*
 * Keeps a custom window title for each file in a JSON list under the app data folder, keyed by
 * path compared case-insensitively. There is no in-memory cache: every lookup and update re-reads
 * the file, and updates run read-modify-write through RetryWrite, all under one process-wide lock.
 * Load removes entries whose files no longer exist.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NotepadSharp.Core;

internal class FileMetadataEntry
{
    public string FilePath { get; set; } = "";
    public string WindowTitle { get; set; }
    public DateTime LastAccessed { get; set; }
}

internal static class FileMetadataStore
{
    public static string FilePath { get; } = Path.Combine(SettingsManager.AppDataDir, "file-metadata.json");

    private static readonly object _lock = new();
    private static readonly JsonSerializerOptions _jsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true
    };

    public static void Load()
    {
        lock (_lock)
        {
            var entries = ReadFromDisk();
            // Drops entries for deleted or moved files; the file is rewritten only if something
            // was removed.
            int removed = entries.RemoveAll(e => !File.Exists(e.FilePath));
            if (removed > 0)
                WriteToDisk(entries);
        }
    }

    public static string GetWindowTitle(string filePath)
    {
        lock (_lock)
        {
            var entry = ReadFromDisk().Find(e => e.FilePath.Equals(filePath, StringComparison.OrdinalIgnoreCase));
            return entry?.WindowTitle;
        }
    }

    public static void SetWindowTitle(string filePath, string title)
    {
        lock (_lock)
        {
            RetryWrite(entries =>
            {
                var entry = entries.Find(e => e.FilePath.Equals(filePath, StringComparison.OrdinalIgnoreCase));
                // A null title removes the entry; nothing is added for a path that has none.
                if (title == null)
                {
                    if (entry != null)
                        entries.Remove(entry);
                    return;
                }

                if (entry == null)
                {
                    entry = new FileMetadataEntry { FilePath = filePath };
                    entries.Add(entry);
                }

                entry.WindowTitle = title;
                entry.LastAccessed = DateTime.Now;
            });
        }
    }

    private static void RetryWrite(Action<List<FileMetadataEntry>> modify)
    {
        const int maxRetries = 5;
        // An IOException is retried for up to five attempts, 50 ms apart; on the last attempt the
        // filter no longer matches and the exception reaches the caller.
        for (int i = 0; i < maxRetries; i++)
        {
            try
            {
                var entries = ReadFromDisk();
                modify(entries);
                WriteToDisk(entries);
                return;
            }
            catch (IOException) when (i < maxRetries - 1)
            {
                Thread.Sleep(50);
            }
        }
    }

    private static List<FileMetadataEntry> ReadFromDisk()
    {
        if (!File.Exists(FilePath))
            return [];
        try
        {
            // A missing or unreadable file, invalid JSON or a literal null all yield an empty
            // list, so the next write replaces the file with only the entries changed afterwards.
            return JsonSerializer.Deserialize<List<FileMetadataEntry>>(File.ReadAllText(FilePath), _jsonOptions)
                ?? [];
        }
        catch (Exception)
        {
            return [];
        }
    }

    private static void WriteToDisk(List<FileMetadataEntry> entries)
    {
        // Write errors are swallowed and the update is lost.
        try
        {
            string dir = Path.GetDirectoryName(FilePath);
            if (dir != null)
                Directory.CreateDirectory(dir);
            string json = JsonSerializer.Serialize(entries, _jsonOptions);
            File.WriteAllText(FilePath, json);
        }
        catch (Exception)
        {
        }
    }
}
