/*
 * These tests drive the editor's Edit menu end to end. Each test writes its settings, starts an
 * editor window on a temporary file, clicks menu items by caption and checks the Scintilla text,
 * selection and clipboard. The second class opens the Find, Replace or Go To Line dialog from the
 * menu and fetches it as an open form. It then works that dialog through its buttons and check
 * boxes, and checks that the menu's Find Next and Find Previous follow the dialog's options.
 * Message boxes are answered through TestEnv.Answer, and the test checks the text each one showed,
 * in order.
 */
using NotepadSharp.Forms;

namespace NotepadSharp.Tests;

public class EditMenuTests
{
    [Fact]
    public void Undo_redo_clipboard_delete_and_select_all()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start(TestEnv.NewFile("a.txt", "hello world"));
        var editor = form.Editor();

        // The caret sits after "hello". Each ReplaceSelection is undone as its own step, so one
        // Undo removes only the "!".
        editor.CurrentPosition = 5;
        editor.ReplaceSelection(",");
        editor.ReplaceSelection("!");
        form.ClickMenu("Edit", "Undo");
        Assert.Equal("hello, world", editor.Text);
        form.ClickMenu("Edit", "Redo");
        Assert.Equal("hello,! world", editor.Text);

        form.ClickMenu("Edit", "Select All");
        Assert.Equal("hello,! world", editor.SelectedText);
        // Cut empties the editor and leaves the whole text on the clipboard, so two Pastes give it
        // twice in a row.
        form.ClickMenu("Edit", "Cut");
        Assert.Equal("", editor.Text);
        form.ClickMenu("Edit", "Paste");
        form.ClickMenu("Edit", "Paste");
        Assert.Equal("hello,! worldhello,! world", editor.Text);

        // Scintilla's SetSelection takes the caret first and the anchor second, so (5, 0) selects
        // "hello" with the caret at its end.
        editor.SetSelection(5, 0);
        form.ClickMenu("Edit", "Copy");
        // The first Delete removes the selection. The second, with nothing selected, removes the
        // one character after the caret, the comma. Neither changes the clipboard, which still
        // holds "hello".
        form.ClickMenu("Edit", "Delete");
        Assert.Equal(",! worldhello,! world", editor.Text);
        form.ClickMenu("Edit", "Delete");
        Assert.Equal("! worldhello,! world", editor.Text);
        Assert.Equal("hello", Clipboard.GetText());

        // Copy All copies the whole text without selecting it. Paste All then replaces the whole
        // text with the clipboard.
        form.ClickMenu("Edit", "Copy All");
        Assert.Equal("! worldhello,! world", Clipboard.GetText());
        Clipboard.SetText("replaced");
        form.ClickMenu("Edit", "Paste All");
        Assert.Equal("replaced", editor.Text);
        // The edits are unsaved, so closing raises the save prompt. Answering No closes without
        // writing.
        var asked = TestEnv.Answer(form.Close, TestEnv.Reply(DialogResult.No));
        Assert.Contains("Save a.txt now?", asked[0]);
    }

    [Fact]
    public void Time_date_and_case_of_the_selection()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start(TestEnv.NewFile("a.txt", "Mixed Case"));
        var editor = form.Editor();

        // (5, 0) selects "Mixed", so only that word changes case.
        editor.SetSelection(5, 0);
        form.ClickMenu("Edit", "Upper Case Selection");
        Assert.Equal("MIXED Case", editor.Text);
        form.ClickMenu("Edit", "Select All");
        form.ClickMenu("Edit", "Lower Case Selection");
        Assert.Equal("mixed case", editor.Text);

        editor.CurrentPosition = 0;
        // The time is taken both before and after the click, so the check still passes if the
        // minute turns over during it. The pattern accepts any AM/PM text because "tt" depends on
        // the culture.
        string before = DateTime.Now.ToString("h:mm tt M/d/yyyy");
        form.ClickMenu("Edit", "Time/Date");
        Assert.Matches(@"^\d{1,2}:\d{2} \S+ \d{1,2}/\d{1,2}/\d{4}mixed case$", editor.Text);
        Assert.True(editor.Text.StartsWith(before) || editor.Text.StartsWith(DateTime.Now.ToString("h:mm tt M/d/yyyy")));
    }
}

public class FindReplaceTests
{
    /// <summary>
    /// The form is returned undisposed; each caller takes ownership of it with a using declaration.
    /// </summary>
    private static (Form Form, FindReplaceDialog Dialog) Open(string text, string menu)
    {
        TestEnv.Settings();
        var form = TestEnv.Start(TestEnv.NewFile("find.txt", text));
        form.ClickMenu("Edit", menu);
        return (form, TestEnv.OpenForm<FindReplaceDialog>());
    }

    private static void Check(Form dialog, string option, bool value) => dialog.Find<CheckBox>(option).Checked = value;

    [Fact]
    public void Find_next_and_previous_with_match_case_whole_word_and_wrap()
    {
        // Ignoring case, "cat" occurs at 0, 4, 11 (inside "concat") and 15.
        var (form, dialog) = Open("cat Cat concat cat", "Find...");
        using var _ = form;
        var editor = form.Editor();
        dialog.SetSearchTerm("cat");

        form.ClickMenu("Edit", "Find Next");
        Assert.Equal((0, 3), (editor.SelectionStart, editor.SelectionEnd));
        dialog.Find<Button>("Find Next").PerformClick();
        Assert.Equal(4, editor.SelectionStart);

        Check(dialog, "Match case", true);
        Check(dialog, "Whole word", true);
        // With Match case and Whole word on, searching on from 4 skips "Cat" and the match inside
        // "concat" and lands on 15.
        form.ClickMenu("Edit", "Find Next");
        Assert.Equal(15, editor.SelectionStart);
        form.ClickMenu("Edit", "Find Previous");
        Assert.Equal(0, editor.SelectionStart);

        // Nothing comes before the first match, so Wrap around sends the search back to the last
        // one.
        form.ClickMenu("Edit", "Find Previous");
        Assert.Equal(15, editor.SelectionStart);

        Check(dialog, "Wrap around", false);
        // With wrapping off there is no match after 15, so a message box says so and the selection
        // stays put.
        var notFound = TestEnv.Answer(() => form.ClickMenu("Edit", "Find Next"), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("Cannot find \"cat\"", notFound[0]);
        Assert.Equal(15, editor.SelectionStart);
        dialog.Close();
    }

    [Fact]
    public void Replace_and_replace_all()
    {
        var (form, dialog) = Open("one two one two one", "Replace...");
        using var _ = form;
        var editor = form.Editor();
        dialog.SetSearchTerm("one");
        // The search box already holds "one", so the first empty text box is the replacement
        // field.
        dialog.Descendants().OfType<TextBox>().First(t => t.Text == "").Text = "1";

        // The first Replace only selects the next match. The second replaces that selected match
        // and then selects the next one, at 6 in the shortened text.
        dialog.Find<Button>("Replace").PerformClick();
        Assert.Equal((0, 3), (editor.SelectionStart, editor.SelectionEnd));
        dialog.Find<Button>("Replace").PerformClick();
        Assert.Equal("1 two one two one", editor.Text);
        Assert.Equal(6, editor.SelectionStart);

        // Replace All replaces the two remaining matches and reports the count. One Undo then
        // reverts all of them together.
        var told = TestEnv.Answer(() => dialog.Find<Button>("Replace All").PerformClick(), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("Replaced 2 occurrence(s)", told[0]);
        Assert.Equal("1 two 1 two 1", editor.Text);
        form.ClickMenu("Edit", "Undo");
        Assert.Equal("1 two one two one", editor.Text);
    }

    [Fact]
    public void Go_to_line_and_a_line_out_of_range()
    {
        var (form, dialog) = Open("a\nb\nc", "Go To Line...");
        using var _ = form;
        var lineBox = dialog.Descendants().OfType<TextBox>().Single(t => t.Visible);

        lineBox.Text = "3";
        dialog.Find<Button>("Go").PerformClick();
        Assert.Equal(4, form.Editor().CurrentPosition);
        Assert.Equal("Ln 3", form.Status("_statusLine"));

        lineBox.Text = "4";
        var told = TestEnv.Answer(() => dialog.Find<Button>("Go").PerformClick(), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("between 1 and 3", told[0]);
        Assert.Equal(4, form.Editor().CurrentPosition);
    }
}
