/*
 * Tests for the Tools, View and Help menu actions, auto-save, and the download helper. External
 * programs are replaced by stub notepad.exe and explorer.exe from stubs/path, put first on PATH;
 * they write their command line to the log named in NOTEPADSHARP_STUB_LOG, and WaitForLine reads
 * back one finished line. Auto-save tests watch files appear in the configured folder. The
 * download test serves from a local HttpListener.
 */
using System.Net;
using Microsoft.Win32;
using NotepadSharp.Core;

namespace NotepadSharp.Tests;

public class ToolsTests
{
    /// <summary>
    /// Resolved four folders up from the test binaries' base directory.
    /// </summary>
    internal static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/path"));

    /// <summary>Puts stubs/path (notepad.exe, explorer.exe) on PATH and returns the log they write.</summary>
    internal static string StubLog()
    {
        string path = Environment.GetEnvironmentVariable("PATH");
        // PATH belongs to the whole process and several tests call this, so the stub folder is
        // prepended only once.
        if (!path.StartsWith(Stubs))
            Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + path);
        string log = Path.Combine(TestEnv.NewDir(), "stub.log");
        // Each call points the stubs at a new log in a fresh folder, so output from earlier
        // launches never matches.
        Environment.SetEnvironmentVariable("NOTEPADSHARP_STUB_LOG", log);
        return log;
    }

    internal static string WaitForLine(string log)
    {
        // WaitFor allows five seconds for a line ending in a newline, so a half-written line is
        // never read. Trim drops that newline.
        Assert.True(TestEnv.WaitFor(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n")));
        return File.ReadAllText(log).Trim();
    }

    [Fact]
    public void Open_in_notepad_and_in_the_external_editor_hand_over_the_file()
    {
        string log = StubLog();
        TestEnv.Settings(s => s with { ExternalEditorPath = Path.Combine(Stubs, "notepad.exe") });
        string path = TestEnv.NewFile("my notes.txt", "x");

        using (var untitled = TestEnv.Start())
        {
            // An untitled document has no file to hand over, so the action only shows a message.
            var told = TestEnv.Answer(() => untitled.ClickMenu("Tools", "Open in Notepad"), TestEnv.Reply(DialogResult.OK));
            Assert.Contains("Save the file first.", told[0]);
        }

        using var form = TestEnv.Start(path);
        form.ClickMenu("Tools", "Open in Notepad");
        // The file name contains a space, and the logged line must still carry the whole path
        // after the program name.
        Assert.Equal("notepad.exe " + path, WaitForLine(log));

        // Deleting the log makes WaitForLine wait for the next launch instead of seeing this one.
        File.Delete(log);
        form.ClickMenu("Tools", "Open in External Editor");
        Assert.Equal("notepad.exe " + path, WaitForLine(log));
    }

    [Fact]
    public void Copy_file_path_and_open_file_location()
    {
        string log = StubLog();
        TestEnv.Settings();
        string path = TestEnv.NewFile("a.txt", "x");
        using var form = TestEnv.Start(path);

        form.ClickMenu("View", "Copy File Path");
        Assert.Equal(path, Clipboard.GetText());
        form.ClickMenu("View", "Open File Location");
        // Explorer receives "/select," joined directly to the path.
        Assert.Equal("explorer.exe /select," + path, WaitForLine(log));

        using var untitled = TestEnv.Start();
        untitled.Editor().Text = "draft";
        untitled.ClickMenu("View", "Copy File Path");
        // With an untitled document that has text, Copy File Path first writes an auto-save file
        // into the auto-save folder and copies that file's path.
        string autoSaved = Clipboard.GetText();
        Assert.Equal(TestEnv.AutoSaveDir, Path.GetDirectoryName(autoSaved));
        Assert.Equal("draft", File.ReadAllText(autoSaved));
    }

    [Fact]
    public void Auto_save_writes_an_untitled_document_and_reloads_it()
    {
        string dir = TestEnv.NewDir();
        TestEnv.Settings(s => s with { AutoSaveDirectory = dir, AutoSaveIntervalSec = 1 });
        using var form = TestEnv.Start();
        Assert.True(form.Field<ToolStripMenuItem>("_mnuAutoSaveEnable").Checked);

        form.Editor().Text = "first draft";
        // Auto-save files use the .nstxt extension. The content may lag behind the file's
        // creation, hence the second wait.
        Assert.True(TestEnv.WaitFor(() => Directory.GetFiles(dir, "*.nstxt").Length == 1));
        string saved = Directory.GetFiles(dir)[0];
        Assert.True(TestEnv.WaitFor(() => File.ReadAllText(saved) == "first draft"));

        // Enable was checked, so this click turns auto-save off before the text changes. Loading
        // after Yes must therefore bring back the first draft.
        form.ClickMenu("Tools", "Auto-Save", "Enable");
        form.Editor().Text = "changed";
        TestEnv.Answer(() => form.ClickMenu("Tools", "Auto-Save", "Load Last Auto-Save"), TestEnv.Reply(DialogResult.Yes));
        Assert.Equal("first draft", form.Editor().Text);
    }

    [Fact]
    public void An_nstxt_file_at_start_reopens_as_an_auto_save_session_and_is_deleted()
    {
        TestEnv.Settings();
        // The session file sits in the auto-save folder with a stored window title. Starting with
        // it restores text and title, deletes the file and turns auto-save on.
        string session = Path.Combine(TestEnv.AutoSaveDir, "old.nstxt");
        File.WriteAllText(session, "restored");
        FileMetadataStore.SetWindowTitle(session, "Kept title");

        using var form = TestEnv.Start(session);

        Assert.Equal("restored", form.Editor().Text);
        Assert.False(File.Exists(session));
        Assert.Equal("Kept title", form.Text);
        Assert.True(form.Field<AutoSaveManager>("_autoSave").Enabled);
    }

    [Fact]
    public void First_start_asks_for_the_auto_save_directory()
    {
        // An empty auto-save folder makes startup ask for one. Answering No leaves the Enable item
        // disabled.
        TestEnv.Settings(s => s with { AutoSaveDirectory = "" });
        Form form = null;
        var asked = TestEnv.Answer(() => form = TestEnv.Start(), TestEnv.Reply(DialogResult.No));
        using var _ = form;
        Assert.Contains("specify the directory", asked[0]);
        Assert.False(form.Field<ToolStripMenuItem>("_mnuAutoSaveEnable").Enabled);

        TestEnv.Answer(() => form.ClickMenu("Tools", "Auto-Save", "Set Directory..."), dialog =>
        {
            // The folder dialog takes its first tree node and is accepted. The settings and the
            // running manager must then hold the same non-empty folder.
            var folders = dialog.Descendants().OfType<TreeView>().Single();
            folders.SelectedNode = folders.Nodes[0];
            dialog.AcceptButton.PerformClick();
        });
        Assert.True(form.Field<ToolStripMenuItem>("_mnuAutoSaveEnable").Enabled);
        Assert.NotEqual("", SettingsManager.Current.AutoSaveDirectory);
        Assert.Equal(SettingsManager.Current.AutoSaveDirectory, form.Field<AutoSaveManager>("_autoSave").AutoSaveDirectory);
    }

    [Fact]
    public void Auto_save_option_off_keeps_auto_save_from_starting_by_itself()
    {
        string dir = TestEnv.NewDir();
        TestEnv.Settings(s => s with { AutoSaveDirectory = dir, AutoSaveEnabled = false, AutoSaveIntervalSec = 1 });
        using var form = TestEnv.Start();
        var autoSave = form.Field<AutoSaveManager>("_autoSave");
        // With AutoSaveEnabled off, neither the start nor File > New turn auto-save on; the menu
        // item does.
        Assert.False(autoSave.Enabled);
        form.ClickMenu("File", "New");
        Assert.False(autoSave.Enabled);
        Assert.False(form.Field<ToolStripMenuItem>("_mnuAutoSaveEnable").Checked);

        form.ClickMenu("Tools", "Auto-Save", "Enable");
        form.Editor().Text = "now saved";
        Assert.True(TestEnv.WaitFor(() => Directory.GetFiles(dir).Length == 1));
    }

    [Fact]
    public void Encryption_is_tried_only_when_the_option_is_on()
    {
        // Each pass saves once with a fresh manager and folder, then compares the private
        // _efsEnabled field with the negated setting.
        foreach (bool encrypt in new[] { false, true })
        {
            TestEnv.Settings(s => s with { EfsEncryption = encrypt });
            var autoSave = new AutoSaveManager(() => "text", 1000) { AutoSaveDirectory = TestEnv.NewDir() };
            autoSave.Start(restoreContent: true);
            autoSave.PerformAutoSave();
            autoSave.Stop();
            Assert.Equal(!encrypt, autoSave.Field<bool>("_efsEnabled"));
        }
    }

    [Fact]
    public void Options_keep_every_setting_and_the_default_encoding_takes_effect()
    {
        // Many settings get explicit values. Accepting the Options dialog unchanged must leave
        // Current equal to before, which compares the records field by field.
        TestEnv.Settings(s => s with
        {
            Theme = "dark", DefaultEncoding = "utf-8-bom", DefaultLineEnding = "lf", ExternalEditorPath = "ed",
            RecentFilesMax = 7, WordWrap = true, ShowLineNumbers = false, ShowStatusBar = false, TabSize = 3,
            ShowWhitespace = true, SyntaxHighlighting = false, Opacity = 55, AutoSaveEnabled = false,
            AutoSaveIntervalSec = 30, AutoSaveAskOnSaveAs = false, AutoSaveAutoRedirect = false,
            DeleteTempFileOnOpen = false, EfsEncryption = false, DestroyNoConfirm = true,
            ScreenCaptureProtect = true, MathRendering = false, AutoRefreshPreview = false, ImageInsertAsHtml = true
        });
        using var form = TestEnv.Start();
        var before = SettingsManager.Current;

        TestEnv.Answer(() => form.ClickMenu("Tools", "Options..."), dialog => dialog.AcceptButton.PerformClick());
        Assert.Equal(before, SettingsManager.Current);

        TestEnv.Answer(() => form.ClickMenu("Tools", "Options..."), dialog =>
        {
            // The default-encoding box is the combo box that lists "UTF-16 LE". The File > New
            // that follows must report that encoding.
            dialog.Descendants().OfType<ComboBox>().First(c => c.Items.Contains("UTF-16 LE")).SelectedItem = "UTF-16 LE";
            dialog.AcceptButton.PerformClick();
        });
        form.ClickMenu("File", "New");
        // The settings hid the status bar, so it is shown again before the encoding field is read.
        form.Controls.OfType<StatusStrip>().Single().Visible = true;
        form.Editor().Text = "x";
        Assert.Equal("UTF-16 LE", form.Status("_statusEncoding"));
    }

    [Fact]
    public void Register_file_associations_and_about()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start();
        // Registration asks for confirmation (Yes) and then reports (OK). Afterwards the .nstxt
        // key under HKCU Software\Classes names the program's class as its default value.
        TestEnv.Answer(() => form.ClickMenu("Help", "Register File Associations..."),
            TestEnv.Reply(DialogResult.Yes), TestEnv.Reply(DialogResult.OK));
        using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.nstxt"))
            Assert.Equal("NotepadSharp.nstxt", key.GetValue(""));

        var about = TestEnv.Answer(() => form.ClickMenu("Help", "About NotepadSharp"), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("Version 1.0.0", about[0]);
        Assert.Contains("Download new version", about[0]);
    }

    [Fact]
    public async Task Download_writes_the_body_and_faults_on_an_error_status()
    {
        // A random port in 20000–59999 lets each run bind its own prefix.
        int port = new Random().Next(20000, 60000);
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // The byte cast wraps every 256, giving a repeating pattern in which a shifted or cut copy
        // fails the comparison.
        byte[] body = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray();
        var serving = Task.Run(async () =>
        {
            // Exactly two requests are served: the good download and the missing one.
            for (int i = 0; i < 2; i++)
            {
                var context = await listener.GetContextAsync();
                if (context.Request.Url.AbsolutePath == "/setup.msi")
                    context.Response.OutputStream.Write(body, 0, body.Length);
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        });

        string target = Path.Combine(TestEnv.NewDir(), "setup.msi");
        await new NetworkHelper().DownloadFile($"http://127.0.0.1:{port}/setup.msi", target);
        Assert.Equal(body, File.ReadAllBytes(target));

        // The 404 reply must make DownloadFile throw, not leave a file behind silently.
        await Assert.ThrowsAnyAsync<Exception>(() =>
            new NetworkHelper().DownloadFile($"http://127.0.0.1:{port}/missing.msi", Path.Combine(TestEnv.NewDir(), "x")));
        // Awaiting the server task brings up any exception it raised.
        await serving;
    }
}
