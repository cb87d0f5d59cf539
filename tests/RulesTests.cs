/*
 * These tests check the core rules without opening a window: encoding and line-ending detection in
 * FileOperations, the recent files list, the per-file metadata store, settings loading and the
 * auto-save manager. They use temporary files from TestEnv and inspect the stored JSON or the
 * bytes on disk directly.
 */
using NotepadSharp.Core;
using ScintillaNET;

namespace NotepadSharp.Tests;

public class RulesTests
{
    [Fact]
    public void Encoding_and_line_ending_detection()
    {
        TestEnv.Settings();
        var editor = new Scintilla();
        var file = new FileOperations(editor);
        string path = Path.Combine(TestEnv.NewDir(), "e.txt");
        (byte[] Bytes, string Name, string Ending)[] cases =
        [
            ([0xEF, 0xBB, 0xBF, (byte)'a', (byte)'\n'], "UTF-8 BOM", "LF"),
            ([0xFF, 0xFE, (byte)'a', 0], "UTF-16 LE", "CRLF"),
            ([0xFE, 0xFF, 0, (byte)'a'], "UTF-16 BE", "CRLF"),
            ([(byte)'a', (byte)'\r', (byte)'\n', (byte)'b', (byte)'\n'], "UTF-8", "CRLF"),
            ([(byte)'a', (byte)'\n', (byte)'b', (byte)'\n', (byte)'\r', (byte)'\n'], "UTF-8", "LF"),
            ([], "UTF-8", "CRLF"),
        ];
        // Each byte pattern is opened in turn through the same FileOperations. A BOM decides the
        // encoding. With no line break at all, the ending is CRLF, as in the UTF-16 and empty
        // cases, and each of the two mixed cases reports the ending of its first line break.
        foreach (var (bytes, name, ending) in cases)
        {
            File.WriteAllBytes(path, bytes);
            file.Open(path);
            Assert.Equal((name, ending), (file.GetEncodingDisplayName(), file.LineEnding));
        }

        // A lone 0xE9 is not valid UTF-8, so the bytes are read in a single-byte encoding as "aéb"
        // and Save writes the same three bytes back.
        File.WriteAllBytes(path, [(byte)'a', 0xE9, (byte)'b']);
        file.Open(path);
        Assert.Equal("a\u00e9b", editor.Text);
        file.Save();
        Assert.Equal([(byte)'a', 0xE9, (byte)'b'], File.ReadAllBytes(path));

        // A plain ASCII file is saved without gaining a BOM.
        File.WriteAllBytes(path, [(byte)'a']);
        file.Open(path);
        file.Save();
        Assert.Equal([(byte)'a'], File.ReadAllBytes(path));
    }

    [Fact]
    public void Recent_files_move_to_the_top_ignoring_case_and_keep_the_limit()
    {
        // With a limit of 3, adding four files keeps the last three, newest first.
        TestEnv.Settings(s => s with { RecentFilesMax = 3 });
        RecentFiles.Clear();
        var files = Enumerable.Range(1, 4).Select(i => TestEnv.NewFile($"r{i}.txt", "")).ToList();
        files.ForEach(RecentFiles.Add);
        Assert.Equal([files[3], files[2], files[1]], RecentFiles.GetFiles());

        // Re-adding a path in another case moves it to the top instead of adding a duplicate, and
        // the stored JSON keeps the newly given spelling.
        RecentFiles.Add(files[1].ToUpperInvariant());
        Assert.Equal([files[1].ToUpperInvariant(), files[3], files[2]],
            System.Text.Json.JsonSerializer.Deserialize<List<string>>(File.ReadAllText(RecentFiles.FilePath)));
        RecentFiles.Clear();
    }

    [Fact]
    public void Metadata_is_keyed_by_path_ignoring_case_and_drops_missing_files()
    {
        TestEnv.Settings();
        string kept = TestEnv.NewFile("kept.txt", "");
        string gone = TestEnv.NewFile("gone.txt", "");
        FileMetadataStore.SetWindowTitle(kept, "Kept");
        FileMetadataStore.SetWindowTitle(gone, "Gone");
        // Titles are looked up by path, ignoring case.
        Assert.Equal("Kept", FileMetadataStore.GetWindowTitle(kept.ToUpperInvariant()));

        File.Delete(gone);
        // Loading drops entries whose files no longer exist and writes the store back without
        // them.
        FileMetadataStore.Load();
        Assert.DoesNotContain("gone.txt", File.ReadAllText(FileMetadataStore.FilePath));

        // Setting a null title removes it.
        FileMetadataStore.SetWindowTitle(kept, null);
        Assert.Null(FileMetadataStore.GetWindowTitle(kept));
    }

    [Fact]
    public void Settings_survive_a_corrupt_file_and_missing_values_keep_their_defaults()
    {
        TestEnv.Settings(s => s with { TabSize = 6 });
        // A corrupt file leaves the current settings as they were, so TabSize stays 6.
        File.WriteAllText(SettingsManager.SettingsFilePath, "{ not json");
        SettingsManager.Load();
        Assert.Equal(6, SettingsManager.Current.TabSize);

        // Property names match regardless of case, and values absent from the file keep their
        // defaults, such as the Consolas font.
        File.WriteAllText(SettingsManager.SettingsFilePath, "{ \"tabsize\": 2 }");
        SettingsManager.Load();
        Assert.Equal(2, SettingsManager.Current.TabSize);
        Assert.Equal("Consolas", SettingsManager.Current.FontFamily);
        // Restores the default settings for the tests that follow.
        TestEnv.Settings();
    }

    [Fact]
    public void Auto_save_keeps_one_nstxt_path_until_reset_and_skips_empty_text()
    {
        TestEnv.Settings();
        string text = "";
        // The text is read through the lambda, so changing the local changes what the next save
        // sees.
        var autoSave = new AutoSaveManager(() => text, 60000) { AutoSaveDirectory = TestEnv.NewDir() };
        autoSave.Start(restoreContent: true);
        // Empty text is not written, so no path is assigned yet.
        autoSave.PerformAutoSave();
        Assert.Null(autoSave.AutoSaveFilePath);

        text = "one";
        autoSave.MarkChanged();
        autoSave.PerformAutoSave();
        string first = autoSave.AutoSaveFilePath;
        Assert.Equal(".nstxt", Path.GetExtension(first));
        Assert.Equal(autoSave.AutoSaveDirectory, Path.GetDirectoryName(first));

        text = "two";
        // Without MarkChanged this save writes nothing new, so the file still holds "one". After
        // marking, the same path gets "two".
        autoSave.PerformAutoSave();
        Assert.Equal("one", File.ReadAllText(first));
        autoSave.MarkChanged();
        autoSave.PerformAutoSave();
        Assert.Equal("two", autoSave.LoadAutoSave());

        // Reset makes the next save pick a new file. Cleanup then removes one of the two, leaving
        // a single file in the folder.
        autoSave.Reset();
        autoSave.MarkChanged();
        autoSave.PerformAutoSave();
        Assert.NotEqual(first, autoSave.AutoSaveFilePath);
        autoSave.Cleanup();
        Assert.Single(Directory.GetFiles(autoSave.AutoSaveDirectory));
    }
}
