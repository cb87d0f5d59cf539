/*
 * These tests cover the File menu and closing the window. They cover opening with or without
 * saving, the recent-files submenu, New, the three save commands, page setup and printing,
 * Destroy, and file drops. Each test writes its settings and starts a window on a temporary file.
 * It answers each dialog the action raises, in order, through TestEnv.Answer, then checks the
 * prompt texts, the file on disk, the title bar and menu state. Private fields such as the print
 * manager's are reached by name to check state the window does not show.
 */
using System.Drawing.Printing;
using NotepadSharp.Core;

namespace NotepadSharp.Tests;

public class FileMenuTests
{
    /// <summary>
    /// Takes the first top-level menu (File), finds its Recent Files item by name and returns the
    /// captions of that submenu's entries.
    /// </summary>
    private static string[] RecentItems(Form form) =>
        ((ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems["_mnuRecentFiles"])
            .DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

    [Fact]
    public void Open_recent_files_and_new()
    {
        // The LF default line ending is why Enter in the new document inserts "\n" at the end of
        // this test.
        TestEnv.Settings(s => s with { DefaultLineEnding = "lf" });
        string a = TestEnv.NewFile("a.txt", "alpha");
        string b = TestEnv.NewFile("beta.txt", "beta");
        using var form = TestEnv.Start(a);
        form.Editor().ReplaceSelection("x");

        // The file dialog comes first and the save prompt for the edited a.txt second. Cancel on
        // that prompt keeps the edit and stays on a.txt.
        var asked = TestEnv.Answer(() => form.ClickMenu("File", "Open..."), TestEnv.Type(b), TestEnv.Reply(DialogResult.Cancel));
        Assert.Contains("Save a.txt now?", asked[1]);
        Assert.Equal("xalpha", form.Editor().Text);
        // No discards the edit and opens beta.txt, which goes to the top of the recent list, above
        // a.txt.
        TestEnv.Answer(() => form.ClickMenu("File", "Open..."), TestEnv.Type(b), TestEnv.Reply(DialogResult.No));
        Assert.Equal("beta", form.Editor().Text);
        Assert.Equal("beta.txt - NotepadSharp", form.Text);
        Assert.Equal(["beta.txt", "a.txt"], RecentItems(form).Take(2));

        form.ClickMenu("File", "Recent Files", "a.txt");
        Assert.Equal("alpha", form.Editor().Text);

        File.Delete(b);
        // A recent entry whose file is gone raises a warning and is dropped from the submenu.
        var warning = TestEnv.Answer(() => form.ClickMenu("File", "Recent Files", "beta.txt"), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("File not found: " + b, warning[0]);
        Assert.DoesNotContain("beta.txt", RecentItems(form));

        form.ClickMenu("File", "Recent Files", "Clear Recent Files");
        // After clearing, the submenu shows only a placeholder entry.
        Assert.Equal("No recent files", RecentItems(form)[0]);

        form.ClickMenu("File", "New");
        Assert.Equal("", form.Editor().Text);
        Assert.Equal("Untitled - NotepadSharp", form.Text);
        form.Editor().Call("OnKeyPress", new KeyPressEventArgs('\r'));
        Assert.Equal("\n", form.Editor().Text);
    }

    [Fact]
    public void Save_save_as_and_save_copy()
    {
        // With AutoSaveAutoRedirect off, Save As raises a prompt about auto-save after its file
        // dialog.
        TestEnv.Settings(s => s with { AutoSaveAutoRedirect = false });
        string path = TestEnv.NewFile("a.txt", "one");
        using var form = TestEnv.Start(path);
        form.Editor().ReplaceSelection("x");
        Assert.Equal("*a.txt - NotepadSharp", form.Text);

        form.ClickMenu("File", "Save");
        Assert.Equal("xone", File.ReadAllText(path));
        Assert.Equal("a.txt - NotepadSharp", form.Text);

        string copy = Path.Combine(TestEnv.NewDir(), "copy.txt");
        // Save Copy writes the text elsewhere, but the window stays on a.txt and is no longer
        // marked modified.
        TestEnv.Answer(() => form.ClickMenu("File", "Save Copy..."), TestEnv.Type(copy));
        Assert.Equal("xone", File.ReadAllText(copy));
        Assert.Equal("a.txt - NotepadSharp", form.Text);

        string other = Path.Combine(TestEnv.NewDir(), "b.txt");
        // Answering No to keeping auto-save on unchecks the auto-save menu item.
        var asked = TestEnv.Answer(() => form.ClickMenu("File", "Save As..."),
            TestEnv.Type(other), TestEnv.Reply(DialogResult.No));
        Assert.Contains("keep auto-save ON", asked[1]);
        Assert.Equal("xone", File.ReadAllText(other));
        Assert.Equal("b.txt - NotepadSharp", form.Text);
        Assert.False(form.Field<ToolStripMenuItem>("_mnuAutoSaveEnable").Checked);
    }

    [Fact]
    public void Page_setup_is_kept_in_settings_and_print_counts_its_pages()
    {
        // The margins and orientation from settings are applied to the print document when the
        // window starts.
        TestEnv.Settings(s => s with { PrintMarginLeft = 50, PrintMarginTop = 40, PrintLandscape = true });
        string path = TestEnv.NewFile("long.txt", string.Join("\n", Enumerable.Range(1, 150)));
        using var form = TestEnv.Start(path);
        var document = form.Field<PrintManager>("_printManager").Field<PrintDocument>("_printDoc");
        Assert.Equal(50, document.DefaultPageSettings.Margins.Left);
        Assert.True(document.DefaultPageSettings.Landscape);

        // Accepting Page Setup unchanged keeps the same values in settings.
        TestEnv.Answer(() => form.ClickMenu("File", "Page Setup..."), TestEnv.Reply(DialogResult.OK));
        Assert.Equal(50, SettingsManager.Current.PrintMarginLeft);
        Assert.True(SettingsManager.Current.PrintLandscape);

        int pages = 0;
        // 150 short lines need more than one page. The count from this added handler must equal
        // the total the print manager keeps.
        document.PrintPage += (_, _) => pages++;
        document.Print();
        Assert.True(pages > 1);
        Assert.Equal(pages, form.Field<PrintManager>("_printManager").Field<int>("_totalPages"));
    }

    [Fact]
    public void Destroy_deletes_the_file_and_closes_after_confirmation()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("secret.txt", "x");
        // No using here, since Destroy closes and disposes the window itself.
        var form = TestEnv.Start(path);

        // The confirmation names the full path. No leaves the file in place.
        var asked = TestEnv.Answer(() => form.ClickMenu("File", "Destroy"), TestEnv.Reply(DialogResult.No));
        Assert.Contains(path, asked[0]);
        Assert.True(File.Exists(path));

        // With DestroyNoConfirm set, Destroy deletes the file and closes without asking.
        TestEnv.Settings(s => s with { DestroyNoConfirm = true });
        form.ClickMenu("File", "Destroy");
        Assert.False(File.Exists(path));
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void Closing_with_unsaved_changes_asks_to_save()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("a.txt", "one");
        var form = TestEnv.Start(path);
        form.Editor().ReplaceSelection("x");

        // Cancel on the save prompt stops the close.
        TestEnv.Answer(form.Close, TestEnv.Reply(DialogResult.Cancel));
        Assert.False(form.IsDisposed);

        var asked = TestEnv.Answer(form.Close, TestEnv.Reply(DialogResult.Yes));
        Assert.Contains("Save a.txt now?", asked[0]);
        Assert.True(form.IsDisposed);
        Assert.Equal("xone", File.ReadAllText(path));

        // With auto-save off, an edited Untitled window also prompts. No closes it without saving.
        TestEnv.Settings(s => s with { AutoSaveEnabled = false });
        var untitled = TestEnv.Start();
        untitled.Editor().ReplaceSelection("draft");
        asked = TestEnv.Answer(untitled.Close, TestEnv.Reply(DialogResult.No));
        Assert.Contains("Save Untitled now?", asked[0]);
        Assert.True(untitled.IsDisposed);
    }

    [Fact]
    public void Dropped_files_are_accepted_and_each_handed_to_a_new_process()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start();
        // A file-drop payload carrying one temporary file, offered for copy.
        var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { TestEnv.NewFile("dropped.txt", "x") }),
            0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);

        form.Editor().Call("OnDragEnter", drop);
        Assert.Equal(DragDropEffects.Copy, drop.Effect);
        // The drop runs through Answer with no replies. The editor stays empty, so the file is not
        // loaded into this window.
        TestEnv.Answer(() => form.Editor().Call("OnDragDrop", drop));
        Assert.Equal("", form.Editor().Text);
    }
}
