namespace NotepadSharp;

/// <summary>
/// Holds the launch options collected from the command line.
/// </summary>
/// <param name="FilePath">The file to open, or null.</param>
/// <param name="LineNumber">The 1-based line to navigate to, or null.</param>
/// <param name="ForcedEncoding">An encoding name to force, or null.</param>
/// <param name="ReadOnly">Whether to open the file read-only.</param>
/// <param name="ForceEditor">Whether to open in source editor mode regardless of file type.</param>
public record StartupOptions(
    string? FilePath,
    int? LineNumber,
    string? ForcedEncoding,
    bool ReadOnly,
    bool ForceEditor);
