/*
 * Shows the application settings in a tabbed modal form and writes them back when OK is pressed.
 * The constructor builds the controls, then LoadFromSettings copies SettingsManager.Current into
 * them, mapping stored strings to combo indexes and clamping numbers to each control's range. OnOk
 * turns the controls back into a Settings record through BuildSettingsFromControls, shows a
 * restart notice for theme or screen-capture changes, saves and closes. The font is picked through
 * a separate FontDialog and kept in two pending fields, because the font text box only displays
 * it. Cancel, Esc and the title-bar close button all leave without saving.
 */
using NotepadSharp.Core;

namespace NotepadSharp.Forms;

/// <summary>
/// Options dialog with tabbed pages for General, Editor, Auto-Save, Security, and Markdown settings.
/// </summary>
internal class OptionsDialog : Form
{
    /// <summary>
    /// Holds the chosen font outside any control; BuildSettingsFromControls reads these fields, not
    /// the read-only font text box.
    /// </summary>
    private string _pendingFontFamily;
    private double _pendingFontSize;

    private System.ComponentModel.IContainer components;
    private TabControl _tabControl;
    private Button _btnOk;
    private Button _btnCancel;

    private TabPage _tabGeneral;
    private Label _lblTheme;
    private ComboBox _cboTheme;
    private Label _lblThemeRestart;
    private Label _lblDefaultEncoding;
    private ComboBox _cboDefaultEncoding;
    private Label _lblDefaultLineEnding;
    private ComboBox _cboDefaultLineEnding;
    private Label _lblExternalEditor;
    private TextBox _txtExternalEditor;
    private Button _btnBrowseEditor;
    private Label _lblRecentFilesMax;
    private NumericUpDown _nudRecentFilesMax;

    private TabPage _tabEditor;
    private Label _lblFont;
    private TextBox _txtFont;
    private Button _btnChangeFont;
    private CheckBox _chkWordWrap;
    private CheckBox _chkShowLineNumbers;
    private CheckBox _chkShowStatusBar;
    private Label _lblTabSize;
    private NumericUpDown _nudTabSize;
    private CheckBox _chkShowWhitespace;
    private CheckBox _chkSyntaxHighlighting;
    private Label _lblOpacity;
    private TrackBar _trkOpacity;
    private Label _lblOpacityValue;

    private TabPage _tabAutoSave;
    private CheckBox _chkAutoSaveEnabled;
    private Label _lblAutoSaveDir;
    private TextBox _txtAutoSaveDir;
    private Button _btnBrowseAutoSaveDir;
    private Label _lblAutoSaveInterval;
    private NumericUpDown _nudAutoSaveInterval;
    private CheckBox _chkAskOnSaveAs;
    private CheckBox _chkAutoSaveAutoRedirect;
    private CheckBox _chkEfsEncryption;
    private CheckBox _chkDeleteTempOnOpen;

    private TabPage _tabSecurity;
    private CheckBox _chkDestroyNoConfirm;
    private CheckBox _chkScreenCaptureProtect;
    private Label _lblScreenCaptureRestart;

    private TabPage _tabMarkdown;
    private CheckBox _chkMathRendering;
    private CheckBox _chkAutoRefreshPreview;
    private CheckBox _chkImageInsertAsHtml;

    public OptionsDialog()
    {
        InitializeComponent();

        // Initial values only; LoadFromSettings replaces both with the current settings right
        // after.
        _pendingFontFamily = "";
        _pendingFontSize = 11;

        // Must run after InitializeComponent, because it writes into the controls created there.
        LoadFromSettings();
    }

    private void LoadFromSettings()
    {
        var s = SettingsManager.Current;

        // Any theme other than "light" or "dark", including "system" and unknown strings, selects
        // index 2, which is saved back as "system".
        _cboTheme.SelectedIndex = s.Theme switch
        {
            "light" => 0,
            "dark" => 1,
            _ => 2
        };

        // The match ignores case; an unknown encoding shows as UTF-8 at index 0 and is rewritten
        // as "utf-8" on OK.
        _cboDefaultEncoding.SelectedIndex = s.DefaultEncoding.ToLowerInvariant() switch
        {
            "utf-8" => 0,
            "utf-8-bom" => 1,
            "utf-16-le" => 2,
            "utf-16-be" => 3,
            "ansi" => 4,
            _ => 0
        };

        // Only "lf" selects LF; every other value shows CRLF and is saved back as "crlf".
        _cboDefaultLineEnding.SelectedIndex = s.DefaultLineEnding.ToLowerInvariant() == "lf" ? 1 : 0;

        _txtExternalEditor.Text = s.ExternalEditorPath;
        // Clamping is needed because setting NumericUpDown.Value outside Minimum..Maximum throws;
        // a stored 80 shows as 50 and is saved as 50 on OK.
        _nudRecentFilesMax.Value = Math.Clamp(s.RecentFilesMax, 1, 50);

        // The pending font is set from the stored values without checking them; OnChangeFont copes
        // with values that Font rejects.
        _pendingFontFamily = s.FontFamily;
        _pendingFontSize = s.FontSize;
        _txtFont.Text = $"{s.FontFamily}, {s.FontSize}pt";

        _chkWordWrap.Checked = s.WordWrap;
        _chkShowLineNumbers.Checked = s.ShowLineNumbers;
        _chkShowStatusBar.Checked = s.ShowStatusBar;
        _nudTabSize.Value = Math.Clamp(s.TabSize, 1, 16);
        _chkShowWhitespace.Checked = s.ShowWhitespace;
        _chkSyntaxHighlighting.Checked = s.SyntaxHighlighting;
        // The track bar range is 20..100, so a stored 10 shows and saves as 20.
        _trkOpacity.Value = Math.Clamp(s.Opacity, 20, 100);
        // Set here because ValueChanged does not fire when the new value equals the track bar's
        // current one, which would leave the designer's "100%" text.
        _lblOpacityValue.Text = $"{_trkOpacity.Value}%";

        _chkAutoSaveEnabled.Checked = s.AutoSaveEnabled;
        _txtAutoSaveDir.Text = s.AutoSaveDirectory;
        // The interval is in seconds, limited to 10..3600 to match the control's range.
        _nudAutoSaveInterval.Value = Math.Clamp(s.AutoSaveIntervalSec, 10, 3600);
        _chkAskOnSaveAs.Checked = s.AutoSaveAskOnSaveAs;
        _chkAutoSaveAutoRedirect.Checked = s.AutoSaveAutoRedirect;
        _chkEfsEncryption.Checked = s.EfsEncryption;
        _chkDeleteTempOnOpen.Checked = s.DeleteTempFileOnOpen;
        _chkDestroyNoConfirm.Checked = s.DestroyNoConfirm;
        _chkScreenCaptureProtect.Checked = s.ScreenCaptureProtect;
        _chkMathRendering.Checked = s.MathRendering;
        _chkAutoRefreshPreview.Checked = s.AutoRefreshPreview;
        _chkImageInsertAsHtml.Checked = s.ImageInsertAsHtml;
    }

    /// <summary>
    /// Copies the current record with `with`, so properties not listed keep their saved values. The
    /// index mappings mirror LoadFromSettings and depend on the item order added in
    /// InitializeComponent. Both paths are trimmed, and NumericUpDown decimals are cast to int.
    /// </summary>
    private Settings BuildSettingsFromControls()
    {
        var theme = _cboTheme.SelectedIndex switch { 0 => "light", 1 => "dark", _ => "system" };
        var defaultEncoding = _cboDefaultEncoding.SelectedIndex switch
        {
            0 => "utf-8",
            1 => "utf-8-bom",
            2 => "utf-16-le",
            3 => "utf-16-be",
            4 => "ansi",
            _ => "utf-8"
        };
        var defaultLineEnding = _cboDefaultLineEnding.SelectedIndex == 1 ? "lf" : "crlf";

        return SettingsManager.Current with
        {
            Theme = theme,
            DefaultEncoding = defaultEncoding,
            DefaultLineEnding = defaultLineEnding,
            ExternalEditorPath = _txtExternalEditor.Text.Trim(),
            RecentFilesMax = (int)_nudRecentFilesMax.Value,
            FontFamily = _pendingFontFamily,
            FontSize = _pendingFontSize,
            WordWrap = _chkWordWrap.Checked,
            ShowLineNumbers = _chkShowLineNumbers.Checked,
            ShowStatusBar = _chkShowStatusBar.Checked,
            TabSize = (int)_nudTabSize.Value,
            ShowWhitespace = _chkShowWhitespace.Checked,
            SyntaxHighlighting = _chkSyntaxHighlighting.Checked,
            Opacity = _trkOpacity.Value,
            AutoSaveEnabled = _chkAutoSaveEnabled.Checked,
            AutoSaveDirectory = _txtAutoSaveDir.Text.Trim(),
            AutoSaveIntervalSec = (int)_nudAutoSaveInterval.Value,
            AutoSaveAskOnSaveAs = _chkAskOnSaveAs.Checked,
            AutoSaveAutoRedirect = _chkAutoSaveAutoRedirect.Checked,
            EfsEncryption = _chkEfsEncryption.Checked,
            DeleteTempFileOnOpen = _chkDeleteTempOnOpen.Checked,
            DestroyNoConfirm = _chkDestroyNoConfirm.Checked,
            ScreenCaptureProtect = _chkScreenCaptureProtect.Checked,
            MathRendering = _chkMathRendering.Checked,
            AutoRefreshPreview = _chkAutoRefreshPreview.Checked,
            ImageInsertAsHtml = _chkImageInsertAsHtml.Checked
        };
    }

    /// <summary>
    /// Compares the saved settings with the new ones, so a restart notice appears only for a real
    /// change; when both change, both notices show one after the other before saving.
    /// </summary>
    private void OnOk(object sender, EventArgs e)
    {
        var currentSettings = SettingsManager.Current;
        var newSettings = BuildSettingsFromControls();

        if (currentSettings.Theme != newSettings.Theme)
        {
            MessageBox.Show(
                this,
                "Theme change will take effect after restarting NotepadSharp.",
                "Restart Required",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        if (currentSettings.ScreenCaptureProtect != newSettings.ScreenCaptureProtect)
        {
            MessageBox.Show(
                this,
                "Screen capture protection change will take effect after restarting NotepadSharp.",
                "Restart Required",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        // Settings are written only here; any other way of closing the form discards the edits.
        SettingsManager.Save(newSettings);
        DialogResult = DialogResult.OK;
        Close();
    }

    private void OnBrowseEditor(object sender, EventArgs e)
    {
        using var dialog = new OpenFileDialog
        {
            Filter = "Executable Files|*.exe|All Files|*.*",
            Title = "Select External Editor"
        };

        // The path changes only when the user confirms; cancelling keeps what was typed.
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            _txtExternalEditor.Text = dialog.FileName;
        }
    }

    private void OnChangeFont(object sender, EventArgs e)
    {
        using var dialog = new FontDialog();

        // Building a Font from stored values can throw, for example on a size of zero or less; the
        // fallback lets the dialog still open.
        try
        {
            dialog.Font = new Font(_pendingFontFamily, (float)_pendingFontSize);
        }
        catch
        {
            dialog.Font = new Font("Consolas", 11f);
        }

        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            // Font.Size is a float stored into a double, so 10.5 stays 10.5; the values go into
            // settings only when OK is pressed.
            _pendingFontFamily = dialog.Font.Name;
            _pendingFontSize = dialog.Font.Size;
            _txtFont.Text = $"{_pendingFontFamily}, {_pendingFontSize}pt";
        }
    }

    /// <summary>
    /// Keeps the percentage label in step while the track bar moves.
    /// </summary>
    private void OnOpacityValueChanged(object sender, EventArgs e)
    {
        _lblOpacityValue.Text = $"{_trkOpacity.Value}%";
    }

    private void OnBrowseAutoSaveDir(object sender, EventArgs e)
    {
        using var dialog = new FolderBrowserDialog
        {
            Description = "Select auto-save directory",
            ShowNewFolderButton = true
        };

        // Preselects the current folder only if it exists; otherwise the dialog opens at its
        // default location.
        if (!string.IsNullOrEmpty(_txtAutoSaveDir.Text) && Directory.Exists(_txtAutoSaveDir.Text))
        {
            dialog.SelectedPath = _txtAutoSaveDir.Text;
        }

        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            // Like the editor path, the text changes only on confirmation.
            _txtAutoSaveDir.Text = dialog.SelectedPath;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and places every control. The order of combo items here fixes the indexes used when
    /// loading and saving, and the numeric Minimum and Maximum values here match the clamps in
    /// LoadFromSettings. Cancel closes the modal form through its DialogResult and the CancelButton
    /// property, with no handler. Layout stays suspended until every control is added.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        _tabControl = new TabControl();
        _btnOk = new Button();
        _btnCancel = new Button();
        _tabGeneral = new TabPage();
        _lblTheme = new Label();
        _cboTheme = new ComboBox();
        _lblThemeRestart = new Label();
        _lblDefaultEncoding = new Label();
        _cboDefaultEncoding = new ComboBox();
        _lblDefaultLineEnding = new Label();
        _cboDefaultLineEnding = new ComboBox();
        _lblExternalEditor = new Label();
        _txtExternalEditor = new TextBox();
        _btnBrowseEditor = new Button();
        _lblRecentFilesMax = new Label();
        _nudRecentFilesMax = new NumericUpDown();
        _tabEditor = new TabPage();
        _lblFont = new Label();
        _txtFont = new TextBox();
        _btnChangeFont = new Button();
        _chkWordWrap = new CheckBox();
        _chkShowLineNumbers = new CheckBox();
        _chkShowStatusBar = new CheckBox();
        _lblTabSize = new Label();
        _nudTabSize = new NumericUpDown();
        _chkShowWhitespace = new CheckBox();
        _chkSyntaxHighlighting = new CheckBox();
        _lblOpacity = new Label();
        _trkOpacity = new TrackBar();
        _lblOpacityValue = new Label();
        _tabAutoSave = new TabPage();
        _chkAutoSaveEnabled = new CheckBox();
        _lblAutoSaveDir = new Label();
        _txtAutoSaveDir = new TextBox();
        _btnBrowseAutoSaveDir = new Button();
        _lblAutoSaveInterval = new Label();
        _nudAutoSaveInterval = new NumericUpDown();
        _chkAskOnSaveAs = new CheckBox();
        _chkAutoSaveAutoRedirect = new CheckBox();
        _chkEfsEncryption = new CheckBox();
        _chkDeleteTempOnOpen = new CheckBox();
        _tabSecurity = new TabPage();
        _chkDestroyNoConfirm = new CheckBox();
        _chkScreenCaptureProtect = new CheckBox();
        _lblScreenCaptureRestart = new Label();
        _tabMarkdown = new TabPage();
        _chkMathRendering = new CheckBox();
        _chkAutoRefreshPreview = new CheckBox();
        _chkImageInsertAsHtml = new CheckBox();

        _tabControl.SuspendLayout();
        _tabGeneral.SuspendLayout();
        _tabEditor.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)_nudTabSize).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_trkOpacity).BeginInit();
        _tabAutoSave.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)_nudAutoSaveInterval).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_nudRecentFilesMax).BeginInit();
        _tabSecurity.SuspendLayout();
        _tabMarkdown.SuspendLayout();
        SuspendLayout();

        // General tab
        _lblTheme.Text = "Theme:";
        _lblTheme.Location = new Point(16, 20);
        _lblTheme.AutoSize = true;

        _cboTheme.DropDownStyle = ComboBoxStyle.DropDownList;
        _cboTheme.Location = new Point(160, 17);
        _cboTheme.Size = new Size(140, 23);
        _cboTheme.Items.AddRange(new object[] { "Light", "Dark", "System" });

        _lblThemeRestart.Text = "(Requires restart)";
        _lblThemeRestart.Location = new Point(306, 20);
        _lblThemeRestart.AutoSize = true;
        _lblThemeRestart.ForeColor = SystemColors.GrayText;

        _lblDefaultEncoding.Text = "Default Encoding:";
        _lblDefaultEncoding.Location = new Point(16, 53);
        _lblDefaultEncoding.AutoSize = true;

        _cboDefaultEncoding.DropDownStyle = ComboBoxStyle.DropDownList;
        _cboDefaultEncoding.Location = new Point(160, 50);
        _cboDefaultEncoding.Size = new Size(140, 23);
        _cboDefaultEncoding.Items.AddRange(new object[] { "UTF-8", "UTF-8 BOM", "UTF-16 LE", "UTF-16 BE", "ANSI" });

        _lblDefaultLineEnding.Text = "Default Line Ending:";
        _lblDefaultLineEnding.Location = new Point(16, 86);
        _lblDefaultLineEnding.AutoSize = true;

        _cboDefaultLineEnding.DropDownStyle = ComboBoxStyle.DropDownList;
        _cboDefaultLineEnding.Location = new Point(160, 83);
        _cboDefaultLineEnding.Size = new Size(140, 23);
        _cboDefaultLineEnding.Items.AddRange(new object[] { "CRLF", "LF" });

        _lblExternalEditor.Text = "External Editor:";
        _lblExternalEditor.Location = new Point(16, 119);
        _lblExternalEditor.AutoSize = true;

        _txtExternalEditor.Location = new Point(160, 116);
        _txtExternalEditor.Size = new Size(210, 23);

        _btnBrowseEditor.Text = "...";
        _btnBrowseEditor.Location = new Point(376, 115);
        _btnBrowseEditor.Size = new Size(35, 25);
        _btnBrowseEditor.Click += OnBrowseEditor;

        _lblRecentFilesMax.Text = "Recent Files Max:";
        _lblRecentFilesMax.Location = new Point(16, 152);
        _lblRecentFilesMax.AutoSize = true;

        _nudRecentFilesMax.Location = new Point(160, 150);
        _nudRecentFilesMax.Size = new Size(70, 23);
        _nudRecentFilesMax.Minimum = 1;
        _nudRecentFilesMax.Maximum = 50;

        _tabGeneral.Text = "General";
        _tabGeneral.Padding = new Padding(3);
        _tabGeneral.Controls.Add(_lblTheme);
        _tabGeneral.Controls.Add(_cboTheme);
        _tabGeneral.Controls.Add(_lblThemeRestart);
        _tabGeneral.Controls.Add(_lblDefaultEncoding);
        _tabGeneral.Controls.Add(_cboDefaultEncoding);
        _tabGeneral.Controls.Add(_lblDefaultLineEnding);
        _tabGeneral.Controls.Add(_cboDefaultLineEnding);
        _tabGeneral.Controls.Add(_lblExternalEditor);
        _tabGeneral.Controls.Add(_txtExternalEditor);
        _tabGeneral.Controls.Add(_btnBrowseEditor);
        _tabGeneral.Controls.Add(_lblRecentFilesMax);
        _tabGeneral.Controls.Add(_nudRecentFilesMax);

        // Editor tab
        _lblFont.Text = "Font:";
        _lblFont.Location = new Point(16, 20);
        _lblFont.AutoSize = true;

        _txtFont.Location = new Point(160, 17);
        _txtFont.Size = new Size(180, 23);
        _txtFont.ReadOnly = true;

        _btnChangeFont.Text = "Change...";
        _btnChangeFont.Location = new Point(346, 16);
        _btnChangeFont.Size = new Size(75, 25);
        _btnChangeFont.Click += OnChangeFont;

        _chkWordWrap.Text = "Word Wrap";
        _chkWordWrap.Location = new Point(16, 53);
        _chkWordWrap.AutoSize = true;

        _chkShowLineNumbers.Text = "Show Line Numbers";
        _chkShowLineNumbers.Location = new Point(16, 79);
        _chkShowLineNumbers.AutoSize = true;

        _chkShowStatusBar.Text = "Show Status Bar";
        _chkShowStatusBar.Location = new Point(16, 105);
        _chkShowStatusBar.AutoSize = true;

        _lblTabSize.Text = "Tab Size:";
        _lblTabSize.Location = new Point(16, 137);
        _lblTabSize.AutoSize = true;

        _nudTabSize.Location = new Point(160, 135);
        _nudTabSize.Size = new Size(70, 23);
        _nudTabSize.Minimum = 1;
        _nudTabSize.Maximum = 16;

        _chkShowWhitespace.Text = "Show Whitespace";
        _chkShowWhitespace.Location = new Point(16, 166);
        _chkShowWhitespace.AutoSize = true;

        _chkSyntaxHighlighting.Text = "Syntax Highlighting";
        _chkSyntaxHighlighting.Location = new Point(16, 192);
        _chkSyntaxHighlighting.AutoSize = true;

        _lblOpacity.Text = "Semi-Transparent Opacity:";
        _lblOpacity.Location = new Point(16, 224);
        _lblOpacity.AutoSize = true;

        _trkOpacity.Location = new Point(195, 220);
        _trkOpacity.Size = new Size(180, 45);
        _trkOpacity.Minimum = 20;
        _trkOpacity.Maximum = 100;
        _trkOpacity.TickFrequency = 10;
        _trkOpacity.SmallChange = 5;
        _trkOpacity.LargeChange = 10;
        _trkOpacity.ValueChanged += OnOpacityValueChanged;

        _lblOpacityValue.Text = "100%";
        _lblOpacityValue.Location = new Point(381, 224);
        _lblOpacityValue.AutoSize = true;

        _tabEditor.Text = "Editor";
        _tabEditor.Padding = new Padding(3);
        _tabEditor.Controls.Add(_lblFont);
        _tabEditor.Controls.Add(_txtFont);
        _tabEditor.Controls.Add(_btnChangeFont);
        _tabEditor.Controls.Add(_chkWordWrap);
        _tabEditor.Controls.Add(_chkShowLineNumbers);
        _tabEditor.Controls.Add(_chkShowStatusBar);
        _tabEditor.Controls.Add(_lblTabSize);
        _tabEditor.Controls.Add(_nudTabSize);
        _tabEditor.Controls.Add(_chkShowWhitespace);
        _tabEditor.Controls.Add(_chkSyntaxHighlighting);
        _tabEditor.Controls.Add(_lblOpacity);
        _tabEditor.Controls.Add(_trkOpacity);
        _tabEditor.Controls.Add(_lblOpacityValue);

        // Auto-Save tab
        _chkAutoSaveEnabled.Text = "Auto-Save Enabled";
        _chkAutoSaveEnabled.Location = new Point(16, 20);
        _chkAutoSaveEnabled.AutoSize = true;

        _lblAutoSaveDir.Text = "Auto-Save Directory:";
        _lblAutoSaveDir.Location = new Point(16, 53);
        _lblAutoSaveDir.AutoSize = true;

        _txtAutoSaveDir.Location = new Point(160, 50);
        _txtAutoSaveDir.Size = new Size(210, 23);

        _btnBrowseAutoSaveDir.Text = "...";
        _btnBrowseAutoSaveDir.Location = new Point(376, 49);
        _btnBrowseAutoSaveDir.Size = new Size(35, 25);
        _btnBrowseAutoSaveDir.Click += OnBrowseAutoSaveDir;

        _lblAutoSaveInterval.Text = "Interval (seconds):";
        _lblAutoSaveInterval.Location = new Point(16, 86);
        _lblAutoSaveInterval.AutoSize = true;

        _nudAutoSaveInterval.Location = new Point(160, 83);
        _nudAutoSaveInterval.Size = new Size(80, 23);
        _nudAutoSaveInterval.Minimum = 10;
        _nudAutoSaveInterval.Maximum = 3600;

        _chkAskOnSaveAs.Text = "Ask whether to keep auto-save when using Save As";
        _chkAskOnSaveAs.Location = new Point(16, 119);
        _chkAskOnSaveAs.AutoSize = true;

        _chkAutoSaveAutoRedirect.Text = "Silently redirect auto-save to saved file on Save As";
        _chkAutoSaveAutoRedirect.Location = new Point(16, 145);
        _chkAutoSaveAutoRedirect.AutoSize = true;

        _chkEfsEncryption.Text = "Encrypt auto-save files using Windows EFS";
        _chkEfsEncryption.Location = new Point(16, 171);
        _chkEfsEncryption.AutoSize = true;

        _chkDeleteTempOnOpen.Text = "Delete temporary file on opening (save as new)";
        _chkDeleteTempOnOpen.Location = new Point(16, 197);
        _chkDeleteTempOnOpen.AutoSize = true;

        _tabAutoSave.Text = "Auto-Save";
        _tabAutoSave.Padding = new Padding(3);
        _tabAutoSave.Controls.Add(_chkAutoSaveEnabled);
        _tabAutoSave.Controls.Add(_lblAutoSaveDir);
        _tabAutoSave.Controls.Add(_txtAutoSaveDir);
        _tabAutoSave.Controls.Add(_btnBrowseAutoSaveDir);
        _tabAutoSave.Controls.Add(_lblAutoSaveInterval);
        _tabAutoSave.Controls.Add(_nudAutoSaveInterval);
        _tabAutoSave.Controls.Add(_chkAskOnSaveAs);
        _tabAutoSave.Controls.Add(_chkAutoSaveAutoRedirect);
        _tabAutoSave.Controls.Add(_chkEfsEncryption);
        _tabAutoSave.Controls.Add(_chkDeleteTempOnOpen);

        // Security tab
        _chkDestroyNoConfirm.Text = "Skip confirmation when using Destroy Document";
        _chkDestroyNoConfirm.Location = new Point(16, 20);
        _chkDestroyNoConfirm.AutoSize = true;

        _chkScreenCaptureProtect.Text = "Exclude from screenshots and screen recordings";
        _chkScreenCaptureProtect.Location = new Point(16, 50);
        _chkScreenCaptureProtect.AutoSize = true;

        _lblScreenCaptureRestart.Text = "(Requires restart to take effect)";
        _lblScreenCaptureRestart.Location = new Point(36, 73);
        _lblScreenCaptureRestart.AutoSize = true;
        _lblScreenCaptureRestart.ForeColor = SystemColors.GrayText;

        _tabSecurity.Text = "Security";
        _tabSecurity.Padding = new Padding(3);
        _tabSecurity.Controls.Add(_chkDestroyNoConfirm);
        _tabSecurity.Controls.Add(_chkScreenCaptureProtect);
        _tabSecurity.Controls.Add(_lblScreenCaptureRestart);

        // Markdown tab
        _chkMathRendering.Text = "Enable KaTeX math rendering in markdown preview";
        _chkMathRendering.Location = new Point(16, 20);
        _chkMathRendering.AutoSize = true;

        _chkAutoRefreshPreview.Text = "Automatically refresh preview when file changes";
        _chkAutoRefreshPreview.Location = new Point(16, 50);
        _chkAutoRefreshPreview.AutoSize = true;

        _chkImageInsertAsHtml.Text = "Insert images as HTML <img> tags instead of markdown syntax";
        _chkImageInsertAsHtml.Location = new Point(16, 80);
        _chkImageInsertAsHtml.AutoSize = true;

        _tabMarkdown.Text = "Markdown";
        _tabMarkdown.Padding = new Padding(3);
        _tabMarkdown.Controls.Add(_chkMathRendering);
        _tabMarkdown.Controls.Add(_chkAutoRefreshPreview);
        _tabMarkdown.Controls.Add(_chkImageInsertAsHtml);

        // Tab control
        _tabControl.Location = new Point(12, 12);
        _tabControl.Size = new Size(440, 300);
        _tabControl.TabPages.Add(_tabGeneral);
        _tabControl.TabPages.Add(_tabEditor);
        _tabControl.TabPages.Add(_tabAutoSave);
        _tabControl.TabPages.Add(_tabSecurity);
        _tabControl.TabPages.Add(_tabMarkdown);

        // Buttons
        _btnOk.Text = "OK";
        _btnOk.Location = new Point(296, 322);
        _btnOk.Size = new Size(75, 28);
        _btnOk.Click += OnOk;

        _btnCancel.Text = "Cancel";
        _btnCancel.DialogResult = DialogResult.Cancel;
        _btnCancel.Location = new Point(377, 322);
        _btnCancel.Size = new Size(75, 28);

        // Form
        AutoScaleDimensions = new SizeF(7f, 15f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(464, 362);
        Controls.Add(_tabControl);
        Controls.Add(_btnOk);
        Controls.Add(_btnCancel);
        AcceptButton = _btnOk;
        CancelButton = _btnCancel;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "OptionsDialog";
        Text = "Options";
        StartPosition = FormStartPosition.CenterParent;

        _tabControl.ResumeLayout(false);
        _tabGeneral.ResumeLayout(false);
        _tabGeneral.PerformLayout();
        _tabEditor.ResumeLayout(false);
        _tabEditor.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)_nudTabSize).EndInit();
        ((System.ComponentModel.ISupportInitialize)_trkOpacity).EndInit();
        _tabAutoSave.ResumeLayout(false);
        _tabAutoSave.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)_nudAutoSaveInterval).EndInit();
        ((System.ComponentModel.ISupportInitialize)_nudRecentFilesMax).EndInit();
        _tabSecurity.ResumeLayout(false);
        _tabSecurity.PerformLayout();
        _tabMarkdown.ResumeLayout(false);
        _tabMarkdown.PerformLayout();
        ResumeLayout(false);
    }
}
