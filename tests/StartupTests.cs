/*
 * Tests that start the main window from a command line through TestEnv.Start, then check what it
 * shows: title, editor text, status-bar fields, read-only state, theme colours and placement. Each
 * test first writes its settings with TestEnv.Settings, because startup reads them. Dialogs raised
 * during a start or a menu click are answered through TestEnv.Answer, which fails the test when a
 * different number of dialogs open. SparseFile makes files of a chosen length without writing
 * content, for the size-limit checks.
 */
using NotepadSharp.Core;
using NotepadSharp.Forms;

namespace NotepadSharp.Tests;

public class StartupTests
{
    [Fact]
    public void File_and_line_on_the_command_line_open_in_the_editor()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("notes.txt", "one\r\ntwo\r\nthree\r\n");

        using var form = TestEnv.Start(path, "--line", "2");

        Assert.IsType<EditorForm>(form);
        Assert.Equal("notes.txt - NotepadSharp", form.Text);
        Assert.Equal("one\r\ntwo\r\nthree\r\n", form.Editor().Text);
        Assert.Equal("Ln 2", form.Status("_statusLine"));
        Assert.Equal("Col 1", form.Status("_statusCol"));
        // The CRLF endings are detected and reported, while the text keeps them unchanged, as the
        // earlier assert on Text shows.
        Assert.Equal("CRLF", form.Status("_statusLineEnding"));
    }

    [Fact]
    public void No_file_starts_an_untitled_document_with_the_default_line_ending()
    {
        TestEnv.Settings(s => s with { DefaultLineEnding = "lf" });
        using var form = TestEnv.Start();
        Assert.Equal("Untitled - NotepadSharp", form.Text);
        Assert.Equal("", form.Editor().Text);
        // OnKeyPress is protected, so it is reached through the reflection helper Call. A
        // carriage-return key then inserts a lone LF because the default line ending was set to
        // "lf".
        form.Editor().Call("OnKeyPress", new KeyPressEventArgs('\r'));
        Assert.Equal("\n", form.Editor().Text);
    }

    [Fact]
    public void Markdown_opens_the_preview_unless_edit_is_given()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("readme.md", "# Hi");

        // A .md path with no flag opens the preview window instead of the editor. The inner using
        // disposes it before the "--edit" start.
        using (var preview = TestEnv.Start(path))
            Assert.IsType<MarkdownPreviewForm>(preview);
        using var editor = TestEnv.Start(path, "--edit");
        Assert.IsType<EditorForm>(editor);
        Assert.Equal("# Hi", editor.Editor().Text);
    }

    [Fact]
    public void Encoding_flag_forces_the_encoding_and_readonly_flag_locks_the_text()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("wide.txt", "");
        // The file is rewritten as UTF-16 LE without a byte-order mark, so the bytes do not
        // announce the encoding and the flag has to select it.
        File.WriteAllText(path, "wide", new System.Text.UnicodeEncoding(false, false));

        using var form = TestEnv.Start(path, "--encoding", "utf-16le", "--readonly");

        Assert.Equal("wide", form.Editor().Text);
        Assert.Equal("UTF-16 LE", form.Status("_statusEncoding"));
        Assert.True(form.Editor().ReadOnly);
        string legacy = TestEnv.NewFile("legacy.txt", "");
        // The file holds two raw bytes, and the "ansi" flag makes the second one read as é.
        File.WriteAllBytes(legacy, [(byte)'c', 0xE9]);
        using (var ansi = TestEnv.Start(legacy, "--encoding", "ansi"))
            Assert.Equal("c\u00e9", ansi.Editor().Text);
        // Under --readonly, neither Time/Date nor Paste All may change the text, and the title
        // stays free of any modified marker.
        form.ClickMenu("Edit", "Time/Date");
        Clipboard.SetText("replaced");
        form.ClickMenu("Edit", "Paste All");
        Assert.Equal("wide", form.Editor().Text);
        Assert.Equal("wide.txt - NotepadSharp", form.Text);

        // Reopening with another encoding first asks a question. Answering Yes rereads the same
        // bytes as UTF-16 BE, so the text equals a big-endian decode of the file, and read-only
        // mode survives the reopen.
        TestEnv.Answer(() => form.Call("OnReopenWithEncoding", new ToolStripMenuItem { Tag = "utf-16be" }, EventArgs.Empty),
            TestEnv.Reply(DialogResult.Yes));
        Assert.Equal("UTF-16 BE", form.Status("_statusEncoding"));
        Assert.Equal(System.Text.Encoding.BigEndianUnicode.GetString(File.ReadAllBytes(path)), form.Editor().Text);
        Assert.True(form.Editor().ReadOnly);

        // Opening another file clears read-only. File > New clears it too, even after ReadOnly was
        // set by hand.
        TestEnv.Answer(() => form.ClickMenu("File", "Open..."), TestEnv.Type(TestEnv.NewFile("b.txt", "b")));
        Assert.False(form.Editor().ReadOnly);
        form.Editor().ReadOnly = true;
        form.ClickMenu("File", "New");
        Assert.False(form.Editor().ReadOnly);
    }

    [Fact]
    public void Large_files_ask_first_and_too_large_files_are_refused()
    {
        TestEnv.Settings();
        // One byte over 50 MB brings the open question, and one byte over 200 MB brings a refusal.
        // A file of exactly 50 MB gets no warning, as the last assert checks.
        string large = SparseFile(50 * 1024 * 1024 + 1);
        string tooLarge = SparseFile(200 * 1024 * 1024 + 1);

        Form form = null;
        // Answering No still leaves an untitled window assigned to form, which must be disposed.
        var asked = TestEnv.Answer(() => form = TestEnv.Start(large), TestEnv.Reply(DialogResult.No));
        Assert.Contains("very large (50 MB)", asked[0]);
        Assert.Equal("Untitled - NotepadSharp", form.Text);
        form.Dispose();

        var refused = TestEnv.Answer(() => form = TestEnv.Start(tooLarge), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("Maximum supported size is 200 MB", refused[0]);
        Assert.Equal("Untitled - NotepadSharp", form.Text);
        form.Dispose();

        Assert.Null(FileOperations.GetOpenWarning(SparseFile(50 * 1024 * 1024)));
    }

    [Fact]
    public void Theme_and_window_place_from_settings_apply_at_start()
    {
        TestEnv.Settings(s => s with { Theme = "dark", WindowWidth = 640, WindowHeight = 480, WindowX = 10, WindowY = 20 });
        ThemeManager.ApplyTheme();
        try
        {
            using var form = TestEnv.Start();
            Assert.Equal(Color.FromArgb(30, 30, 30).ToArgb(), form.Editor().BackColor.ToArgb());
            Assert.Equal(new Size(640, 480), form.Size);
            Assert.Equal(new Point(10, 20), form.Location);
        }
        finally
        {
            TestEnv.Settings(s => s with { Theme = "light" });
            ThemeManager.ApplyTheme();
        }
    }

    /// <summary>
    /// SetLength gives the new file its length with no content written. The file is always named
    /// big.txt inside a fresh folder.
    /// </summary>
    internal static string SparseFile(long length)
    {
        string path = Path.Combine(TestEnv.NewDir(), "big.txt");
        using var stream = File.Create(path);
        stream.SetLength(length);
        return path;
    }
}
