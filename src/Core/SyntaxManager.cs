using System.Reflection;
using System.Text.Json;
using ScintillaNET;

namespace NotepadSharp.Core;

/// <summary>
/// One language of View > Syntax Highlighting: its Scintilla lexer, the extensions it is picked
/// for, its keyword lists and the style numbers of its comments, strings, numbers and keywords.
/// </summary>
internal class SyntaxDefinition
{
    public string Name { get; set; } = "";
    public string Lexer { get; set; } = "";
    public string[] Extensions { get; set; } = [];
    public string[] Keywords { get; set; } = [];
    public Dictionary<string, int[]> Styles { get; set; } = [];
}

/// <summary>
/// Reads the definitions shipped in syntax-definitions.json and applies them to an editor on top
/// of the theme's colours and the font from settings.
/// </summary>
internal static class SyntaxManager
{
    private const string ResourceName = "NotepadSharp.Core.syntax-definitions.json";

    private static List<SyntaxDefinition> _definitions = [];

    private static readonly Dictionary<string, Color> LightColors = new()
    {
        ["comment"] = Color.FromArgb(0, 128, 0),
        ["string"] = Color.FromArgb(163, 21, 21),
        ["number"] = Color.FromArgb(9, 134, 88),
        ["keyword"] = Color.FromArgb(0, 0, 255)
    };

    private static readonly Dictionary<string, Color> DarkColors = new()
    {
        ["comment"] = Color.FromArgb(106, 153, 85),
        ["string"] = Color.FromArgb(206, 145, 120),
        ["number"] = Color.FromArgb(181, 206, 168),
        ["keyword"] = Color.FromArgb(86, 156, 214)
    };

    /// <summary>Reads the definitions once; later calls keep the same objects.</summary>
    public static void Load()
    {
        if (_definitions.Count > 0) return;
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName);
        _definitions = JsonSerializer.Deserialize<List<SyntaxDefinition>>(stream,
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? [];
    }

    public static IReadOnlyList<SyntaxDefinition> GetAll() => _definitions;

    /// <summary>
    /// Picks the definition by the file's extension; plain text when none matches, when the file
    /// is too large or when the Syntax Highlighting option is off.
    /// </summary>
    public static void ApplyToEditor(Scintilla editor, string? filePath, bool disabledForLargeFile)
    {
        SyntaxDefinition? definition = null;
        if (filePath is not null && !disabledForLargeFile && SettingsManager.Current.SyntaxHighlighting)
        {
            string ext = Path.GetExtension(filePath).ToLowerInvariant();
            definition = _definitions.Find(d => d.Extensions.Contains(ext));
        }
        Apply(editor, definition);
    }

    /// <summary>Applies one definition, or plain text for null.</summary>
    public static void Apply(Scintilla editor, SyntaxDefinition? definition)
    {
        ThemeManager.ApplyToEditor(editor);
        editor.LexerName = definition?.Lexer;
        if (definition is null) return;

        for (int i = 0; i < definition.Keywords.Length; i++)
            editor.SetKeywords(i, definition.Keywords[i]);

        var colors = ThemeManager.IsDarkMode ? DarkColors : LightColors;
        foreach (var kind in definition.Styles)
            foreach (int style in kind.Value)
                editor.Styles[style].ForeColor = colors[kind.Key];
    }
}
