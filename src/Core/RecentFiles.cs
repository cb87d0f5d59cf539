/*
 * Keeps a most-recent-first list of file paths in memory and mirrors it to a JSON file, loading it
 * lazily on first use. Add, Remove and Clear change the list, write it back and raise Changed.
 * GetFiles returns only paths that still exist on disk. Read and write errors are swallowed.
 */
using System.Text.Json;

namespace NotepadSharp.Core;

/// <summary>
/// Persists the list of recently opened files to recent-files.json in the application data directory.
/// </summary>
internal static class RecentFiles
{
    private static List<string> _files = [];
    private static bool _loaded;

    private static readonly JsonSerializerOptions _jsonOptions = new() { WriteIndented = true };

    public static string FilePath { get; } =
        Path.Combine(SettingsManager.AppDataDir, "recent-files.json");

    public static event Action? Changed;

    public static void Load()
    {
        if (_loaded) return;
        // The flag is set before reading, so a missing or corrupt file is not retried on later
        // calls.
        _loaded = true;

        if (!File.Exists(FilePath)) return;
        try
        {
            var json = File.ReadAllText(FilePath);
            var loaded = JsonSerializer.Deserialize<List<string>>(json);
            if (loaded is not null)
            {
                _files = loaded;
                Trim();
            }
        }
        catch (Exception)
        {
            // ignore corrupt recent-files.json
        }
    }

    public static void Add(string filePath)
    {
        EnsureLoaded();
        // Removing case-insensitive matches before inserting at the front keeps each path once, so
        // re-adding a path moves it to the top.
        _files.RemoveAll(f => f.Equals(filePath, StringComparison.OrdinalIgnoreCase));
        _files.Insert(0, filePath);
        Trim();
        Save();
        Changed?.Invoke();
    }

    public static void Remove(string filePath)
    {
        EnsureLoaded();
        _files.RemoveAll(f => f.Equals(filePath, StringComparison.OrdinalIgnoreCase));
        Save();
        Changed?.Invoke();
    }

    public static void Clear()
    {
        _files.Clear();
        Save();
        Changed?.Invoke();
    }

    public static IReadOnlyList<string> GetFiles()
    {
        EnsureLoaded();
        // The filtered copy hides missing files, but stale entries stay in _files and in the saved
        // JSON.
        return _files.Where(File.Exists).ToList();
    }

    private static void Save()
    {
        try
        {
            var dir = Path.GetDirectoryName(FilePath);
            if (dir is not null) Directory.CreateDirectory(dir);
            var json = JsonSerializer.Serialize(_files, _jsonOptions);
            File.WriteAllText(FilePath, json);
        }
        catch (Exception)
        {
            // recent files is cosmetic; fail silently
        }
    }

    private static void EnsureLoaded()
    {
        if (!_loaded) Load();
    }

    private static void Trim()
    {
        var max = SettingsManager.Current.RecentFilesMax;
        // A non-positive setting falls back to 10. For example, with 12 entries and a max of 10,
        // the last 2 are dropped.
        if (max <= 0) max = 10;
        if (_files.Count > max)
            _files.RemoveRange(max, _files.Count - max);
    }
}
