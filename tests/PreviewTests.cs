/*
 * These tests cover the Markdown preview window, which a .md path opens when the editor is started
 * without --edit. The rendered HTML is read back from the single TextBox in the form's control
 * tree. The WebView2 control is navigated directly to act as a link click. The tests cover
 * rendering options, reloading after changes on disk, link handling, the context menu's edit and
 * Save as HTML commands, and the resource files the page links to.
 */
using Microsoft.Web.WebView2.WinForms;
using NotepadSharp.Core;
using NotepadSharp.Forms;

namespace NotepadSharp.Tests;

public class PreviewTests
{
    /// <summary>
    /// One document holds a table, an emoji shortcode, inline math and a relative image link.
    /// </summary>
    private const string Markdown = "# Title\n\n| a | b |\n|---|---|\n| 1 | 2 |\n\n:smile: $x^2$\n\n![picture](pic.png)\n";

    private static string NewDocument(out string picture)
    {
        string path = TestEnv.NewFile("doc.md", Markdown);
        picture = Path.Combine(Path.GetDirectoryName(path), "pic.png");
        // Writes a four-byte pic.png beside the document so the relative link resolves. The embed
        // test later expects exactly these bytes in base64.
        File.WriteAllBytes(picture, [0x89, (byte)'P', (byte)'N', (byte)'G']);
        return path;
    }

    private static string Page(Form form) => form.Descendants().OfType<TextBox>().Single().Text;

    private static WebView2 View(Form form) => form.Descendants().OfType<WebView2>().Single();

    [Fact]
    public void Renders_tables_emoji_math_and_local_images_and_adds_the_file_to_recent_files()
    {
        TestEnv.Settings();
        string path = NewDocument(out string picture);
        using var form = TestEnv.Start(path);

        string page = Page(form);
        Assert.Contains("<th>a</th>", page);
        Assert.Contains("😄", page);
        // Math is wrapped in a span with \( \) delimiters, and the local image's src becomes an
        // absolute file URI.
        Assert.Contains("<span class=\"math\">\\(x^2\\)</span>", page);
        Assert.Contains("katex.min.css", page);
        Assert.Contains("markdown-light.css", page);
        Assert.Contains("highlight.min.js", page);
        Assert.Contains($"src=\"{new Uri(picture).AbsoluteUri}\"", page);
        // Opening a preview also puts the file at the top of the recent list.
        Assert.Equal(path, RecentFiles.GetFiles()[0]);

        TestEnv.Settings(s => s with { MathRendering = false });
        // Refresh renders again with the current settings. With MathRendering off, the page no
        // longer mentions katex and keeps $x^2$ as plain text.
        form.Field<ContextMenuStrip>("_contextMenu").Items["mnuRefresh"].PerformClick();
        Assert.DoesNotContain("katex", Page(form));
        Assert.Contains("$x^2$", Page(form));
    }

    [Fact]
    public void Re_renders_when_the_file_changes_on_disk()
    {
        TestEnv.Settings();
        string path = NewDocument(out _);
        using var form = TestEnv.Start(path);

        File.WriteAllText(path, "# Changed on disk");
        // The reload does not happen during the write, so the test polls until the new heading
        // appears.
        Assert.True(TestEnv.WaitFor(() => Page(form).Contains("Changed on disk")));
    }

    [Fact]
    public void Links_open_markdown_in_another_preview_and_ask_before_other_files()
    {
        TestEnv.Settings();
        string path = NewDocument(out string picture);
        string other = Path.Combine(Path.GetDirectoryName(path), "other.md");
        File.WriteAllText(other, "# Other");
        using var form = TestEnv.Start(path);

        // Navigating to another .md file opens it in a second preview window, while the first
        // keeps its own page.
        View(form).CoreWebView2.Navigate(new Uri(other).AbsoluteUri);
        var second = TestEnv.OpenForm<MarkdownPreviewForm>();
        Assert.Equal("other.md - NotepadSharp [Preview]", second.Text);
        Assert.Contains("<h1 id=\"other\">Other</h1>", Page(second));
        second.Close();

        Assert.Contains("Title", Page(form));
        // A link to any other file asks before opening it with its default application. No
        // declines.
        var asked = TestEnv.Answer(() => View(form).CoreWebView2.Navigate(new Uri(picture).AbsoluteUri), TestEnv.Reply(DialogResult.No));
        Assert.Contains($"Open \"{picture}\" with its default application?", asked[0]);
    }

    [Fact]
    public void Context_menu_edits_and_saves_as_html_with_copied_or_embedded_images()
    {
        // ToolsTests.WaitForLine later reads the line logged for the launch: program name, then
        // path.
        string log = ToolsTests.StubLog();
        TestEnv.Settings(s => s with { ExternalEditorPath = Path.Combine(ToolsTests.Stubs, "notepad.exe") });
        string path = NewDocument(out _);
        using var form = TestEnv.Start(path);
        var menu = form.Field<ContextMenuStrip>("_contextMenu");

        // A right-button mouse-up on the text box opens the context menu, and the test waits for
        // it to show.
        form.Descendants().OfType<TextBox>().Single().Call("OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
        Assert.True(TestEnv.WaitFor(() => menu.Visible));
        menu.Close();

        // Edit in NotepadSharp opens an editor window on the same Markdown text.
        menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Edit in NotepadSharp").PerformClick();
        using (var editor = TestEnv.OpenForm<EditorForm>())
            Assert.Equal(Markdown, editor.Editor().Text);
        menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Edit in External Editor").PerformClick();
        Assert.Equal("notepad.exe " + path, ToolsTests.WaitForLine(log));

        string embedded = Path.Combine(TestEnv.NewDir(), "embedded.htm");
        // Save as HTML asks for a path and then how to handle images. The third responder clicks
        // the chosen button. Embedding writes the picture's four bytes as "iVBORw==".
        TestEnv.Answer(() => menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Save as HTML").PerformClick(),
            TestEnv.Type(embedded), dialog => dialog.Find<Button>("Embed images inside the HTML (base64)").PerformClick());
        Assert.Contains("src=\"data:image/png;base64,iVBORw==\"", File.ReadAllText(embedded));

        string copied = Path.Combine(TestEnv.NewDir(), "copied.htm");
        // Copying keeps the relative src, copies pic.png next to the HTML file and still links the
        // stylesheet.
        TestEnv.Answer(() => menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Save as HTML").PerformClick(),
            TestEnv.Type(copied), dialog => dialog.Find<Button>("Copy images next to the HTML file").PerformClick());
        Assert.Contains("src=\"pic.png\"", File.ReadAllText(copied));
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(copied), "pic.png")));
        Assert.Contains("markdown-light.css", File.ReadAllText(copied));
    }

    [Fact]
    public void Extraction_yields_every_file_the_page_links()
    {
        // Every file the page links, including a KaTeX font, must be extracted and non-empty. The
        // file name is used as the failure message.
        string dir = ResourceExtractor.ExtractResources();
        foreach (string file in new[] { "markdown-light.css", "markdown-dark.css", "highlight-light.css", "highlight-dark.css",
                     "highlight.min.js", "katex.min.css", "katex.min.js", "katex-auto-render.min.js", "fonts/KaTeX_Main-Regular.woff2" })
            Assert.True(new FileInfo(Path.Combine(dir, file)).Length > 0, file);
    }
}
