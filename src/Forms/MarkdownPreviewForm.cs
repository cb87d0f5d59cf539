/*
 * Renders one markdown file as HTML in an embedded WebView2 browser and re-renders it when the
 * file changes on disk. The markdown is converted by Markdig, then local image sources are
 * rewritten, the body is wrapped in a page that links stylesheets and scripts from an extracted
 * resource folder, and the page is written to a per-window temp file that the browser navigates
 * to. File change events restart a short timer, and each tick saves the scroll offset, renders
 * again and restores the offset once navigation completes. Every navigation other than to the temp
 * file is cancelled and sent to the browser, a new preview window or the default application. Save
 * as HTML reuses the same render steps but writes to a chosen path and either copies or embeds
 * local images.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using Markdig;
using Microsoft.Web.WebView2.Core;
using NotepadSharp.Core;

namespace NotepadSharp.Forms;

internal class MarkdownPreviewForm : Form
{
    /// <summary>
    /// Source markdown path, required at construction. Relative image paths, link targets, the
    /// watcher folder and the window title are all derived from it.
    /// </summary>
    private readonly string _filePath;
    private FileSystemWatcher? _watcher;
    /// <summary>
    /// Each change event restarts this timer, so a burst of writes leads to one refresh 300 ms
    /// after the last write.
    /// </summary>
    private readonly System.Windows.Forms.Timer _debounceTimer;
    /// <summary>
    /// Stays empty until OnFormLoad fills it. WrapHtml builds the file URIs for every stylesheet
    /// and script under this folder.
    /// </summary>
    private string _resourceDir = "";
    /// <summary>
    /// Every render overwrites this same file. It is the one navigation target that
    /// OnNavigationStarting lets through, and it is deleted when the form closes.
    /// </summary>
    private string _htmlFilePath = "";
    /// <summary>
    /// Scroll offset read from the page before a refresh. The flag below tells
    /// OnNavigationCompleted to apply it to the next page load.
    /// </summary>
    private double _savedScrollTop;
    private bool _restoreScrollAfterNav;

    private System.ComponentModel.IContainer? components;
    private Microsoft.Web.WebView2.WinForms.WebView2 _webView;
    private ContextMenuStrip _contextMenu;
    private ToolStripMenuItem _mnuEditInNotepadSharp;
    private ToolStripMenuItem _mnuEditInExternal;
    private ToolStripMenuItem _mnuCopy;
    private ToolStripMenuItem _mnuSelectAll;
    private ToolStripSeparator _ctxSep1;
    private ToolStripSeparator _ctxSep2;
    private ToolStripMenuItem _mnuPrint;
    private ToolStripMenuItem mnuRefresh;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem mnuSaveHTML;

    public MarkdownPreviewForm(StartupOptions options)
    {
        _filePath = options.FilePath ?? throw new ArgumentException("FilePath is required for markdown preview.");
        // The GUID in "N" format is 32 hex digits without hyphens, so each window gets its own
        // temp file, even when two windows preview the same markdown file.
        _htmlFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".htm");

        InitializeComponent();
        Text = Path.GetFileName(_filePath) + " - NotepadSharp [Preview]";
        MinimumSize = new Size(400, 300);
        // This runs after InitializeComponent, so the saved size and position replace the 900x650
        // CenterScreen defaults set there.
        RestoreWindowGeometry();

        _debounceTimer = new System.Windows.Forms.Timer();
        _debounceTimer.Interval = 300;
        _debounceTimer.Tick += OnDebounceTimerTick;

        // The work that needs the browser is deferred to Load because WebView2 initializes
        // asynchronously.
        Load += OnFormLoad;
    }

    private async void OnFormLoad(object? sender, EventArgs e)
    {
        // Extraction has to finish before the first render, because WrapHtml links files under
        // this folder.
        _resourceDir = ResourceExtractor.ExtractResources();

        // Initialize WebView2
        try
        {
            // CoreWebView2 stays null until this completes. That is why the refresh and menu
            // handlers check it before using it.
            await _webView.EnsureCoreWebView2Async();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            MessageBox.Show(this,
                "WebView2 Runtime is not installed. Download from:\nhttps://developer.microsoft.com/microsoft-edge/webview2/",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            try
            {
                // If the browser cannot start, the same executable is launched again with the file
                // and "--edit", and this preview closes. A failure to launch is ignored.
                Process.Start(new ProcessStartInfo(Application.ExecutablePath, $"\"{_filePath}\" --edit") { UseShellExecute = true });
            }
            catch { /* ignore */ }
            Close();
            return;
        }

        // The handlers are attached before the first LoadAndRender, so even the first navigation
        // passes through OnNavigationStarting. It is allowed there because it targets the temp
        // file.
        _webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
        _webView.CoreWebView2.ContextMenuRequested += OnWebViewContextMenuRequested;
        _webView.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
        _webView.CoreWebView2.NavigationStarting += OnNavigationStarting;

        // Render and load
        LoadAndRender();
        // The watcher is created only after the first render has been requested.
        SetupFileWatcher();

        // Track in recent files
        RecentFiles.Add(_filePath);
    }

    // ---- Render pipeline ----

    private string GenerateHtml(string markdownContent, string resourceDir, bool isDark)
    {
        string htmlBody = RenderMarkdownBody(markdownContent);

        // Rewrite local image paths to absolute file URIs
        string sourceDir = Path.GetDirectoryName(Path.GetFullPath(_filePath)) ?? "";
        // The page is loaded from the temp folder, so a relative src would resolve there.
        // Rewriting it to an absolute file URI keeps it pointing beside the source file.
        htmlBody = ProcessImages(htmlBody, sourceDir, ImageMode.AbsoluteUri, destDir: null);

        // Wrap in full HTML document with styles and JS
        string fullHtml = WrapHtml(htmlBody, resourceDir, isDark);
        // The same temp path is overwritten and returned on every call, so LoadAndRender always
        // navigates to one URI.
        File.WriteAllText(_htmlFilePath, fullHtml, System.Text.Encoding.UTF8);
        return _htmlFilePath;
    }

    private static string RenderMarkdownBody(string markdownContent)
    {
        // The setting is read on every render, so a change takes effect at the next refresh.
        // WrapHtml reads it again to decide whether to include the KaTeX files.
        bool mathEnabled = SettingsManager.Current.MathRendering;

        var pipelineBuilder = new MarkdownPipelineBuilder()
            .UseAdvancedExtensions()
            .UseEmojiAndSmiley();

        if (mathEnabled)
        {
            pipelineBuilder.UseMathematics();
        }
        else
        {
            // UseAdvancedExtensions adds Mathematics by default; remove it when disabled
            pipelineBuilder.Extensions.RemoveAll(e => e is Markdig.Extensions.Mathematics.MathExtension);
        }

        var pipeline = pipelineBuilder.Build();
        // A new pipeline is built on each call, then applied to the whole document.
        return Markdown.ToHtml(markdownContent, pipeline);
    }

    private enum ImageMode { AbsoluteUri, CopyReferenced, EmbedBase64 }

    /// <summary>
    /// Rewrites &lt;img src&gt; URLs in the rendered HTML.
    /// <para>
    /// <see cref="ImageMode.AbsoluteUri"/>: replaces relative paths with absolute <c>file://</c> URIs via
    /// <see cref="Uri.AbsoluteUri"/>.
    /// </para>
    /// <para>
    /// <see cref="ImageMode.CopyReferenced"/>: copies referenced files into <paramref name="destDir"/>,
    /// preserving relative paths, and leaves the HTML unchanged.
    /// </para>
    /// <para>
    /// <see cref="ImageMode.EmbedBase64"/>: inlines each referenced image as a base64 data URI.
    /// </para>
    /// </summary>
    private string ProcessImages(string htmlBody, string sourceDir, ImageMode mode, string? destDir)
    {
        // The lambda runs once per matched img tag. It returns the tag unchanged when the src is
        // external, when the path cannot be resolved, or when the file does not exist.
        return Regex.Replace(htmlBody, ImgTagPattern, match =>
        {
            string src = match.Groups[1].Value;
            if (IsExternalImageSrc(src))
                return match.Value;

            // Percent-escapes are decoded before the path is built, so "my%20pic.png" becomes "my
            // pic.png".
            string decoded = Uri.UnescapeDataString(src);
            string absPath;
            try
            {
                // GetFullPath collapses ".." segments. A path containing invalid characters
                // throws, and that tag is left as it is.
                absPath = Path.GetFullPath(Path.Combine(sourceDir, decoded));
            }
            catch
            {
                return match.Value;
            }
            if (!File.Exists(absPath))
                return match.Value;

            switch (mode)
            {
                case ImageMode.AbsoluteUri:
                    // AbsoluteUri re-encodes the path, so a space becomes %20 inside the file URI.
                    return ReplaceSrc(match, new Uri(absPath).AbsoluteUri);

                case ImageMode.EmbedBase64:
                    // The whole file is read into memory. Base64 grows the data by a third: a
                    // 3,000-byte image becomes 4,000 characters.
                    byte[] bytes = File.ReadAllBytes(absPath);
                    string mime = GetImageMimeType(absPath);
                    string dataUri = "data:" + mime + ";base64," + Convert.ToBase64String(bytes);
                    return ReplaceSrc(match, dataUri);

                case ImageMode.CopyReferenced:
                    // When destDir is null nothing is copied, and the tag is still returned
                    // unchanged.
                    if (destDir != null)
                    {
                        // The copy mirrors the decoded relative path under destDir, so "img/a.png"
                        // lands in destDir\img\a.png.
                        string destAbs = Path.GetFullPath(Path.Combine(destDir, decoded));
                        // When the HTML is saved in the source folder, both paths are equal and
                        // the copy is skipped, because File.Copy onto the same file throws.
                        if (!string.Equals(absPath, destAbs, StringComparison.OrdinalIgnoreCase))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(destAbs)!);
                            File.Copy(absPath, destAbs, overwrite: true);
                        }
                    }
                    // The src stays relative, so it resolves against the saved HTML's folder,
                    // where the copy was placed.
                    return match.Value;

                default:
                    return match.Value;
            }
        }, RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Checks whether the rendered body contains any <c>&lt;img&gt;</c> elements with a local
    /// (relative or non-URI-scheme) source path that resolves to an existing file under
    /// <paramref name="sourceDir"/>.
    /// </summary>
    private bool HasLocalImages(string htmlBody, string sourceDir)
    {
        // This uses the same external-source, path and existence tests as ProcessImages, so the
        // image prompt appears only when at least one tag would actually be processed.
        return Regex.Matches(htmlBody, ImgTagPattern, RegexOptions.IgnoreCase)
            .Cast<Match>()
            .Select(m => m.Groups[1].Value)
            .Any(src =>
            {
                if (IsExternalImageSrc(src)) return false;
                try
                {
                    return File.Exists(Path.GetFullPath(Path.Combine(sourceDir, Uri.UnescapeDataString(src))));
                }
                catch
                {
                    return false;
                }
            });
    }

    /// <summary>
    /// Replaces the value of the <c>src</c> attribute captured by <paramref name="match"/>
    /// while preserving the remainder of the matched tag.
    /// </summary>
    private static string ReplaceSrc(Match match, string newSrc)
    {
        Group g = match.Groups[1];
        // The group index is absolute in the input, so it is made relative to the match. Example:
        // match at 100 and group at 110 with length 5 give relPos 10, so the result is chars 0 to
        // 9, then newSrc, then everything from char 15.
        int relPos = g.Index - match.Index;
        return match.Value[..relPos] + newSrc + match.Value[(relPos + g.Length)..];
    }

    /// <summary>
    /// Returns true for external, non-local, or URI-scheme image references that should
    /// be left unchanged.
    /// </summary>
    private static bool IsExternalImageSrc(string? src)
    {
        // An empty or whitespace src counts as external, so the tag is never touched.
        if (string.IsNullOrWhiteSpace(src)) return true;
        if (src.StartsWith("//")) return true;           // protocol-relative
        // On Windows this is also true for paths that start with a slash or backslash, so those
        // are left alone as well.
        if (Path.IsPathRooted(src)) return true;          // absolute Windows path
        return src.StartsWith("data:",  StringComparison.OrdinalIgnoreCase)
            || src.StartsWith("http:",  StringComparison.OrdinalIgnoreCase)
            || src.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
            || src.StartsWith("file:",  StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Group 1 captures a double-quoted src value. A single-quoted or unquoted src does not match,
    /// so that tag passes through every mode unchanged.
    /// </summary>
    private const string ImgTagPattern = @"<img\b[^>]*?\bsrc\s*=\s*""([^""]*)""[^>]*>";

    private static string GetImageMimeType(string path)
    {
        // The extension is lower-cased first. An unknown extension falls back to
        // application/octet-stream.
        return Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".png"  => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".gif"  => "image/gif",
            ".svg"  => "image/svg+xml",
            ".webp" => "image/webp",
            ".bmp"  => "image/bmp",
            ".ico"  => "image/x-icon",
            ".avif" => "image/avif",
            _       => "application/octet-stream"
        };
    }

    /// <summary>
    /// Shared by the preview and Save as HTML. Either way the page links its stylesheets and
    /// scripts by absolute file URIs into resourceDir.
    /// </summary>
    private static string WrapHtml(string htmlBody, string resourceDir, bool isDark)
    {
        // Build file URIs via Path.Combine + Uri.
        string ToFileUri(string fileName) => new Uri(Path.Combine(resourceDir, fileName)).AbsoluteUri;

        // The light or dark stylesheet pair is picked when the page is rendered, not updated live.
        string mdCss = isDark ? "markdown-dark.css" : "markdown-light.css";
        string hlCss = isDark ? "highlight-dark.css" : "highlight-light.css";
        bool mathEnabled = SettingsManager.Current.MathRendering;

        string katexCssTag = mathEnabled
            ? "<link rel=\"stylesheet\" href=\"" + ToFileUri("katex.min.css") + "\">"
            : "";

        // The $$ raw string keeps single braces literal for the JavaScript object, and {{ }} marks
        // interpolation. The \\[ and \\( inside the JS strings reach KaTeX as \[ and \(
        // delimiters. throwOnError false keeps one bad expression from stopping the rest.
        string katexScript = mathEnabled
            ? $$"""
                  <script src="{{ToFileUri("katex.min.js")}}"></script>
                  <script src="{{ToFileUri("katex-auto-render.min.js")}}"></script>
                  <script>
                    renderMathInElement(document.body, {
                      delimiters: [
                        {left: "\\[", right: "\\]", display: true},
                        {left: "\\(", right: "\\)", display: false}
                      ],
                      throwOnError: false
                    });
                  </script>
                """
            : "";

        // The scripts come after the body content, so highlightAll and renderMathInElement find
        // the rendered elements when they run.
        return $"""
            <!DOCTYPE html>
            <html>
            <head>
              <meta charset="utf-8">
              <link rel="stylesheet" href="{ToFileUri(mdCss)}">
              <link rel="stylesheet" href="{ToFileUri(hlCss)}">
              {katexCssTag}
            </head>
            <body>
              {htmlBody}
              <script src="{ToFileUri("highlight.min.js")}"></script>
              <script>hljs.highlightAll();</script>
              {katexScript}
            </body>
            </html>
            """;
    }

    // ---- Render on load ----

    private void LoadAndRender()
    {
        // Only IOException is caught. The previously shown page stays in place until the next
        // change event or a manual refresh.
        try
        {
            string content = File.ReadAllText(_filePath, System.Text.Encoding.UTF8);
            var htmlPath = GenerateHtml(content, _resourceDir, ThemeManager.IsDarkMode);
            // The URI is the same each time, but the file behind it has been rewritten, so
            // navigating loads the new content.
            _webView.CoreWebView2.Navigate(new Uri(htmlPath).AbsoluteUri);
        }
        catch (IOException)
        {
            // File temporarily locked, ignore silently
        }
    }

    // ---- Scroll-preserving refresh ----

    private async void RefreshWithScrollPreservation()
    {
        // This guards a refresh that arrives before the browser has finished initializing.
        if (_webView.CoreWebView2 == null) return;

        try
        {
            // Capture current scroll position
            string scrollJs = "document.documentElement.scrollTop";
            // ExecuteScriptAsync returns the value JSON-encoded, such as "1234.5". Parsing with
            // the invariant culture reads the dot correctly in any locale. If parsing fails, the
            // previous saved value is kept.
            string result = await _webView.CoreWebView2.ExecuteScriptAsync(scrollJs);
            if (double.TryParse(result, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                _savedScrollTop = value;
            }
        }
        catch
        {
            _savedScrollTop = 0;
        }

        // The flag is set before navigation starts and consumed by OnNavigationCompleted.
        _restoreScrollAfterNav = true;
        LoadAndRender();
    }

    private async void OnNavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // An offset of 0 is already where a fresh page starts, so nothing is run for it.
        if (_restoreScrollAfterNav && _savedScrollTop > 0)
        {
            _restoreScrollAfterNav = false;
            try
            {
                // The invariant culture writes "1234.5" rather than "1234,5", which JavaScript
                // would not read as one number.
                string js = $"document.documentElement.scrollTop = {_savedScrollTop.ToString(CultureInfo.InvariantCulture)}";
                await _webView.CoreWebView2.ExecuteScriptAsync(js);
            }
            catch { /* ignore */ }
        }
    }

    // ---- File watcher ----

    private void SetupFileWatcher()
    {
        string? dir = Path.GetDirectoryName(_filePath);
        // GetDirectoryName returns null for a root path, and then no watcher is created.
        if (dir == null) return;

        // The filter is the file name and only last-write changes are watched, so other files in
        // the folder are ignored.
        _watcher = new FileSystemWatcher(dir)
        {
            Filter = Path.GetFileName(_filePath),
            NotifyFilter = NotifyFilters.LastWrite
        };
        _watcher.Changed += OnFileChanged;
        // The setting is read once here. With auto-refresh off the watcher raises no events, but
        // the Refresh menu item still works.
        _watcher.EnableRaisingEvents = SettingsManager.Current.AutoRefreshPreview;
    }

    private void OnFileChanged(object sender, FileSystemEventArgs e)
    {
        // Watcher events arrive on a worker thread. BeginInvoke moves the restart onto the UI
        // thread, where this Forms timer runs.
        BeginInvoke(() =>
        {
            // Stop followed by Start resets the countdown. Writes at 0, 100 and 200 ms produce a
            // single tick at 500 ms.
            _debounceTimer.Stop();
            _debounceTimer.Start();
        });
    }

    private void OnDebounceTimerTick(object? sender, EventArgs e)
    {
        // The timer is stopped so each burst of changes refreshes only once.
        _debounceTimer.Stop();
        RefreshWithScrollPreservation();
    }

    // ---- Navigation and link handling ----

    private void OnNavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
    {
        string targetUri = e.Uri;
        // The temp file's URI is compared case-insensitively with the target, and only an exact
        // match loads inside the browser.
        string htmlFileUri = new Uri(_htmlFilePath).AbsoluteUri;

        // Allow our own temp HTML file to load
        if (string.Equals(targetUri, htmlFileUri, StringComparison.OrdinalIgnoreCase))
            return;

        // Cancel the navigation and handle it ourselves
        e.Cancel = true;

        // External web links open in the default browser
        if (targetUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            || targetUri.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
            || targetUri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
        {
            try
            {
                // The shell opens the link with its registered handler, such as the default
                // browser or mail client.
                Process.Start(new ProcessStartInfo(targetUri) { UseShellExecute = true });
            }
            catch { /* ignore */ }
            return;
        }

        // Map temp HTML file URI → source file path, handling link clicks inside the document
        string? sourcePath = ResolveSourcePath(targetUri);
        // A target that does not resolve to an existing file is cancelled without any message.
        if (sourcePath == null) return;

        if (IsMarkdownFile(sourcePath))
        {
            // Open another preview window for the markdown file
            var opts = new StartupOptions(sourcePath, null, null, false, false);
            // A separate preview window opens for the linked file, and this one stays open.
            new MarkdownPreviewForm(opts).Show();
        }
        else
        {
            // Open images and other files with their default external application once the user confirms
            var answer = MessageBox.Show(this,
                $"Open \"{sourcePath}\" with its default application?",
                Strings.AppTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            // The dialog's default button is No, so pressing Enter does not open anything.
            if (answer != DialogResult.Yes) return;

            try
            {
                Process.Start(new ProcessStartInfo(sourcePath) { UseShellExecute = true });
            }
            catch { /* ignore */ }
        }
    }

    /// <summary>
    /// Translates a navigated URI (file:// URI from a click on a relative link) back to an
    /// absolute path for the source markdown file being previewed.
    /// Images are rewritten to absolute file:// URIs by <see cref="ProcessImages"/>, so they load
    /// without going through this function.
    /// </summary>
    private string? ResolveSourcePath(string navigatedUri)
    {
        // Only absolute file URIs are mapped. Any other target returns null.
        if (!Uri.TryCreate(navigatedUri, UriKind.Absolute, out var uri) || !uri.IsFile)
            return null;

        string localPath = uri.LocalPath;

        // Compute the temp-directory-relative path and re-root it at the source file's folder
        string tempDir      = Path.GetDirectoryName(_htmlFilePath)!;
        string sourceFolder = Path.GetDirectoryName(_filePath)!;

        // A relative link such as "sub/b.md" resolves against the temp page to tempDir\sub\b.md.
        // The part after tempDir is re-rooted to give sourceFolder\sub\b.md.
        if (localPath.StartsWith(tempDir, StringComparison.OrdinalIgnoreCase))
        {
            string relativePart = Path.GetRelativePath(tempDir, localPath);
            string resolved     = Path.GetFullPath(Path.Combine(sourceFolder, relativePart));
            if (File.Exists(resolved)) return resolved;
        }

        // Fallback: filename-only resolution next to the source file
        string fileName = Path.GetFileName(localPath);
        // This fallback keeps only the file name, so "x/y/c.md" is looked up as sourceFolder\c.md.
        string fallback = Path.Combine(sourceFolder, fileName);
        return File.Exists(fallback) ? fallback : null;
    }

    private static bool IsMarkdownFile(string path)
    {
        string ext = Path.GetExtension(path);
        return ext.Equals(".md", StringComparison.OrdinalIgnoreCase)
            || ext.Equals(".markdown", StringComparison.OrdinalIgnoreCase);
    }

    // ---- Context menu ----

    private void OnWebViewContextMenuRequested(object? sender, CoreWebView2ContextMenuRequestedEventArgs e)
    {
        // Suppress the WebView2 default menu
        e.Handled = true;

        // Position is in screen coordinates — convert to control-relative for ContextMenuStrip.Show()
        var pos = _webView.PointToClient(Cursor.Position);
        // The menu is shown after the event returns, at the cursor position read when the event
        // was raised.
        BeginInvoke(() => _contextMenu.Show(_webView, pos));
    }

    private void OnEditInNotepadSharp(object? sender, EventArgs e)
    {
        // An editor window opens on the same file while the preview stays open.
        var opts = new StartupOptions(_filePath, null, null, false, true);
        new EditorForm(opts).Show();
    }

    private void OnEditInExternal(object? sender, EventArgs e)
    {
        try
        {
            string externalPath = SettingsManager.Current.ExternalEditorPath;
            // The file path is quoted so a path with spaces reaches the editor as a single
            // argument. Any launch failure, such as an unset path, is shown in a message box.
            Process.Start(new ProcessStartInfo(externalPath, $"\"{_filePath}\"")
            {
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show(this,
                $"Failed to open external editor: {ex.Message}",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private async void OnCopy(object? sender, EventArgs e)
    {
        if (_webView.CoreWebView2 != null)
        {
            // The command acts on whatever is currently selected in the page.
            try { await _webView.CoreWebView2.ExecuteScriptAsync("document.execCommand('copy')"); }
            catch { /* ignore */ }
        }
    }

    private async void OnSelectAll(object? sender, EventArgs e)
    {
        if (_webView.CoreWebView2 != null)
        {
            try { await _webView.CoreWebView2.ExecuteScriptAsync("document.execCommand('selectAll')"); }
            catch { /* ignore */ }
        }
    }

    private async void OnPrint(object? sender, EventArgs e)
    {
        if (_webView.CoreWebView2 != null)
        {
            try { await _webView.CoreWebView2.ExecuteScriptAsync("window.print()"); }
            catch { /* ignore */ }
        }
    }

    // ---- Window geometry ----

    private void RestoreWindowGeometry()
    {
        var settings = SettingsManager.Current;
        Width = settings.WindowWidth;
        Height = settings.WindowHeight;

        if (settings.WindowX.HasValue && settings.WindowY.HasValue)
        {
            StartPosition = FormStartPosition.Manual;
            Left = settings.WindowX.Value;
            Top = settings.WindowY.Value;

            // The saved position is pulled back only when the window lies within 50 px of an edge
            // of its screen's working area. With a working area of 0 to 1920 and Left 1900, Left
            // is more than 1870, so it becomes 1920 minus Width.
            var screen = Screen.FromPoint(new Point(Left, Top));
            var workingArea = screen.WorkingArea;
            if (Left + Width < workingArea.Left + 50) Left = workingArea.Left;
            if (Left > workingArea.Right - 50) Left = workingArea.Right - Width;
            if (Top + Height < workingArea.Top + 50) Top = workingArea.Top;
            if (Top > workingArea.Bottom - 50) Top = workingArea.Bottom - Height;
        }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // The timer and watcher are stopped before disposal so that no refresh starts while the
        // form closes.
        _debounceTimer.Stop();
        _debounceTimer.Dispose();

        if (_watcher != null)
        {
            _watcher.EnableRaisingEvents = false;
            _watcher.Dispose();
        }

        if (File.Exists(_htmlFilePath))
        {
            // The temp page is removed when the window closes.
            File.Delete(_htmlFilePath);
        }

        base.OnFormClosing(e);
    }

    private void mnuRefresh_Click(object? sender, EventArgs e)
    {
        RefreshWithScrollPreservation();
    }

    private void mnuSaveHTML_Click(object? sender, EventArgs e)
    {
        // The suggested file name is the source's base name with ".htm", in the source file's
        // folder.
        using var dlg = new SaveFileDialog
        {
            Filter = "HTML File|*.htm;*.html",
            FileName = Path.GetFileNameWithoutExtension(_filePath) + ".htm",
            InitialDirectory = Path.GetDirectoryName(_filePath)
        };
        if (dlg.ShowDialog(this) != DialogResult.OK) return;

        string markdown;
        try
        {
            markdown = File.ReadAllText(_filePath, System.Text.Encoding.UTF8);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, $"Failed to read source file: {ex.Message}",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // Save renders again from the file on disk, not from the page currently shown.
        string htmlBody = RenderMarkdownBody(markdown);
        string sourceDir = Path.GetDirectoryName(Path.GetFullPath(_filePath)) ?? "";
        string destDir = Path.GetDirectoryName(Path.GetFullPath(dlg.FileName)) ?? "";

        // CopyReferenced is the default when there are no local images. In that case ProcessImages
        // returns the HTML unchanged, because no tag qualifies.
        var mode = ImageMode.CopyReferenced;
        if (HasLocalImages(htmlBody, sourceDir))
        {
            var selected = PromptImageMode();
            if (selected == null) return; // user cancelled
            mode = selected.Value;
        }

        try
        {
            // The dialog offers only copying or embedding. AbsoluteUri mode is used only by the
            // preview.
            string processed = ProcessImages(htmlBody, sourceDir, mode, destDir);
            string fullHtml = WrapHtml(processed, _resourceDir, ThemeManager.IsDarkMode);
            File.WriteAllText(dlg.FileName, fullHtml, System.Text.Encoding.UTF8);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, $"Failed to save HTML: {ex.Message}",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Asks how local images should be included in the saved HTML file.
    /// Returns the user's choice, or null if cancelled.
    /// </summary>
    private ImageMode? PromptImageMode()
    {
        // A task dialog offers two choices plus Cancel, and AllowCancel also lets Esc or the close
        // box dismiss it.
        var page = new TaskDialogPage();
        page.Caption = "Save as HTML";
        page.Heading = "This document references local images.";
        page.Text = "How should the images be included in the saved HTML file?";
        page.Icon = TaskDialogIcon.Information;
        page.AllowCancel = true;

        var copyBtn = new TaskDialogButton("Copy images next to the HTML file", true, allowCloseDialog: true);
        var embedBtn = new TaskDialogButton("Embed images inside the HTML (base64)", true, allowCloseDialog: true);
        page.Buttons.Add(copyBtn);
        page.Buttons.Add(embedBtn);
        page.Buttons.Add(TaskDialogButton.Cancel);

        var result = TaskDialog.ShowDialog(this, page);

        // The returned button is compared by reference. Cancel, Esc and the close box all return
        // TaskDialogButton.Cancel, which maps to null here.
        if (result == copyBtn) return ImageMode.CopyReferenced;
        if (result == embedBtn) return ImageMode.EmbedBase64;
        return null; // cancelled
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
            // The browser control is not added to the components container, so it is disposed
            // separately.
            _webView?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the browser control and the context menu. The menu is not attached to any control;
    /// OnWebViewContextMenuRequested shows it manually.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        _webView = new Microsoft.Web.WebView2.WinForms.WebView2();
        _contextMenu = new ContextMenuStrip(components);
        mnuRefresh = new ToolStripMenuItem();
        toolStripSeparator1 = new ToolStripSeparator();
        _mnuEditInNotepadSharp = new ToolStripMenuItem();
        _mnuEditInExternal = new ToolStripMenuItem();
        _ctxSep1 = new ToolStripSeparator();
        _mnuCopy = new ToolStripMenuItem();
        _mnuSelectAll = new ToolStripMenuItem();
        _ctxSep2 = new ToolStripSeparator();
        _mnuPrint = new ToolStripMenuItem();
        mnuSaveHTML = new ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)_webView).BeginInit();
        _contextMenu.SuspendLayout();
        SuspendLayout();
        //
        // _webView
        //
        _webView.AllowExternalDrop = false;
        _webView.CreationProperties = null;
        _webView.DefaultBackgroundColor = Color.White;
        _webView.Dock = DockStyle.Fill;
        _webView.Location = new Point(0, 0);
        _webView.Name = "_webView";
        _webView.Size = new Size(900, 650);
        _webView.TabIndex = 0;
        _webView.ZoomFactor = 1D;
        //
        // _contextMenu
        //
        _contextMenu.Items.AddRange(new ToolStripItem[]
        {
            mnuRefresh, toolStripSeparator1, _mnuEditInNotepadSharp, _mnuEditInExternal, mnuSaveHTML,
            _ctxSep1, _mnuCopy, _mnuSelectAll, _ctxSep2, _mnuPrint
        });
        _contextMenu.Name = "_contextMenu";
        _contextMenu.Size = new Size(187, 198);
        //
        // mnuRefresh
        //
        mnuRefresh.Name = "mnuRefresh";
        mnuRefresh.Size = new Size(186, 22);
        mnuRefresh.Text = "Refresh";
        mnuRefresh.Click += mnuRefresh_Click;
        //
        // toolStripSeparator1
        //
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new Size(183, 6);
        //
        // _mnuEditInNotepadSharp
        //
        _mnuEditInNotepadSharp.Name = "_mnuEditInNotepadSharp";
        _mnuEditInNotepadSharp.Size = new Size(186, 22);
        _mnuEditInNotepadSharp.Text = "Edit in NotepadSharp";
        _mnuEditInNotepadSharp.Click += OnEditInNotepadSharp;
        //
        // _mnuEditInExternal
        //
        _mnuEditInExternal.Name = "_mnuEditInExternal";
        _mnuEditInExternal.Size = new Size(186, 22);
        _mnuEditInExternal.Text = "Edit in External Editor";
        _mnuEditInExternal.Click += OnEditInExternal;
        //
        // _ctxSep1
        //
        _ctxSep1.Name = "_ctxSep1";
        _ctxSep1.Size = new Size(183, 6);
        //
        // _mnuCopy
        //
        _mnuCopy.Name = "_mnuCopy";
        _mnuCopy.ShortcutKeys = Keys.Control | Keys.C;
        _mnuCopy.Size = new Size(186, 22);
        _mnuCopy.Text = "Copy";
        _mnuCopy.Click += OnCopy;
        //
        // _mnuSelectAll
        //
        _mnuSelectAll.Name = "_mnuSelectAll";
        _mnuSelectAll.ShortcutKeys = Keys.Control | Keys.A;
        _mnuSelectAll.Size = new Size(186, 22);
        _mnuSelectAll.Text = "Select All";
        _mnuSelectAll.Click += OnSelectAll;
        //
        // _ctxSep2
        //
        _ctxSep2.Name = "_ctxSep2";
        _ctxSep2.Size = new Size(183, 6);
        //
        // _mnuPrint
        //
        _mnuPrint.Name = "_mnuPrint";
        _mnuPrint.ShortcutKeys = Keys.Control | Keys.P;
        _mnuPrint.Size = new Size(186, 22);
        _mnuPrint.Text = "Print...";
        _mnuPrint.Click += OnPrint;
        //
        // mnuSaveHTML
        //
        mnuSaveHTML.Name = "mnuSaveHTML";
        mnuSaveHTML.Size = new Size(186, 22);
        mnuSaveHTML.Text = "Save as HTML";
        mnuSaveHTML.Click += mnuSaveHTML_Click;
        //
        // MarkdownPreviewForm
        //
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(900, 650);
        Controls.Add(_webView);
        Name = "MarkdownPreviewForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "NotepadSharp [Preview]";
        ((System.ComponentModel.ISupportInitialize)_webView).EndInit();
        _contextMenu.ResumeLayout(false);
        ResumeLayout(false);
    }
}
