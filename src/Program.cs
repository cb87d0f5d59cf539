/*
 * Starts the program: it parses the command line, loads settings and file metadata, applies the
 * theme, and then runs either a Markdown preview or the editor, chosen by the file's extension.
 */
using NotepadSharp.Core;
using NotepadSharp.Forms;

namespace NotepadSharp;

internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        var options = ParseArgs(args);
        SettingsManager.Load();
        FileMetadataStore.Load();
        ThemeManager.ApplyTheme();
        Application.EnableVisualStyles();
        Application.Run(CreateMainForm(options));
    }

    /// <summary>
    /// Reads <c>[file] [--line N] [--encoding NAME] [--readonly] [--edit]</c>; the first argument
    /// that is not a flag is the file.
    /// </summary>
    internal static StartupOptions ParseArgs(string[] args)
    {
        string? filePath = null, encoding = null;
        int? line = null;
        bool readOnly = false, forceEditor = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                // If --line or --encoding is the last argument, the guard fails and it falls to
                // default, where it may become the file path. A non-numeric line value is still
                // consumed but leaves line null.
                case "--line" when i + 1 < args.Length:
                    line = int.TryParse(args[++i], out int n) ? n : null;
                    break;
                case "--encoding" when i + 1 < args.Length:
                    encoding = args[++i];
                    break;
                case "--readonly":
                    readOnly = true;
                    break;
                case "--edit":
                    forceEditor = true;
                    break;
                default:
                    // Only the first non-flag argument is kept. Unknown flags such as --x also
                    // count as file paths.
                    filePath ??= args[i];
                    break;
            }
        }
        return new StartupOptions(filePath, line, encoding, readOnly, forceEditor);
    }

    /// <summary>A markdown file opens in the preview unless --edit is given.</summary>
    internal static Form CreateMainForm(StartupOptions options)
    {
        // With no file path the extension is empty, so the editor opens. Lower-casing lets ".MD"
        // match as well.
        string ext = Path.GetExtension(options.FilePath ?? "").ToLowerInvariant();
        return ext is ".md" or ".markdown" && !options.ForceEditor
            ? new MarkdownPreviewForm(options)
            : new EditorForm(options);
    }
}
