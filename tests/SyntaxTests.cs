/*
 * Tests for how the editor picks its Scintilla lexer: from the file extension under Auto-Detect,
 * from a manual choice in View > Syntax Highlighting, or none when the option is off or the file
 * is over 10 MB. Item finds an entry of that submenu by its text so the tests can read its check
 * mark.
 */
using NotepadSharp.Core;
using ScintillaNET;

namespace NotepadSharp.Tests;

public class SyntaxTests
{
    private static readonly Color LightKeyword = Color.FromArgb(0, 0, 255);

    [Fact]
    public void Auto_detect_picks_the_language_by_extension()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start(TestEnv.NewFile("a.cs", "class A {}"));
        var editor = form.Editor();
        // A .cs file maps to the "cpp" lexer, and style 5 takes the light theme's keyword colour.
        Assert.Equal("cpp", editor.LexerName);
        Assert.Equal(LightKeyword.ToArgb(), editor.Styles[5].ForeColor.ToArgb());
        Assert.True(((ToolStripMenuItem)Item(form, "Auto-Detect")).Checked);

        // An unknown extension clears the lexer, and style 5 falls back to the default style's
        // colour.
        TestEnv.Answer(() => form.ClickMenu("File", "Open..."), TestEnv.Type(TestEnv.NewFile("b.unknown", "x")));
        Assert.Null(editor.LexerName);
        Assert.Equal(editor.Styles[Style.Default].ForeColor, editor.Styles[5].ForeColor);
    }

    [Fact]
    public void None_and_a_manual_choice_survive_opening_another_file()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start(TestEnv.NewFile("a.cs", "class A {}"));
        var editor = form.Editor();

        form.ClickMenu("View", "Syntax Highlighting", "None");
        Assert.Null(editor.LexerName);

        form.ClickMenu("View", "Syntax Highlighting", "Python");
        Assert.Equal("python", editor.LexerName);
        // A manual Python choice stays when a .json file opens. Picking Auto-Detect again re-runs
        // detection on the current file, which gives "json".
        TestEnv.Answer(() => form.ClickMenu("File", "Open..."), TestEnv.Type(TestEnv.NewFile("b.json", "{}")));
        Assert.Equal("python", editor.LexerName);
        Assert.True(((ToolStripMenuItem)Item(form, "Python")).Checked);

        form.ClickMenu("View", "Syntax Highlighting", "Auto-Detect");
        Assert.Equal("json", editor.LexerName);
    }

    [Fact]
    public void The_option_off_or_a_file_over_10_MB_gives_plain_text()
    {
        TestEnv.Settings(s => s with { SyntaxHighlighting = false });
        using (var form = TestEnv.Start(TestEnv.NewFile("a.cs", "class A {}")))
            Assert.Null(form.Editor().LexerName);

        TestEnv.Settings();
        var editor = new Scintilla();
        var file = new FileOperations(editor);
        // SparseFile always makes big.txt, so the path is switched to .cs and the file is moved
        // there. At 10 MB plus one byte, Open sets IsSyntaxDisabledForLargeFile. Passing that flag
        // gives no lexer, while passing false still detects "cpp" from the path.
        string big = Path.ChangeExtension(StartupTests.SparseFile(10 * 1024 * 1024 + 1), ".cs");
        File.Move(Path.ChangeExtension(big, ".txt"), big);
        file.Open(big);
        Assert.True(file.IsSyntaxDisabledForLargeFile);
        SyntaxManager.ApplyToEditor(editor, file.FilePath, file.IsSyntaxDisabledForLargeFile);
        Assert.Null(editor.LexerName);
        SyntaxManager.ApplyToEditor(editor, file.FilePath, false);
        Assert.Equal("cpp", editor.LexerName);
    }

    /// <summary>
    /// Yields null when the View menu's _mnuSyntaxHighlighting entry is not a ToolStripMenuItem.
    /// First throws when no entry has the text.
    /// </summary>
    private static ToolStripItem Item(Form form, string text) =>
        ((ToolStripMenuItem)form.MainMenuStrip.Items["_mnuView"]).DropDownItems["_mnuSyntaxHighlighting"] is ToolStripMenuItem menu
            ? menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text)
            : null;
}
