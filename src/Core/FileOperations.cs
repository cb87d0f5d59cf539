/*
 * Binds one Scintilla editor to a file on disk: it loads text with a detected or forced encoding,
 * saves it back in that encoding and tracks unsaved edits. Every TextChanged marks the document
 * dirty, except while _loading is set around the text replacement in Open, OpenAsTemporary and
 * NewDocument, which then clear the flag themselves. Line ending and encoding come from the loaded
 * content or, for new documents, from the settings defaults, and FileChanged fires after each
 * load, new document or save.
 */
using System.Text;
using System.Windows.Forms;
using ScintillaNET;
using Timer = System.Windows.Forms.Timer;

namespace NotepadSharp.Core;

internal class FileOperations
{
    /// <summary>
    /// Above 10 MB syntax highlighting is flagged off, above 50 MB GetOpenWarning asks for
    /// confirmation, and above 200 MB it throws.
    /// </summary>
    private const long LargeFileThresholdBytes = 10 * 1024 * 1024;
    private const long WarnFileThresholdBytes = 50 * 1024 * 1024;
    private const long MaxFileThresholdBytes = 200 * 1024 * 1024;
    private const int LineEndingScanSize = 4096;

    private readonly Scintilla _editor;
    private bool _loading;

    public string FilePath { get; private set; }
    public Encoding FileEncoding { get; set; }
    public bool IsDirty { get; private set; }
    public string LineEnding { get; set; }
    public bool IsSyntaxDisabledForLargeFile { get; private set; }
    public event Action DirtyStateChanged;
    public event Action FileChanged;

    public FileOperations(Scintilla editor)
    {
        _editor = editor;
        FileEncoding = ResolveEncoding(SettingsManager.Current.DefaultEncoding);
        LineEnding = SettingsManager.Current.DefaultLineEnding.ToUpperInvariant() == "LF" ? "LF" : "CRLF";
        _editor.EolMode = LineEnding == "LF" ? Eol.Lf : Eol.CrLf;
        _editor.TextChanged += (_, _) => SetDirty(true);
    }

    public static string GetOpenWarning(string filePath)
    {
        long fileSize = new FileInfo(filePath).Length;
        if (fileSize > MaxFileThresholdBytes)
            throw new InvalidOperationException($"File too large ({fileSize / (1024 * 1024)} MB). Maximum supported size is 200 MB.");
        if (fileSize > WarnFileThresholdBytes)
            return $"This file is very large ({fileSize / (1024 * 1024)} MB). Opening it may use significant memory. Continue?";

        // null means the file can be opened without asking.
        return null;
    }

    public void Open(string filePath, string forcedEncoding = null)
    {
        Encoding encoding;
        if (forcedEncoding != null)
        {
            encoding = ResolveEncoding(forcedEncoding);
        }
        else
        {
            (encoding, _) = EncodingDetector.Detect(filePath);
        }

        string content = File.ReadAllText(filePath, encoding);
        _editor.ReadOnly = false;
        // _loading keeps the TextChanged handler from marking the freshly loaded text dirty.
        _loading = true;
        try { _editor.Text = content; } finally { _loading = false; }
        LineEnding = DetectLineEnding(content);
        _editor.EolMode = LineEnding == "LF" ? Eol.Lf : Eol.CrLf;
        // Compares the size on disk, not the decoded text length, with the 10 MB threshold.
        IsSyntaxDisabledForLargeFile = new FileInfo(filePath).Length > LargeFileThresholdBytes;
        FilePath = filePath;
        FileEncoding = encoding;
        SetDirty(false);
        FileChanged?.Invoke();
    }

    public void OpenAsTemporary(string sourcePath, string forcedEncoding = null)
    {
        Encoding encoding;
        if (forcedEncoding != null)
        {
            encoding = ResolveEncoding(forcedEncoding);
        }
        else
        {
            (encoding, _) = EncodingDetector.Detect(sourcePath);
        }

        string content = File.ReadAllText(sourcePath, encoding);
        _editor.ReadOnly = false;
        _loading = true;
        try { _editor.Text = content; } finally { _loading = false; }
        LineEnding = DetectLineEnding(content);
        _editor.EolMode = LineEnding == "LF" ? Eol.Lf : Eol.CrLf;
        IsSyntaxDisabledForLargeFile = new FileInfo(sourcePath).Length > LargeFileThresholdBytes;
        // No path is kept, so the content opens as untitled and Save throws until SaveAs supplies
        // one.
        FilePath = null;
        FileEncoding = encoding;
        SetDirty(false);
        FileChanged?.Invoke();
    }

    public void Save()
    {
        if (FilePath is null)
            throw new InvalidOperationException("No file path set. Use SaveAs for untitled documents.");
        File.WriteAllText(FilePath, _editor.Text, FileEncoding);
        SetDirty(false);
        FileChanged?.Invoke();
    }

    public void SaveAs(string newPath, Encoding newEncoding = null)
    {
        FilePath = newPath;
        // A null encoding keeps the current one, e.g. a UTF-8 BOM file is saved as UTF-8 BOM
        // again.
        if (newEncoding != null) FileEncoding = newEncoding;
        Save();
    }

    public void SaveCopy(string copyPath)
    {
        // Writes a copy only; FilePath, encoding and dirty state stay unchanged.
        File.WriteAllText(copyPath, _editor.Text, FileEncoding);
    }

    public void NewDocument()
    {
        _editor.ReadOnly = false;
        _loading = true;
        try { _editor.Text = string.Empty; } finally { _loading = false; }
        FilePath = null;
        FileEncoding = ResolveEncoding(SettingsManager.Current.DefaultEncoding);
        LineEnding = SettingsManager.Current.DefaultLineEnding.ToUpperInvariant() == "LF" ? "LF" : "CRLF";
        _editor.EolMode = LineEnding == "LF" ? Eol.Lf : Eol.CrLf;
        IsSyntaxDisabledForLargeFile = false;
        SetDirty(false);
        FileChanged?.Invoke();
    }

    public string GetEncodingDisplayName()
    {
        // The BOM test must come before the plain UTF8Encoding test, since both instances are
        // UTF8Encoding and differ only in Preamble.
        if (FileEncoding is UTF8Encoding { Preamble.Length: > 0 })
            return "UTF-8 BOM";
        if (FileEncoding is UTF8Encoding)
            return "UTF-8";
        if (FileEncoding.CodePage == Encoding.Unicode.CodePage)
            return "UTF-16 LE";
        if (FileEncoding.CodePage == Encoding.BigEndianUnicode.CodePage)
            return "UTF-16 BE";
        return FileEncoding.EncodingName;
    }

    private void SetDirty(bool dirty)
    {
        if (_loading) return;
        // Events fire only when the state actually changes.
        if (IsDirty == dirty) return;
        IsDirty = dirty;
        DirtyStateChanged?.Invoke();
    }

    private static string DetectLineEnding(string content)
    {
        int sampleLen = Math.Min(content.Length, LineEndingScanSize);
        var span = content.AsSpan(0, sampleLen);
        int crLf = 0;
        int lfOnly = 0;
        for (int i = 0; i < span.Length; i++)
        {
            if (span[i] == '\n')
            {
                if (i > 0 && span[i - 1] == '\r')
                    crLf++;
                else
                    lfOnly++;
            }
        }
        // Only the first 4096 characters are counted; a tie, or text with no newline, gives CRLF.
        // Example: a, LF, b, CRLF, c, LF has 2 bare LF and 1 CRLF, so LF.
        return lfOnly > crLf ? "LF" : "CRLF";
    }

    /// <summary>
    /// Names match case-insensitively; any unrecognised name falls back to UTF-8 without BOM.
    /// </summary>
    private static Encoding ResolveEncoding(string name) => name.ToLowerInvariant() switch
    {
        "utf-8" => new UTF8Encoding(false),
        "utf-8-bom" => new UTF8Encoding(true),
        "utf-16le" or "utf-16-le" => Encoding.Unicode,
        "utf-16be" or "utf-16-be" => Encoding.BigEndianUnicode,
        "ansi" => EncodingDetector.Ansi,
        _ => new UTF8Encoding(false)
    };
}
