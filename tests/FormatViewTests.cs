/*
 * These tests cover the Insert, Format and View menus of the editor window and its status bar.
 * Each test writes its settings, opens a temporary file, and clicks menu items or calls handlers
 * by name. It then checks the Scintilla control, the status bar texts, form properties, and what
 * SettingsManager.Current or FileMetadataStore now hold. Several settings are changed mid-test and
 * take effect on the next command without restarting the window. Dialogs are answered through
 * TestEnv.Answer, either by typing into them or by replying with a result.
 */
using NotepadSharp.Core;
using NotepadSharp.Forms;
using ScintillaNET;

namespace NotepadSharp.Tests;

public class FormatViewTests
{
    [Fact]
    public void Insert_image_embedded_from_url_or_from_a_path_as_markdown_or_html()
    {
        TestEnv.Settings(s => s with { ImageInsertAsHtml = false });
        // The --edit argument opens the Markdown file in the editor window instead of the preview
        // that PreviewTests gets without it.
        using var form = TestEnv.Start(TestEnv.NewFile("doc.md", ""), "--edit");
        // The first typed answer fills the URL prompt and the second the alt text. With
        // ImageInsertAsHtml off, the result is a Markdown image.
        TestEnv.Answer(() => form.ClickMenu("Insert", "Image", "From Internet..."),
            TestEnv.Type("http://127.0.0.1/a.png"), TestEnv.Type("logo"));
        Assert.Equal("![logo](http://127.0.0.1/a.png)", form.Editor().Text);

        // The setting is read at insert time, so flipping it makes the same command write an img
        // tag.
        TestEnv.Settings(s => s with { ImageInsertAsHtml = true });
        form.Editor().Text = "";
        TestEnv.Answer(() => form.ClickMenu("Insert", "Image", "From Internet..."),
            TestEnv.Type("http://127.0.0.1/a.png"), TestEnv.Type("logo"));
        Assert.Equal("<img src=\"http://127.0.0.1/a.png\" alt=\"logo\" />", form.Editor().Text);

        string picture = Path.Combine(TestEnv.NewDir(), "dot.png");
        File.WriteAllBytes(picture, [1, 2, 3]);
        form.Editor().Text = "";
        // A file path goes into src exactly as typed.
        TestEnv.Answer(() => form.ClickMenu("Insert", "Image", "From File Path..."), TestEnv.Type(picture), TestEnv.Type("dot"));
        Assert.Equal($"<img src=\"{picture}\" alt=\"dot\" />", form.Editor().Text);

        TestEnv.Settings(s => s with { ImageInsertAsHtml = false });
        form.Editor().Text = "";
        // Embed reads the file's bytes into a data URI. The bytes 1, 2, 3 encode as "AQID", and
        // since the content is not a real image, image/png can only come from the .png extension.
        TestEnv.Answer(() => form.ClickMenu("Insert", "Image", "Embed (Base64)..."), TestEnv.Type(picture), TestEnv.Type("dot"));
        Assert.Equal("![dot](data:image/png;base64,AQID)", form.Editor().Text);
    }

    [Fact]
    public void Word_wrap_font_and_tab_size_are_kept_in_settings()
    {
        TestEnv.Settings(s => s with { FontFamily = "DejaVu Sans Mono", FontSize = 14 });
        using var form = TestEnv.Start();
        var editor = form.Editor();
        // The font family is applied to Scintilla's default style, and the size shows in the
        // control's Font.
        Assert.Equal("DejaVu Sans Mono", editor.Styles[Style.Default].Font);
        Assert.Equal(14f, editor.Font.Size);

        form.ClickMenu("Format", "Word Wrap");
        Assert.Equal(WrapMode.Word, editor.WrapMode);
        Assert.True(SettingsManager.Current.WordWrap);

        form.ClickMenu("Format", "Tab Size", "2");
        Assert.Equal(2, editor.TabWidth);
        Assert.Equal(2, SettingsManager.Current.TabSize);

        // Accepting the font dialog unchanged must leave the editor on the family kept in
        // settings.
        TestEnv.Answer(() => form.ClickMenu("Format", "Font..."), TestEnv.Reply(DialogResult.OK));
        Assert.Equal(SettingsManager.Current.FontFamily, editor.Styles[Style.Default].Font);
    }

    [Fact]
    public void Format_document_indents_json_and_xml_and_leaves_bad_json()
    {
        TestEnv.Settings();
        using var json = TestEnv.Start(TestEnv.NewFile("a.json", "{\"a\":[1,2]}"));
        json.ClickMenu("Format", "Format Document");
        // Line endings are normalised before comparing, so the check holds whether the formatter
        // writes CRLF or LF. JSON gets two-space indentation.
        Assert.Equal("{\n  \"a\": [\n    1,\n    2\n  ]\n}", json.Editor().Text.Replace("\r\n", "\n"));

        // Incomplete JSON makes formatting fail with a message and leaves the text untouched.
        json.Editor().Text = "{\"a\":";
        var warned = TestEnv.Answer(() => json.ClickMenu("Format", "Format Document"), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("Failed to format document", warned[0]);
        Assert.Equal("{\"a\":", json.Editor().Text);

        using var xml = TestEnv.Start(TestEnv.NewFile("a.xml", "<?xml version=\"1.0\"?><r><c/></r>"));
        xml.ClickMenu("Format", "Format Document");
        // The XML declaration stays on its own line, and the empty element is written as "<c />".
        Assert.Equal("<?xml version=\"1.0\"?>\n<r>\n  <c />\n</r>", xml.Editor().Text.Replace("\r\n", "\n"));

        using var text = TestEnv.Start(TestEnv.NewFile("a.txt", "x"));
        // Any other file type is refused with a message.
        var refused = TestEnv.Answer(() => text.ClickMenu("Format", "Format Document"), TestEnv.Reply(DialogResult.OK));
        Assert.Contains("only available for JSON and XML", refused[0]);
    }

    [Fact]
    public void Zoom_changes_the_font_and_the_status_bar()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start(TestEnv.NewFile("a.txt", "ab\ncd"));
        var editor = form.Editor();
        float size = editor.Font.Size;

        // Each Zoom In adds 10 percent on the status bar and one point to the font, so two steps
        // give 120% and size + 2.
        form.ClickMenu("View", "Zoom In");
        form.ClickMenu("View", "Zoom In");
        Assert.Equal("120%", form.Status("_statusZoom"));
        Assert.Equal(size + 2, editor.Font.Size);
        form.ClickMenu("View", "Zoom Out");
        Assert.Equal("110%", form.Status("_statusZoom"));
        form.ClickMenu("View", "Restore Default Zoom");
        Assert.Equal("100%", form.Status("_statusZoom"));
        Assert.Equal(size, editor.Font.Size);

        editor.CurrentPosition = 4;
        Assert.Equal(("Ln 2", "Col 2", "Chars: 5"), (form.Status("_statusLine"), form.Status("_statusCol"), form.Status("_statusChars")));
        Assert.Equal(("UTF-8", "LF"), (form.Status("_statusEncoding"), form.Status("_statusLineEnding")));
    }

    [Fact]
    public void Status_bar_line_numbers_always_on_top_and_transparency()
    {
        // Opacity 80 is the level Semi-Transparent switches to. A second click returns the window
        // to fully opaque.
        TestEnv.Settings(s => s with { Opacity = 80 });
        using var form = TestEnv.Start();

        form.ClickMenu("View", "Status Bar");
        Assert.False(form.Controls.OfType<StatusStrip>().Single().Visible);
        Assert.False(SettingsManager.Current.ShowStatusBar);

        form.ClickMenu("View", "Line Numbers");
        // Hiding line numbers sets margin 0 to zero width.
        Assert.Equal(0, form.Editor().Margins[0].Width);
        Assert.False(SettingsManager.Current.ShowLineNumbers);

        form.ClickMenu("View", "Always on Top");
        Assert.True(form.TopMost);

        form.ClickMenu("View", "Semi-Transparent");
        Assert.Equal(0.8, form.Opacity, 2);
        form.ClickMenu("View", "Semi-Transparent");
        Assert.Equal(1.0, form.Opacity, 2);
    }

    [Fact]
    public void Custom_window_title_is_kept_for_the_file()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("a.txt", "x");
        using (var form = TestEnv.Start(path))
        {
            // The title is stored per file. It is read back after the window is disposed using an
            // upper-cased path, so the key ignores case, and a new window on the file shows it
            // again.
            TestEnv.Answer(() => form.ClickMenu("View", "Set Window Title..."), TestEnv.Type("My notes"));
            Assert.Equal("My notes", form.Text);
        }
        Assert.Equal("My notes", FileMetadataStore.GetWindowTitle(path.ToUpperInvariant()));
        using var again = TestEnv.Start(path);
        Assert.Equal("My notes", again.Text);
    }

    [Fact]
    public void Markdown_preview_opens_from_the_editor_for_markdown_only()
    {
        TestEnv.Settings();
        using var form = TestEnv.Start(TestEnv.NewFile("doc.md", "# Hi"), "--edit");
        // The Insert menu is offered for a Markdown file in the editor but not for plain text.
        Assert.True(form.MainMenuStrip.Items["_mnuInsert"].Available);

        form.ClickMenu("View", "Markdown Preview");
        var preview = TestEnv.OpenForm<MarkdownPreviewForm>();
        Assert.Equal("doc.md - NotepadSharp [Preview]", preview.Text);
        preview.Close();

        using var text = TestEnv.Start(TestEnv.NewFile("a.txt", "x"));
        Assert.False(text.MainMenuStrip.Items["_mnuInsert"].Available);
    }

    [Fact]
    public void Status_bar_reopens_or_saves_with_another_encoding_and_converts_line_endings()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("a.txt", "one\r\ntwo\r\n");
        using var form = TestEnv.Start(path);

        // Handlers are called by name with a new menu item as sender, and the encoding name is
        // read from its Tag. UTF-16 BE output starts with the FE FF mark and then big-endian
        // characters.
        form.Call("OnSaveWithEncoding", new ToolStripMenuItem { Tag = "utf-16be" }, EventArgs.Empty);
        Assert.Equal([0xFE, 0xFF, 0, (byte)'o'], File.ReadAllBytes(path).Take(4));
        Assert.Equal("UTF-16 BE", form.Status("_statusEncoding"));

        // Reopening with another encoding asks first. Yes reloads the file, and the status bar
        // follows.
        TestEnv.Answer(() => form.Call("OnReopenWithEncoding", new ToolStripMenuItem { Tag = "utf-8" }, EventArgs.Empty),
            TestEnv.Reply(DialogResult.Yes));
        Assert.Equal("UTF-8", form.Status("_statusEncoding"));

        // Converting to LF rewrites the CRLF text, and afterwards Enter inserts LF as well.
        form.Call("ConvertLineEndings", "LF");
        Assert.Equal("LF", form.Status("_statusLineEnding"));
        Assert.Equal("one\ntwo\n", form.Editor().Text);
        form.Editor().CurrentPosition = form.Editor().TextLength;
        form.Editor().Call("OnKeyPress", new KeyPressEventArgs('\r'));
        Assert.Equal("one\ntwo\n\n", form.Editor().Text);

        form.Editor().ReplaceSelection("\u00e9");
        // The ANSI save writes "é" as the single byte 0xE9.
        form.Call("OnSaveWithEncoding", new ToolStripMenuItem { Tag = "ansi" }, EventArgs.Empty);
        Assert.Equal((byte)0xE9, File.ReadAllBytes(path).Last());
    }
}
