// Stand-in for ScintillaNET's Scintilla editor control (Scintilla5.NET), whose native library is
// built for Windows only. It is a multiline text box with the members NotepadSharp calls: text,
// caret and selection, lines, its own undo history, line endings, word wrap, zoom and the Default
// style's font and colours. Margins, whitespace marks, lexer colours and the caret line are kept as
// set; drawing them is Scintilla's own rendering, which is not rebuilt here.
namespace ScintillaNET;

public enum WrapMode { None, Word }

public enum MarginType { Symbol, Number }

public enum WhitespaceMode { Invisible, VisibleAlways }

public enum Eol { CrLf, Cr, Lf }

public enum Technology { Default, DirectWrite }

public class Scintilla : TextBox
{
    private readonly Stack<(int Position, string Removed, string Inserted)> _undo = new();
    private readonly Stack<(int Position, string Removed, string Inserted)> _redo = new();
    private readonly Dictionary<int, Style> _styles = [];
    private readonly Dictionary<int, Margin> _margins = [];
    private readonly string[] _keywords = new string[9];
    private string _lastText = "";
    private bool _replaying;
    private int _zoom;
    private WrapMode _wrapMode;

    public Scintilla()
    {
        Multiline = true;
        AcceptsReturn = true;
        AcceptsTab = true;
        MaxLength = int.MaxValue;
        HideSelection = false;
        WrapMode = WrapMode.None;
        StyleResetDefault();
        KeyUp += (_, _) => OnUpdateUI();
        MouseUp += (_, _) => OnUpdateUI();
    }

    /// <summary>Raised when the text, the caret or the selection changes.</summary>
    public event EventHandler<EventArgs> UpdateUI;

    public int CurrentPosition
    {
        // This is always the selection's end, because a text box keeps no caret side. In Scintilla
        // the caret can sit at either end, so after SetSelection(2, 5) this stub gives 5 where
        // Scintilla gives 2.
        get => base.SelectionStart + SelectionLength;
        set => SetSelection(value, value);
    }

    public new int SelectionStart
    {
        get => base.SelectionStart;
        set { base.SelectionStart = value; OnUpdateUI(); }
    }

    public int SelectionEnd => base.SelectionStart + SelectionLength;

    public Eol EolMode { get; set; } = Eol.CrLf;

    public WrapMode WrapMode
    {
        get => _wrapMode;
        set
        {
            _wrapMode = value;
            WordWrap = value == WrapMode.Word;
            ScrollBars = value == WrapMode.Word ? ScrollBars.Vertical : ScrollBars.Both;
        }
    }

    /// <summary>
    /// Kept as set but not applied: the text box spaces tabs its own way, unlike Scintilla, which
    /// lays out tabs by this width.
    /// </summary>
    public int TabWidth { get; set; } = 8;
    public WhitespaceMode ViewWhitespace { get; set; }
    public Color CaretForeColor { get; set; }
    public Color CaretLineBackColor { get; set; }
    public Color SelectionBackColor { get; set; }
    public Color AutocompleteListSelectedBackColor { get; set; }
    public bool BufferedDraw { get; set; }
    public string LexerName { get; set; }
    public Technology Technology { get; set; }

    /// <summary>
    /// Setting the text puts the caret at its start, with nothing selected; a read-only document
    /// keeps its text.
    /// </summary>
    public override string Text
    {
        get => base.Text;
        set { if (ReadOnly) return; base.Text = value; Select(0, 0); }
    }

    public StyleCollection Styles => new(this);
    public MarginCollection Margins => new(this);
    public new LineCollection Lines => new(this);

    public void SetKeywords(int set, string keywords) => _keywords[set] = keywords;

    /// <summary>Zoom steps add one point each to the Default style's size.</summary>
    public int Zoom
    {
        get => _zoom;
        set { _zoom = Math.Max(-10, Math.Min(20, value)); ApplyDefaultStyle(); }
    }

    public void ZoomIn() => Zoom++;

    public void ZoomOut() => Zoom--;

    public void SetSelection(int caret, int anchor)
    {
        int start = Math.Min(caret, anchor);
        Select(start, Math.Abs(caret - anchor));
        OnUpdateUI();
    }

    public void ScrollCaret() => ScrollToCaret();

    public void ReplaceSelection(string text)
    {
        if (ReadOnly) return;
        SelectedText = text;
        OnUpdateUI();
    }

    public void DeleteRange(int position, int length)
    {
        if (ReadOnly) return;
        length = Math.Min(length, TextLength - position);
        if (length <= 0) return;
        Select(position, length);
        ReplaceSelection("");
    }

    /// <summary>
    /// Only '\n' ends a line here, as in Lines.Count and Line.Position, so a text whose line ends
    /// are lone '\r' counts as one line. Scintilla also ends a line at a lone '\r'.
    /// </summary>
    public int LineFromPosition(int position)
    {
        string text = Text;
        int line = 0;
        for (int i = 0; i < position && i < text.Length; i++)
            if (text[i] == '\n') line++;
        return line;
    }

    public new void Undo() => Replay(_undo, _redo, undo: true);

    public void Redo() => Replay(_redo, _undo, undo: false);

    public new void Cut()
    {
        Copy();
        ReplaceSelection("");
    }

    public new void Copy()
    {
        if (SelectionLength > 0)
            Clipboard.SetText(SelectedText);
    }

    public new void Paste()
    {
        if (Clipboard.ContainsText())
            ReplaceSelection(Clipboard.GetText());
    }

    /// <summary>Rewrites every line break in the text as the given one.</summary>
    public void ConvertEols(Eol eolMode)
    {
        string normalized = Text.Replace("\r\n", "\n").Replace('\r', '\n');
        string converted = eolMode == Eol.Lf ? normalized : normalized.Replace("\n", EolString(eolMode));
        if (converted != Text)
            Text = converted;
    }

    public void StyleResetDefault()
    {
        var style = Styles[Style.Default];
        style.Font = "Courier New";
        style.SizeF = 10f;
        style.BackColor = SystemColors.Window;
        style.ForeColor = SystemColors.WindowText;
    }

    /// <summary>Copies the Default style to every other style.</summary>
    public void StyleClearAll()
    {
        var source = Styles[Style.Default];
        foreach (var style in _styles.Values)
            if (style != source)
                style.CopyFrom(source);
    }

    internal Style GetStyle(int index)
    {
        if (!_styles.TryGetValue(index, out var style))
        {
            style = new Style(this, index);
            if (_styles.TryGetValue(Style.Default, out var defaults))
                style.CopyFrom(defaults);
            _styles[index] = style;
        }
        return style;
    }

    internal Margin GetMargin(int index)
    {
        if (!_margins.TryGetValue(index, out var margin))
            _margins[index] = margin = new Margin();
        return margin;
    }

    /// <summary>The text box shows the Default style, its size raised by the zoom.</summary>
    internal void ApplyDefaultStyle()
    {
        if (!_styles.TryGetValue(Style.Default, out var style)) return;
        float size = Math.Max(2f, style.SizeF + _zoom);
        try
        {
            Font = new Font(style.Font, size);
        }
        catch (ArgumentException)
        {
            Font = new Font(FontFamily.GenericMonospace, size);
        }
        BackColor = style.BackColor;
        ForeColor = style.ForeColor;
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        // Enter inserts the line break that EolMode names.
        if (e.KeyChar == '\r' && !ReadOnly)
        {
            ReplaceSelection(EolString(EolMode));
            e.Handled = true;
            return;
        }
        base.OnKeyPress(e);
    }

    protected override void OnTextChanged(EventArgs e)
    {
        string now = Text;
        if (!_replaying)
        {
            // Every text change becomes its own undo step, found by trimming the common prefix and
            // suffix, so each typed character is undone alone. Scintilla joins a run of typing
            // into one step.
            _undo.Push(Diff(_lastText, now));
            _redo.Clear();
        }
        _lastText = now;
        base.OnTextChanged(e);
        OnUpdateUI();
    }

    protected virtual void OnUpdateUI() => UpdateUI?.Invoke(this, EventArgs.Empty);

    private void Replay(Stack<(int Position, string Removed, string Inserted)> from, Stack<(int Position, string Removed, string Inserted)> to, bool undo)
    {
        if (ReadOnly || from.Count == 0) return;
        var edit = from.Pop();
        string remove = undo ? edit.Inserted : edit.Removed;
        string insert = undo ? edit.Removed : edit.Inserted;
        _replaying = true;
        try { Text = _lastText.Remove(edit.Position, remove.Length).Insert(edit.Position, insert); }
        finally { _replaying = false; }
        to.Push(edit);
        CurrentPosition = edit.Position + insert.Length;
        ScrollToCaret();
    }

    private static (int Position, string Removed, string Inserted) Diff(string before, string after)
    {
        int prefix = 0;
        while (prefix < before.Length && prefix < after.Length && before[prefix] == after[prefix])
            prefix++;
        int suffix = 0;
        while (suffix < before.Length - prefix && suffix < after.Length - prefix
               && before[before.Length - 1 - suffix] == after[after.Length - 1 - suffix])
            suffix++;
        return (prefix,
            before.Substring(prefix, before.Length - prefix - suffix),
            after.Substring(prefix, after.Length - prefix - suffix));
    }

    private static string EolString(Eol eol) => eol switch
    {
        Eol.Lf => "\n",
        Eol.Cr => "\r",
        _ => "\r\n"
    };
}

public class Style
{
    public const int Default = 32;
    public const int LineNumber = 33;

    private readonly Scintilla _owner;
    private readonly int _index;
    private string _font;
    private float _sizeF;
    private Color _backColor;
    private Color _foreColor;

    internal Style(Scintilla owner, int index)
    {
        _owner = owner;
        _index = index;
    }

    public string Font { get => _font; set { _font = value; Changed(); } }
    public float SizeF { get => _sizeF; set { _sizeF = value; Changed(); } }
    public Color BackColor { get => _backColor; set { _backColor = value; Changed(); } }
    public Color ForeColor { get => _foreColor; set { _foreColor = value; Changed(); } }

    internal void CopyFrom(Style other)
    {
        _font = other._font;
        _sizeF = other._sizeF;
        _backColor = other._backColor;
        _foreColor = other._foreColor;
    }

    private void Changed()
    {
        if (_index == Default)
            _owner.ApplyDefaultStyle();
    }
}

public class StyleCollection(Scintilla owner)
{
    public Style this[int index] => owner.GetStyle(index);
}

public class Margin
{
    public MarginType Type { get; set; }
    public int Width { get; set; }
}

public class MarginCollection(Scintilla owner)
{
    public Margin this[int index] => owner.GetMargin(index);
}

public class Line(Scintilla owner, int index)
{
    /// <summary>The position of the line's first character.</summary>
    public int Position
    {
        get
        {
            string text = owner.Text;
            int position = 0;
            for (int line = 0; line < index; line++)
                position = text.IndexOf('\n', position) + 1;
            return position;
        }
    }

    /// <summary>Moves the caret to the start of the line and scrolls it into view.</summary>
    public void Goto()
    {
        owner.CurrentPosition = Position;
        owner.ScrollCaret();
    }
}

public class LineCollection(Scintilla owner)
{
    public int Count => owner.Text.Count(c => c == '\n') + 1;

    public Line this[int index] => new(owner, index);
}
