namespace NotepadSharp.Core;

/// <summary>Color set for an application theme.</summary>
internal record ThemeColors(
    Color Background,
    Color Foreground,
    Color LineHighlight,
    Color Selection,
    Color CaretColor,
    Color LineNumberBg,
    Color LineNumberFg);
