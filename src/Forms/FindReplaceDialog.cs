/*
 * Searches, replaces and jumps to lines in one Scintilla editor. It works on a copy of the
 * editor's whole text and turns matches back into selections by character index. FindNext and
 * FindPrevious go through SelectMatch, which calls Scan once from the selection and, if Wrap
 * around is checked, once more from the document's edge. Replace All calls Scan in a loop over the
 * unchanged text and writes the result back in one assignment. MoveSearchControls moves the single
 * set of search controls to whichever of the Find and Replace tabs is shown, and it also picks the
 * button that Enter presses.
 */
using System.Text;
using ScintillaNET;

namespace NotepadSharp.Forms;

/// <summary>
/// Modeless Find, Replace and Go To Line dialog for one editor. The search text and its options
/// are shared by the Find and Replace tabs: they move to whichever of the two is shown.
/// </summary>
internal class FindReplaceDialog : Form
{
    private readonly Scintilla _editor;

    private TabControl _tabControl;
    private Button _btnClose;

    private Label _lblFind;
    private TextBox _txtFind;
    private CheckBox _chkMatchCase;
    private CheckBox _chkWholeWord;
    private CheckBox _chkWrapAround;

    private TabPage _tabFind;
    private Button _btnFindNext;
    private Button _btnFindPrevious;

    private TabPage _tabReplace;
    private Label _lblReplace;
    private TextBox _txtReplace;
    private Button _btnReplace;
    private Button _btnReplaceAll;

    private TabPage _tabGoTo;
    private Label _lblLine;
    private TextBox _txtLine;
    private Button _btnGo;

    public FindReplaceDialog(Scintilla editor)
    {
        _editor = editor;
        InitializeComponent();
    }

    public void SetSearchTerm(string text) => _txtFind.Text = text;

    /// <summary>
    /// The index follows the order in which the pages are added: 0 is Find, 1 is Replace and 2 is
    /// Go To Line.
    /// </summary>
    public void ShowTab(int index)
    {
        _tabControl.SelectedIndex = index;
        MoveSearchControls();
    }

    /// <summary>Selects the next match. With no search text it searches nothing.</summary>
    public void FindNext() => SelectMatch(forward: true);

    public void FindPrevious() => SelectMatch(forward: false);

    private void SelectMatch(bool forward)
    {
        // An empty term returns quietly, with no "cannot find" message.
        if (_txtFind.Text.Length == 0) return;

        string text = _editor.Text;
        // The forward search starts at the selection's end and the backward one just before its
        // start, so the match already selected is skipped; when it is the only match, the wrap
        // scan finds and selects it again.
        int found = Scan(text, forward ? _editor.SelectionEnd : _editor.SelectionStart - 1, forward);
        if (found < 0 && _chkWrapAround.Checked)
            found = Scan(text, forward ? 0 : text.Length - 1, forward);

        if (found < 0)
        {
            MessageBox.Show(this, $"Cannot find \"{_txtFind.Text}\".", Strings.AppTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // The caret goes to the match's end and the anchor to its start.
        _editor.SetSelection(found + _txtFind.Text.Length, found);
        _editor.ScrollCaret();
    }

    /// <summary>
    /// Finds the first match at or after <paramref name="start"/> going forward, or the last one
    /// ending at or before <paramref name="start"/> + 1 going back; -1 when there is none.
    /// </summary>
    private int Scan(string text, int start, bool forward)
    {
        string term = _txtFind.Text;
        var comparison = Comparison;
        while (forward ? start <= text.Length : start >= 0)
        {
            int i = forward
                ? text.IndexOf(term, start, comparison)
                : text.LastIndexOf(term, Math.Min(start, text.Length - 1), comparison);
            if (i < 0 || !_chkWholeWord.Checked || IsWholeWord(text, i, term.Length))
                return i;
            // When Whole word rejects a match, the forward search moves on by one character, so
            // overlapping matches are still tried. The backward search then accepts only matches
            // that end at least one character earlier. Example: "ab" rejected at 5 gives a new
            // start of 6 going forward or 5 going back.
            start = forward ? i + 1 : i + term.Length - 2;
        }
        return -1;
    }

    /// <summary>
    /// With Match case checked, characters must be identical; unchecked, case is folded by ordinal
    /// rules, with no culture-specific comparison.
    /// </summary>
    private StringComparison Comparison =>
        _chkMatchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

    private static bool IsWholeWord(string text, int index, int length)
    {
        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';
        // A word character is a letter, digit or underscore, and the text's edges count as
        // boundaries. Example: "cat" found at index 3 in "concat" fails because the 'n' before it
        // is a word character.
        return (index == 0 || !IsWordChar(text[index - 1]))
            && (index + length == text.Length || !IsWordChar(text[index + length]));
    }

    /// <summary>Replaces the selected match, then selects the next one.</summary>
    private void OnReplace(object? sender, EventArgs e)
    {
        string selected = _editor.SelectedText;
        // Only a selection equal to the search text under the same case rule is replaced; Whole
        // word is not checked here. Otherwise the click just finds the next match.
        if (selected.Length > 0 && string.Equals(selected, _txtFind.Text, Comparison))
            _editor.ReplaceSelection(_txtReplace.Text);
        FindNext();
    }

    private void OnReplaceAll(object? sender, EventArgs e)
    {
        if (_txtFind.Text.Length == 0) return;

        string text = _editor.Text;
        var result = new StringBuilder();
        int position = 0, count = 0, found;
        while ((found = Scan(text, position, forward: true)) >= 0)
        {
            result.Append(text, position, found - position).Append(_txtReplace.Text);
            // Scanning resumes after the whole match in the original text, so matches never
            // overlap and inserted text is never searched again. Example: in "cat cat", replacing
            // "cat" with "dog" finds matches at 0 and 4, position becomes 3 then 7, the tail is
            // empty, and the result is "dog dog" with a count of 2.
            position = found + _txtFind.Text.Length;
            count++;
        }
        // The editor text is assigned only when at least one match was replaced.
        if (count > 0)
            _editor.Text = result.Append(text, position, text.Length - position).ToString();

        MessageBox.Show(this, $"Replaced {count} occurrence(s).", Strings.AppTitle,
            MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void OnGo(object? sender, EventArgs e)
    {
        int count = _editor.Lines.Count;
        // Whitespace around the number is trimmed, and the range check uses the editor's line
        // count.
        if (!int.TryParse(_txtLine.Text.Trim(), out int line) || line < 1 || line > count)
        {
            MessageBox.Show(this, $"Enter a line number between 1 and {count}.", Strings.AppTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // Lines is zero-based, while the typed number is one-based.
        _editor.Lines[line - 1].Goto();
    }

    private void MoveSearchControls()
    {
        // Go To Line has no search fields, so they stay, hidden, on the last tab that showed them.
        if (_tabControl.SelectedTab == _tabGoTo) return;
        // A control has only one parent, so adding the controls here removes them from the other
        // tab.
        _tabControl.SelectedTab.Controls.AddRange(new Control[] { _lblFind, _txtFind, _chkMatchCase, _chkWholeWord, _chkWrapAround });
        AcceptButton = _tabControl.SelectedTab == _tabFind ? _btnFindNext : _btnReplace;
    }

    private void OnTabChanged(object? sender, EventArgs e)
    {
        MoveSearchControls();
        // MoveSearchControls returns early for Go To Line, so that tab's Enter button is set here.
        if (_tabControl.SelectedTab == _tabGoTo)
            AcceptButton = _btnGo;
    }

    /// <summary>
    /// Builds and lays out every control. The final MoveSearchControls call places the search
    /// fields on the Find tab, which is selected first.
    /// </summary>
    private void InitializeComponent()
    {
        _tabControl = new TabControl();
        _btnClose = new Button();
        _lblFind = new Label();
        _txtFind = new TextBox();
        _chkMatchCase = new CheckBox();
        _chkWholeWord = new CheckBox();
        _chkWrapAround = new CheckBox();
        _tabFind = new TabPage();
        _btnFindNext = new Button();
        _btnFindPrevious = new Button();
        _tabReplace = new TabPage();
        _lblReplace = new Label();
        _txtReplace = new TextBox();
        _btnReplace = new Button();
        _btnReplaceAll = new Button();
        _tabGoTo = new TabPage();
        _lblLine = new Label();
        _txtLine = new TextBox();
        _btnGo = new Button();

        _tabControl.SuspendLayout();
        SuspendLayout();

        // Search text and options, shared by the Find and Replace tabs
        _lblFind.Text = "Find what:";
        _lblFind.Location = new Point(12, 18);
        _lblFind.AutoSize = true;

        _txtFind.Location = new Point(100, 15);
        _txtFind.Size = new Size(220, 23);

        _chkMatchCase.Text = "Match case";
        _chkMatchCase.Location = new Point(12, 84);
        _chkMatchCase.AutoSize = true;

        _chkWholeWord.Text = "Whole word";
        _chkWholeWord.Location = new Point(12, 108);
        _chkWholeWord.AutoSize = true;

        _chkWrapAround.Text = "Wrap around";
        _chkWrapAround.Location = new Point(12, 132);
        _chkWrapAround.AutoSize = true;
        _chkWrapAround.Checked = true;

        // Find tab
        _tabFind.Text = "Find";
        _tabFind.Padding = new Padding(3);

        _btnFindNext.Text = "Find Next";
        _btnFindNext.Location = new Point(330, 14);
        _btnFindNext.Size = new Size(100, 26);
        _btnFindNext.Click += (_, _) => FindNext();

        _btnFindPrevious.Text = "Find Previous";
        _btnFindPrevious.Location = new Point(330, 46);
        _btnFindPrevious.Size = new Size(100, 26);
        _btnFindPrevious.Click += (_, _) => FindPrevious();

        _tabFind.Controls.Add(_btnFindNext);
        _tabFind.Controls.Add(_btnFindPrevious);

        // Replace tab
        _tabReplace.Text = "Replace";
        _tabReplace.Padding = new Padding(3);

        _lblReplace.Text = "Replace with:";
        _lblReplace.Location = new Point(12, 51);
        _lblReplace.AutoSize = true;

        _txtReplace.Location = new Point(100, 48);
        _txtReplace.Size = new Size(220, 23);

        _btnReplace.Text = "Replace";
        _btnReplace.Location = new Point(330, 14);
        _btnReplace.Size = new Size(100, 26);
        _btnReplace.Click += OnReplace;

        _btnReplaceAll.Text = "Replace All";
        _btnReplaceAll.Location = new Point(330, 46);
        _btnReplaceAll.Size = new Size(100, 26);
        _btnReplaceAll.Click += OnReplaceAll;

        _tabReplace.Controls.Add(_lblReplace);
        _tabReplace.Controls.Add(_txtReplace);
        _tabReplace.Controls.Add(_btnReplace);
        _tabReplace.Controls.Add(_btnReplaceAll);

        // Go To Line tab
        _tabGoTo.Text = "Go To Line";
        _tabGoTo.Padding = new Padding(3);

        _lblLine.Text = "Line number:";
        _lblLine.Location = new Point(12, 18);
        _lblLine.AutoSize = true;

        _txtLine.Location = new Point(100, 15);
        _txtLine.Size = new Size(100, 23);

        _btnGo.Text = "Go";
        _btnGo.Location = new Point(330, 14);
        _btnGo.Size = new Size(100, 26);
        _btnGo.Click += OnGo;

        _tabGoTo.Controls.Add(_lblLine);
        _tabGoTo.Controls.Add(_txtLine);
        _tabGoTo.Controls.Add(_btnGo);

        // Tab control
        _tabControl.Location = new Point(12, 12);
        _tabControl.Size = new Size(450, 190);
        _tabControl.TabPages.Add(_tabFind);
        _tabControl.TabPages.Add(_tabReplace);
        _tabControl.TabPages.Add(_tabGoTo);
        _tabControl.SelectedIndexChanged += OnTabChanged;

        // Buttons
        _btnClose.Text = "Close";
        _btnClose.Location = new Point(387, 210);
        _btnClose.Size = new Size(75, 28);
        _btnClose.Click += (_, _) => Close();

        // Form
        AutoScaleDimensions = new SizeF(7f, 15f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(474, 248);
        Controls.Add(_tabControl);
        Controls.Add(_btnClose);
        CancelButton = _btnClose;
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        Name = "FindReplaceDialog";
        Text = "Find and Replace";
        StartPosition = FormStartPosition.CenterParent;

        MoveSearchControls();
        _tabControl.ResumeLayout(false);
        ResumeLayout(false);
    }
}
