/*
 * Hosts a Scintilla text editor and routes its menu, status bar and drag-and-drop actions to a
 * FileOperations object, an AutoSaveManager, a PrintManager and the static settings, syntax and
 * recent-file stores. FileOperations owns the path, dirty state, encoding and line ending, and its
 * events refresh the title and status bar. The auto-save manager snapshots the editor text on a
 * timer, and its ContentChanged flag is the dirty flag behind every unsaved-changes prompt. The
 * constructor applies settings and builds helpers before it resolves the auto-save directory. Only
 * then does it load either a temporary auto-save file or the requested startup file. New, Open and
 * recent-file opens first call ConfirmUnsavedChanges, which runs the FormClosing handler itself so
 * switching documents and closing ask the same question.
 */
using NotepadSharp.Core;
using ScintillaNET;

namespace NotepadSharp.Forms;

public partial class EditorForm : Form
{
    /// <summary>
    /// Read only by the startup open paths: the file path, a forced encoding, the read-only flag
    /// and a 1-based line to jump to.
    /// </summary>
    private readonly StartupOptions _options;
    /// <summary>
    /// Created in the constructor after InitializeComponent because it wraps the editor control;
    /// its DirtyStateChanged and FileChanged events keep the title, status bar and syntax in step
    /// with the loaded file.
    /// </summary>
    private readonly FileOperations _fileOps;
    /// <summary>
    /// Reads the editor text through a delegate at save time; its AutoSaveFilePath is the fallback
    /// path for untitled documents in title storage, Copy File Path and Destroy.
    /// </summary>
    private readonly AutoSaveManager _autoSave;
    private readonly PrintManager _printManager;
    /// <summary>
    /// Created on demand by EnsureFindReplace and recreated once disposed, so Find, Replace and Go
    /// To Line share one dialog instance with three tabs.
    /// </summary>
    private FindReplaceDialog _findReplace;
    /// <summary>
    /// Consulted only while _syntaxAutoDetect is false; in that mode a null override means the None
    /// choice, so the two fields together encode three menu states.
    /// </summary>
    private SyntaxDefinition? _syntaxOverride;
    private bool _syntaxAutoDetect = true;
    // The status bar's encoding or line-ending menu last shown; the next click disposes it.
    private ContextMenuStrip? _statusMenu;

    /// <summary>
    /// Pairs of display text and semicolon-separated patterns, all separated by bars; the first
    /// pair is the filter the dialog starts with.
    /// </summary>
    private const string OpenFileFilter = "Text Files|*.txt;*.log;*.md;*.markdown;*.json;*.xml;*.cs;*.py;*.js;*.ts;*.html;*.css;*.sql;*.cfg;*.ini;*.yaml;*.yml|All Files|*.*";
    private const string SaveFileFilter = "Text Files|*.txt|Markdown Files|*.md;*.markdown|All Files|*.*";

    /// <summary>
    /// When not null it replaces the computed title outright, including the dirty marker; it is
    /// stored per path in FileMetadataStore, keyed by the real file or else the auto-save file.
    /// </summary>
    private string? _customWindowTitle;

    /// <summary>
    /// Settings are applied to the controls first, then helpers are built and events wired, and the
    /// document is loaded last so its load sees the final editor configuration.
    /// </summary>
    public EditorForm(StartupOptions options)
    {
        _options = options;
        // Every control field is created inside InitializeComponent, so any line above it that
        // touched a control would hit null.
        InitializeComponent();

        MinimumSize = new Size(400, 300);

        LoadAppIcon();

        // With the setting on, the window asks the system to hide its content from screen
        // captures.
        if (SettingsManager.Current.ScreenCaptureProtect)
            this.FormScreenCaptureMode = ScreenCaptureMode.HideContent;

        // Runs before the form is shown because it may switch StartPosition to Manual, which only
        // matters before first display.
        RestoreWindowGeometry();

        var settings = SettingsManager.Current;
        _editor.WrapMode = settings.WordWrap ? WrapMode.Word : WrapMode.None;
        _mnuWordWrap.Checked = settings.WordWrap;
        _editor.TabWidth = settings.TabSize;
        UpdateTabSizeChecks(settings.TabSize);
        // Margin 0 holds line numbers; a width of 40 shows them and 0 hides them, the same rule
        // used by OnLineNumbers and OnSettingsChanged.
        _editor.Margins[0].Type = MarginType.Number;
        _editor.Margins[0].Width = settings.ShowLineNumbers ? 40 : 0;
        _mnuLineNumbers.Checked = settings.ShowLineNumbers;
        _mnuAlwaysOnTop.Checked = false;
        _editor.ViewWhitespace = settings.ShowWhitespace ? WhitespaceMode.VisibleAlways : WhitespaceMode.Invisible;

        // Definitions must be loaded before PopulateSyntaxMenu, which builds one menu item per
        // definition returned by GetAll.
        SyntaxManager.Load();
        PopulateSyntaxMenu();

        _fileOps = new FileOperations(_editor);
        _fileOps.DirtyStateChanged += UpdateTitle;
        _fileOps.FileChanged += OnFileChanged;

        // The interval setting is in seconds and the manager takes milliseconds, so 60 becomes
        // 60000; the delegate means each snapshot reads the text as it is at that moment.
        _autoSave = new AutoSaveManager(() => _editor.Text, settings.AutoSaveIntervalSec * 1000);
        _autoSave.Saved += OnAutoSaveFileSaved;

        _printManager = new PrintManager(_editor);

        // Every text change, including text loaded by an open, marks auto-save content as changed;
        // this is why the open paths set ContentChanged back to false afterwards.
        _editor.TextChanged += (_, _) => _autoSave.MarkChanged();
        // UpdateUI fires on caret and selection moves as well as edits, keeping the line, column
        // and character counts current.
        _editor.UpdateUI += (_, _) => UpdateStatusBar();

        _editor.DragEnter += Editor_DragEnter;
        _editor.DragDrop += Editor_DragDrop;

        _statusEncoding.Click += OnEncodingClick;
        _statusLineEnding.Click += OnLineEndingClick;

        _statusStrip.Visible = settings.ShowStatusBar;
        _mnuStatusBar.Checked = settings.ShowStatusBar;

        // Both handlers persist geometry; SaveWindowGeometry ignores maximized and minimized
        // states, so only normal bounds are stored.
        ResizeEnd += (_, _) => SaveWindowGeometry();
        LocationChanged += (_, _) => SaveWindowGeometry();

        // Settings saved from any place, such as the Options dialog, reach OnSettingsChanged; the
        // recent-files menu is built once now and again on every list change.
        SettingsManager.Changed += OnSettingsChanged;
        RebuildRecentFilesMenu();
        RecentFiles.Changed += RebuildRecentFilesMenu;

        // Applied before any file is open, so auto-detect sees no path here; OnFileChanged applies
        // syntax again after a file loads.
        ApplySyntax();

        UpdateTitle();

        // The && short-circuits: PrepareAutoSaveDir runs only after ResolveAutoSaveDirectory
        // succeeded, and the latter may prompt for a directory when none is stored.
        bool autoSaveAvailable = ResolveAutoSaveDirectory() && PrepareAutoSaveDir();
        // A temporary auto-save file given at startup is loaded and resumed as an untitled
        // session; if that path declines or fails, the normal open below runs with the same path.
        if (!TryOpenTemporaryStartupFile(autoSaveAvailable))
        {
            OpenStartupFile();
            LoadCustomWindowTitle();
            // Loading the file fired TextChanged, which marked content changed; clearing it keeps
            // a freshly opened, unedited file from prompting on close.
            _autoSave.ContentChanged = false;
            StartAutoSaveIfUntitled(autoSaveAvailable);
        }
        UpdateStatusBar();
    }

    /// <summary>
    /// Syntax is re-detected only in auto-detect mode, so a language picked by hand stays in force
    /// when another file is opened.
    /// </summary>
    private void OnFileChanged()
    {
        UpdateTitle();
        UpdateStatusBar();
        if (_syntaxAutoDetect)
            ApplySyntax();
    }

    /// <summary>
    /// Manual mode applies the chosen definition, null meaning none; auto mode picks by file path
    /// and also receives the large-file flag from FileOperations.
    /// </summary>
    private void ApplySyntax()
    {
        if (!_syntaxAutoDetect)
            SyntaxManager.Apply(_editor, _syntaxOverride);
        else
            SyntaxManager.ApplyToEditor(_editor, _fileOps.FilePath, _fileOps.IsSyntaxDisabledForLargeFile);
    }

    /// <summary>
    /// Layout is None, separator, Auto-Detect, separator, then one item per definition carrying
    /// that definition in Tag; Auto-Detect starts checked to match the field's initial true.
    /// </summary>
    private void PopulateSyntaxMenu()
    {
        _mnuSyntaxHighlighting.DropDownItems.Clear();

        var noneItem = new ToolStripMenuItem("None");
        noneItem.Click += OnSyntaxNone;
        _mnuSyntaxHighlighting.DropDownItems.Add(noneItem);

        _mnuSyntaxHighlighting.DropDownItems.Add(new ToolStripSeparator());

        var autoDetectItem = new ToolStripMenuItem("Auto-Detect") { Checked = true };
        autoDetectItem.Click += OnSyntaxAutoDetect;
        _mnuSyntaxHighlighting.DropDownItems.Add(autoDetectItem);

        _mnuSyntaxHighlighting.DropDownItems.Add(new ToolStripSeparator());

        foreach (var syntax in SyntaxManager.GetAll())
        {
            var item = new ToolStripMenuItem(syntax.Name) { Tag = syntax };
            item.Click += OnSyntaxSelect;
            _mnuSyntaxHighlighting.DropDownItems.Add(item);
        }
    }

    /// <summary>
    /// Separators fail the type test and are skipped; the two fixed items are found by text, the
    /// rest by comparing Tag with the override.
    /// </summary>
    private void UpdateSyntaxMenuChecks()
    {
        foreach (ToolStripItem item in _mnuSyntaxHighlighting.DropDownItems)
        {
            if (item is ToolStripMenuItem menuItem)
            {
                if (menuItem.Text == "None")
                    menuItem.Checked = !_syntaxAutoDetect && _syntaxOverride is null;
                else if (menuItem.Text == "Auto-Detect")
                    menuItem.Checked = _syntaxAutoDetect;
                else
                    menuItem.Checked = !_syntaxAutoDetect && menuItem.Tag == _syntaxOverride;
            }
        }
    }

    /// <summary>
    /// None turns auto-detect off and applies a null definition, the state that
    /// UpdateSyntaxMenuChecks shows by checking None.
    /// </summary>
    private void OnSyntaxNone(object? sender, EventArgs e)
    {
        _syntaxAutoDetect = false;
        _syntaxOverride = null;
        SyntaxManager.Apply(_editor, null);
        UpdateSyntaxMenuChecks();
    }

    /// <summary>
    /// Clearing the override and then calling ApplySyntax re-detects from the current path at once
    /// rather than waiting for the next file change.
    /// </summary>
    private void OnSyntaxAutoDetect(object? sender, EventArgs e)
    {
        _syntaxAutoDetect = true;
        _syntaxOverride = null;
        ApplySyntax();
        UpdateSyntaxMenuChecks();
    }

    /// <summary>
    /// A clicked item whose Tag is not a definition changes nothing, including the menu checks.
    /// </summary>
    private void OnSyntaxSelect(object? sender, EventArgs e)
    {
        if (sender is ToolStripMenuItem item && item.Tag is SyntaxDefinition syntax)
        {
            _syntaxAutoDetect = false;
            _syntaxOverride = syntax;
            SyntaxManager.Apply(_editor, syntax);
            UpdateSyntaxMenuChecks();
        }
    }

    /// <summary>
    /// No path means no work; a warning from GetOpenWarning lets the user decline, and any answer
    /// but Yes leaves the window empty.
    /// </summary>
    private void OpenStartupFile()
    {
        if (_options.FilePath is null)
            return;

        try
        {
            string? warning = FileOperations.GetOpenWarning(_options.FilePath);
            if (warning is not null)
            {
                var result = MessageBox.Show(this, warning, Strings.AppTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                    return;
            }

            // The forced encoding from startup overrides detection; read-only is applied after
            // Open so the loaded text lands before editing is locked.
            _fileOps.Open(_options.FilePath, _options.ForcedEncoding);
            _editor.ReadOnly = _options.ReadOnly;
            RecentFiles.Add(_options.FilePath);

            if (_options.LineNumber is > 0)
            {
                int lineIndex = _options.LineNumber.Value - 1;
                if (lineIndex < _editor.Lines.Count)
                    _editor.Lines[lineIndex].Goto();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// When no directory is stored, the user is asked; No or Cancel disables the Enable item, which
    /// stays disabled until Set Directory re-enables it, and the method returns false.
    /// </summary>
    private bool ResolveAutoSaveDirectory()
    {
        var settings = SettingsManager.Current;
        string? dir = settings.AutoSaveDirectory;

        if (string.IsNullOrEmpty(dir))
        {
            var result = MessageBox.Show(this,
                "NotepadSharp supports auto-saving your documents every minute. Would you like to specify the directory to store this data?",
                "Auto-Save",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.No)
            {
                _mnuAutoSaveEnable.Enabled = false;
                _mnuAutoSaveEnable.Checked = false;
                return false;
            }

            using var fbd = new FolderBrowserDialog { Description = "Select directory where temporary files will be stored.", ShowNewFolderButton = true };
            if (fbd.ShowDialog(this) == DialogResult.Cancel)
            {
                _mnuAutoSaveEnable.Enabled = false;
                _mnuAutoSaveEnable.Checked = false;
                return false;
            }

            dir = fbd.SelectedPath;
            // A chosen path that does not exist returns false without storing it, and unlike No or
            // Cancel it leaves the Enable item enabled.
            if (!Directory.Exists(dir))
                return false;
            // Settings are replaced by a copy with one property changed, the same pattern every
            // settings write in this form uses.
            SettingsManager.Save(SettingsManager.Current with { AutoSaveDirectory = dir });
        }

        // Reached with either the stored directory or the one just picked; PrepareAutoSaveDir then
        // ensures it exists.
        _autoSave.AutoSaveDirectory = dir;
        return true;
    }

    /// <summary>
    /// Auto-save starts on its own only for untitled documents; an opened file gets the Enable item
    /// unchecked and no timer.
    /// </summary>
    private void StartAutoSaveIfUntitled(bool autoSaveAvailable)
    {
        if (!autoSaveAvailable || !SettingsManager.Current.AutoSaveEnabled)
            return;

        if (_fileOps.FilePath is not null)
        {
            _mnuAutoSaveEnable.Checked = false;
            return;
        }

        _mnuAutoSaveEnable.Checked = true;
        _autoSave.Start(restoreContent: false);
    }

    /// <summary>
    /// Five guards must all pass: a usable auto-save directory, a startup path, the
    /// DeleteTempFileOnOpen setting, the temporary extension, and an existing file. True tells the
    /// constructor the document is loaded.
    /// </summary>
    private bool TryOpenTemporaryStartupFile(bool autoSaveAvailable)
    {
        if (!autoSaveAvailable)
            return false;

        if (_options.FilePath is null)
            return false;

        if (!SettingsManager.Current.DeleteTempFileOnOpen)
            return false;

        if (!IsTemporaryFile(_options.FilePath))
            return false;

        if (!File.Exists(_options.FilePath))
            return false;

        string path = _options.FilePath;
        try
        {
            string? warning = FileOperations.GetOpenWarning(path);
            if (warning is not null)
            {
                var result = MessageBox.Show(this, warning, Strings.AppTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                    return false;
            }

            // The content is taken in as a temporary document, so the startup path is not kept as
            // the document's own file.
            _fileOps.OpenAsTemporary(path, _options.ForcedEncoding);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        // The stored title is read while the path still names the file, just before deleting it;
        // OnAutoSaveFileSaved later stores it again under the new auto-save path.
        _customWindowTitle = FileMetadataStore.GetWindowTitle(path);
        TryDeleteFile(path);

        // The session starts over and begins with restoreContent true, so the next tick writes the
        // restored text to a fresh auto-save file.
        _autoSave.Reset();
        _autoSave.ResetEfs();
        _mnuAutoSaveEnable.Checked = true;
        _autoSave.Start(restoreContent: true);
        UpdateTitle();

        return true;
    }

    /// <summary>
    /// The extension is compared ignoring case, so upper- and lower-case spellings of the temporary
    /// extension both match.
    /// </summary>
    private static bool IsTemporaryFile(string path) =>
        string.Equals(Path.GetExtension(path), AutoSaveManager.TempFileExtension, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Deletion is best effort: an empty path returns early, and any error such as a locked file is
    /// swallowed, leaving the file in place with no message. Callers pass an empty string for a
    /// null path.
    /// </summary>
    private static void TryDeleteFile(string path)
    {
        if (string.IsNullOrEmpty(path))
            return;
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each auto-save write stores the custom title against the path just written, so a later start
    /// from that temporary file can restore it.
    /// </summary>
    private void OnAutoSaveFileSaved(string path)
    {
        if (_customWindowTitle is not null)
            FileMetadataStore.SetWindowTitle(path, _customWindowTitle);
    }

    /// <summary>
    /// Returns false for an unset directory, true if it exists, and otherwise tries to create it;
    /// creation errors are shown and give false, and the final check confirms the directory really
    /// exists.
    /// </summary>
    private bool PrepareAutoSaveDir()
    {
        if (string.IsNullOrEmpty(_autoSave.AutoSaveDirectory))
            return false;

        if (Directory.Exists(_autoSave.AutoSaveDirectory))
            return true;

        try
        {
            Directory.CreateDirectory(_autoSave.AutoSaveDirectory);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this,
                $"Error creating auto-save directory {_autoSave.AutoSaveDirectory}:\n{ex.Message}",
                "Auto-Save Directory Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        return Directory.Exists(_autoSave.AutoSaveDirectory);
    }

    /// <summary>
    /// A custom title wins even over the dirty marker; otherwise an edited file named notes.txt
    /// gives "*notes.txt - " followed by the app title, and an untitled one uses "Untitled".
    /// </summary>
    private void UpdateTitle()
    {
        if (_customWindowTitle is not null)
        {
            Text = _customWindowTitle;
            // Title updates follow both dirty changes and file changes, so the preview and Insert
            // menus are refreshed here, whichever branch is taken.
            UpdatePreviewMenuState();
            return;
        }

        string dirty = _fileOps.IsDirty ? "*" : "";
        string name = _fileOps.FilePath is not null
            ? Path.GetFileName(_fileOps.FilePath)
            : "Untitled";
        Text = dirty + name + " - " + Strings.AppTitle;
        UpdatePreviewMenuState();
    }

    /// <summary>
    /// The extension is lower-cased, so ".MD" counts; an untitled document yields an empty
    /// extension, which disables Preview and hides the Insert menu.
    /// </summary>
    private void UpdatePreviewMenuState()
    {
        string? ext = _fileOps.FilePath is not null
            ? Path.GetExtension(_fileOps.FilePath).ToLowerInvariant()
            : "";
        bool isMarkdown = ext is ".md" or ".markdown";
        _mnuPreview.Enabled = isMarkdown;
        _mnuInsert.Visible = isMarkdown;
    }

    /// <summary>
    /// Skipped while the status bar is hidden, so the labels can lag until the next UpdateUI after
    /// it is shown again.
    /// </summary>
    private void UpdateStatusBar()
    {
        if (!_statusStrip.Visible)
            return;

        int pos = _editor.CurrentPosition;
        int line = _editor.LineFromPosition(pos);
        int lineStart = _editor.Lines[line].Position;
        // Column is the offset from the line's start; a caret at 25 on a line starting at 20 gives
        // 5, displayed as "Col 6" because both line and column are shown 1-based.
        int col = pos - lineStart;

        _statusLine.Text = $"Ln {line + 1}";
        _statusCol.Text = $"Col {col + 1}";
        _statusChars.Text = $"Chars: {_editor.TextLength}";

        _statusEncoding.Text = _fileOps.GetEncodingDisplayName();
        _statusLineEnding.Text = _fileOps.LineEnding;

        int zoom = _editor.Zoom;
        // Each zoom step is counted as 10 percent on top of 100: a zoom of 3 shows 130% and -2
        // shows 80%.
        int pct = 100 + zoom * 10;
        _statusZoom.Text = $"{pct}%";
    }

    /// <summary>
    /// The submenu is rebuilt from scratch; entries show the file name, with the full path in Tag
    /// and the tooltip, and the separator and Clear item are added even when only the placeholder
    /// is shown.
    /// </summary>
    private void RebuildRecentFilesMenu()
    {
        _mnuRecentFiles.DropDownItems.Clear();

        var files = RecentFiles.GetFiles();
        if (files.Count == 0)
        {
            var none = new ToolStripMenuItem("No recent files") { Enabled = false };
            _mnuRecentFiles.DropDownItems.Add(none);
        }
        else
        {
            foreach (string file in files)
            {
                var item = new ToolStripMenuItem(Path.GetFileName(file))
                {
                    Tag = file,
                    ToolTipText = file
                };
                item.Click += OnRecentFileClick;
                _mnuRecentFiles.DropDownItems.Add(item);
            }
        }

        _mnuRecentFiles.DropDownItems.Add(new ToolStripSeparator());
        var clear = new ToolStripMenuItem("Clear Recent Files");
        clear.Click += (_, _) => RecentFiles.Clear();
        _mnuRecentFiles.DropDownItems.Add(clear);
    }

    /// <summary>
    /// Order is existence check, open warning, unsaved-changes prompt, then open; a file that has
    /// vanished is dropped from the recent list and reported.
    /// </summary>
    private void OnRecentFileClick(object? sender, EventArgs e)
    {
        if (sender is not ToolStripMenuItem item || item.Tag is not string path)
            return;

        try
        {
            if (!File.Exists(path))
            {
                RecentFiles.Remove(path);
                MessageBox.Show(this, $"File not found: {path}",
                    Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string? warning = FileOperations.GetOpenWarning(path);
            if (warning is not null)
            {
                var result = MessageBox.Show(this, warning, Strings.AppTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                    return;
            }
            if (!ConfirmUnsavedChanges())
                return;
            // No encoding is passed, unlike the startup open; afterwards auto-save is stopped and
            // reset, as for every opened file.
            _fileOps.Open(path);
            RecentFiles.Add(path);
            LoadCustomWindowTitle();
            _autoSave.Stop();
            _autoSave.Reset();
            _autoSave.ContentChanged = false;
            _mnuAutoSaveEnable.Checked = false;
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// The title is looked up by the real file path, or else by the auto-save file; with neither,
    /// the custom title is cleared without a title refresh here.
    /// </summary>
    private void LoadCustomWindowTitle()
    {
        string? path = _fileOps.FilePath ?? _autoSave.AutoSaveFilePath;
        if (path is null)
        {
            _customWindowTitle = null;
            return;
        }

        _customWindowTitle = FileMetadataStore.GetWindowTitle(path);
        UpdateTitle();
    }

    /// <summary>
    /// With a path, saves in place, clears the changed flag and bumps the file in recent files;
    /// untitled documents go to Save As. False signals cancel or failure to the closing logic.
    /// </summary>
    private bool PerformSave()
    {
        try
        {
            if (_fileOps.FilePath is not null)
            {
                _fileOps.Save();
                _autoSave.ContentChanged = false;
                RecentFiles.Add(_fileOps.FilePath);
                return true;
            }
            else
                return PerformSaveAs();
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Failed to save: " + ex.Message,
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }

    /// <summary>
    /// The dialog starts in the current file's folder with its name filled in; Cancel returns
    /// false, which keeps the window open when reached from closing.
    /// </summary>
    private bool PerformSaveAs()
    {
        using var dlg = new SaveFileDialog
        {
            Filter = SaveFileFilter,
            DefaultExt = "txt"
        };

        if (_fileOps.FilePath is not null)
        {
            dlg.InitialDirectory = Path.GetDirectoryName(_fileOps.FilePath);
            dlg.FileName = Path.GetFileName(_fileOps.FilePath);
        }

        if (dlg.ShowDialog(this) != DialogResult.OK)
            return false;

        try
        {
            _fileOps.SaveAs(dlg.FileName);
            _autoSave.ContentChanged = false;
            _autoSave.ResetEfs();
            RecentFiles.Add(dlg.FileName);

            // Three outcomes: a Yes to the question redirects auto-save to the saved file;
            // otherwise AutoSaveAutoRedirect can still redirect it, even after a No; failing both,
            // auto-save stops and is unchecked.
            bool keepAutoSave = false;
            if (SettingsManager.Current.AutoSaveAskOnSaveAs)
            {
                keepAutoSave = MessageBox.Show(this,
                    $"Would you like to keep auto-save ON?\n\nThis will overwrite your file {dlg.FileName}",
                    "Keep Auto-Save?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }

            if (keepAutoSave)
            {
                _autoSave.AutoSaveFilePath = dlg.FileName;
                return true;
            }

            if (SettingsManager.Current.AutoSaveAutoRedirect)
            {
                _autoSave.AutoSaveFilePath = dlg.FileName;
                return true;
            }

            _autoSave.Stop();
            _mnuAutoSaveEnable.Checked = false;
            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Failed to save: " + ex.Message,
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }

    /// <summary>
    /// The previous document is kept if the user cancels or a save fails. ContentChanged is cleared
    /// after NewDocument, since emptying the editor fires TextChanged.
    /// </summary>
    private void OnNew(object? sender, EventArgs e)
    {
        if (!ConfirmUnsavedChanges())
            return;
        _customWindowTitle = null;
        _fileOps.NewDocument();
        _autoSave.Reset();
        _autoSave.ContentChanged = false;
        if (SettingsManager.Current.AutoSaveEnabled)
            _autoSave.Start(restoreContent: false);
        // The check mirrors the manager's Enabled state after the Start attempt, not the setting
        // itself.
        _mnuAutoSaveEnable.Checked = _autoSave.Enabled;
    }

    /// <summary>
    /// Opens another window by launching this same executable again with no arguments, so each
    /// window runs in its own process.
    /// </summary>
    private void OnNewWindow(object? sender, EventArgs e)
    {
        var exePath = Application.ExecutablePath;
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exePath)
        {
            UseShellExecute = true
        });
    }

    /// <summary>
    /// The file is picked and its warning answered before any unsaved-changes prompt, so cancelling
    /// the picker never asks about the current document.
    /// </summary>
    private void OnOpen(object? sender, EventArgs e)
    {
        using var dlg = new OpenFileDialog { Filter = OpenFileFilter };
        if (dlg.ShowDialog(this) != DialogResult.OK)
            return;

        try
        {
            string? warning = FileOperations.GetOpenWarning(dlg.FileName);
            if (warning is not null)
            {
                var result = MessageBox.Show(this, warning, Strings.AppTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                    return;
            }

            if (!ConfirmUnsavedChanges())
                return;
            _fileOps.Open(dlg.FileName);
            RecentFiles.Add(dlg.FileName);
            LoadCustomWindowTitle();
            _autoSave.Stop();
            _autoSave.Reset();
            _autoSave.ContentChanged = false;
            _mnuAutoSaveEnable.Checked = false;
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Untitled documents go straight to Save As; PerformSave catches errors thrown by Save.
    /// </summary>
    private void OnSave(object? sender, EventArgs e)
    {
        if (_fileOps.FilePath is null)
            PerformSaveAs();
        else
            PerformSave();
    }

    private void OnSaveAs(object? sender, EventArgs e) => PerformSaveAs();

    /// <summary>
    /// Writes the text to another file through SaveCopy; this handler leaves recent files, the
    /// changed flag and auto-save untouched.
    /// </summary>
    private void OnSaveCopy(object? sender, EventArgs e)
    {
        using var dlg = new SaveFileDialog
        {
            Filter = SaveFileFilter,
            DefaultExt = "txt"
        };

        if (_fileOps.FilePath is not null)
        {
            dlg.InitialDirectory = Path.GetDirectoryName(_fileOps.FilePath);
            dlg.FileName = Path.GetFileName(_fileOps.FilePath);
        }

        if (dlg.ShowDialog(this) != DialogResult.OK)
            return;

        try
        {
            _fileOps.SaveCopy(dlg.FileName);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Failed to save copy: " + ex.Message,
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void OnPageSetup(object? sender, EventArgs e) => _printManager.ShowPageSetup(this);

    /// <summary>
    /// The current path, possibly null for untitled text, is passed along with the print request.
    /// </summary>
    private void OnPrint(object? sender, EventArgs e) => _printManager.ShowPrint(this, _fileOps.FilePath);

    private void OnUndo(object? sender, EventArgs e) => _editor.Undo();

    private void OnRedo(object? sender, EventArgs e) => _editor.Redo();

    private void OnCut(object? sender, EventArgs e) => _editor.Cut();

    private void OnCopy(object? sender, EventArgs e) => _editor.Copy();

    private void OnPaste(object? sender, EventArgs e) => _editor.Paste();

    /// <summary>
    /// An empty document copies nothing and shows nothing; clipboard errors are reported.
    /// </summary>
    private void OnCopyAll(object? sender, EventArgs e)
    {
        try
        {
            if (!string.IsNullOrEmpty(_editor.Text))
                SafeClipboard.SetText(_editor.Text);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Failed to copy text to clipboard: " + ex.Message,
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// An empty or missing clipboard text shows a notice and leaves the document as it was.
    /// </summary>
    private void OnPasteAll(object? sender, EventArgs e)
    {
        try
        {
            string? clipboardText = SafeClipboard.GetText();
            if (string.IsNullOrEmpty(clipboardText))
            {
                MessageBox.Show(this, "No text in clipboard!",
                    Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Paste All replaces the whole text rather than inserting at the caret. With auto-save
            // on, the session is reset and marked changed so the next tick writes the new text;
            // without it, the flag follows the document, so closing still asks about the new text.
            _editor.Text = clipboardText;
            if (_autoSave.Enabled)
            {
                _autoSave.Reset();
                _autoSave.MarkChanged();
            }
            else
            {
                _autoSave.ContentChanged = _fileOps.IsDirty;
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Failed to paste text from clipboard: " + ex.Message,
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// With a selection, it removes the selection; without one, it removes one position after the
    /// caret.
    /// </summary>
    private void OnDelete(object? sender, EventArgs e)
    {
        if (_editor.SelectionStart != _editor.SelectionEnd)
            _editor.ReplaceSelection("");
        else
            _editor.DeleteRange(_editor.CurrentPosition, 1);
    }

    /// <summary>
    /// A closed dialog is disposed, so a new one is built and bound to the same editor.
    /// </summary>
    private FindReplaceDialog EnsureFindReplace()
    {
        if (_findReplace is null || _findReplace.IsDisposed)
        {
            _findReplace = new FindReplaceDialog(_editor);
        }
        return _findReplace;
    }

    /// <summary>
    /// A selection is used as the search term only when it is non-empty and on a single line. Tab 0
    /// is used for Find, 1 for Replace and 2 for Go To Line, and Show with an owner keeps the
    /// dialog modeless above this form.
    /// </summary>
    private void OnFind(object? sender, EventArgs e)
    {
        var dlg = EnsureFindReplace();
        string selected = _editor.SelectedText;
        if (!string.IsNullOrEmpty(selected) && !selected.Contains('\n'))
            dlg.SetSearchTerm(selected);
        dlg.ShowTab(0);
        dlg.Show(this);
        dlg.Activate();
    }

    /// <summary>
    /// May create the dialog without showing it, then searches with whatever term it holds.
    /// </summary>
    private void OnFindNext(object? sender, EventArgs e)
    {
        EnsureFindReplace().FindNext();
    }

    private void OnFindPrevious(object? sender, EventArgs e)
    {
        EnsureFindReplace().FindPrevious();
    }

    private void OnReplace(object? sender, EventArgs e)
    {
        var dlg = EnsureFindReplace();
        string selected = _editor.SelectedText;
        if (!string.IsNullOrEmpty(selected) && !selected.Contains('\n'))
            dlg.SetSearchTerm(selected);
        dlg.ShowTab(1);
        dlg.Show(this);
        dlg.Activate();
    }

    private void OnGoToLine(object? sender, EventArgs e)
    {
        var dlg = EnsureFindReplace();
        dlg.ShowTab(2);
        dlg.Show(this);
        dlg.Activate();
    }

    private void OnSelectAll(object? sender, EventArgs e) => _editor.SelectAll();

    /// <summary>
    /// Hour without a leading zero, minutes and the AM/PM designator, then month/day/four-digit
    /// year; the designator follows the current culture. The text replaces any selection or goes in
    /// at the caret.
    /// </summary>
    private void OnTimeDate(object? sender, EventArgs e)
    {
        string dt = DateTime.Now.ToString("h:mm tt M/d/yyyy");
        _editor.ReplaceSelection(dt);
    }

    /// <summary>
    /// Invariant casing keeps results the same whatever the user's culture; an empty selection is
    /// left alone.
    /// </summary>
    private void OnUpperCase(object? sender, EventArgs e)
    {
        string sel = _editor.SelectedText;
        if (!string.IsNullOrEmpty(sel))
            _editor.ReplaceSelection(sel.ToUpperInvariant());
    }

    private void OnLowerCase(object? sender, EventArgs e)
    {
        string sel = _editor.SelectedText;
        if (!string.IsNullOrEmpty(sel))
            _editor.ReplaceSelection(sel.ToLowerInvariant());
    }

    /// <summary>
    /// CheckOnClick has already flipped Checked before Click fires, so this reads the new state.
    /// </summary>
    private void OnWordWrap(object? sender, EventArgs e)
    {
        bool wrap = _mnuWordWrap.Checked;
        _editor.WrapMode = wrap ? WrapMode.Word : WrapMode.None;
        SettingsManager.Save(SettingsManager.Current with { WordWrap = wrap });
    }

    /// <summary>
    /// The dialog opens with the stored font; a family or size that cannot build a font falls back
    /// to Consolas 11. The choice is saved and the editor restyled through ApplySyntax, not by
    /// setting a font here.
    /// </summary>
    private void OnFont(object? sender, EventArgs e)
    {
        using var dlg = new FontDialog();
        try
        {
            dlg.Font = new Font(SettingsManager.Current.FontFamily, (float)SettingsManager.Current.FontSize);
        }
        catch
        {
            dlg.Font = new Font("Consolas", 11f);
        }

        if (dlg.ShowDialog(this) != DialogResult.OK)
            return;

        SettingsManager.Save(SettingsManager.Current with
        {
            FontFamily = dlg.Font.Name,
            FontSize = dlg.Font.Size
        });
        ApplySyntax();
    }

    /// <summary>
    /// Tags hold 2, 4 or 8 as integers set in the designer; a sender without an int Tag changes
    /// nothing.
    /// </summary>
    private void OnTabSize(object? sender, EventArgs e)
    {
        if (sender is ToolStripMenuItem item && item.Tag is int size)
        {
            _editor.TabWidth = size;
            UpdateTabSizeChecks(size);
            SettingsManager.Save(SettingsManager.Current with { TabSize = size });
        }
    }

    /// <summary>
    /// A stored size other than 2, 4 or 8, such as 3, leaves all three unchecked.
    /// </summary>
    private void UpdateTabSizeChecks(int size)
    {
        _mnuTabSize2.Checked = size == 2;
        _mnuTabSize4.Checked = size == 4;
        _mnuTabSize8.Checked = size == 8;
    }

    /// <summary>
    /// The formatter is chosen by the saved file's extension; untitled text gets the not-available
    /// message. Parse errors are reported and the text is left unchanged.
    /// </summary>
    private void OnFormatDocument(object? sender, EventArgs e)
    {
        string? ext = _fileOps.FilePath is not null
            ? Path.GetExtension(_fileOps.FilePath).ToLowerInvariant()
            : "";
        string text = _editor.Text;
        try
        {
            string formatted;
            if (ext == ".json")
            {
                using var doc = System.Text.Json.JsonDocument.Parse(text);
                // Re-serializing the parsed document writes it indented by two spaces.
                formatted = System.Text.Json.JsonSerializer.Serialize(doc,
                    new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
            }
            else if (ext is ".xml" or ".svg" or ".xsd" or ".xaml" or ".xslt" or
                     ".slnx" or ".csproj" or ".config" or ".props" or ".targets")
            {
                var doc = System.Xml.Linq.XDocument.Parse(text);
                // XDocument.ToString indents but omits the declaration, so any declaration is
                // written back in front on its own line.
                formatted = doc.Declaration is not null
                    ? doc.Declaration.ToString() + Environment.NewLine + doc.ToString()
                    : doc.ToString();
            }
            else
            {
                MessageBox.Show(this, "Format Document is only available for JSON and XML files.",
                    "Format Document", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Assigning only on change avoids a needless replace of the whole text, which would
            // fire TextChanged and mark it changed.
            if (formatted != text)
                _editor.Text = formatted;
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, $"Failed to format document:\n{ex.Message}",
                "Format Document", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private void OnZoomIn(object? sender, EventArgs e)
    {
        _editor.ZoomIn();
        UpdateStatusBar();
    }

    private void OnZoomOut(object? sender, EventArgs e)
    {
        _editor.ZoomOut();
        UpdateStatusBar();
    }

    private void OnZoomRestore(object? sender, EventArgs e)
    {
        // Zoom 0 is the default size, shown as 100%; these handlers refresh the status bar
        // themselves to show the new percentage.
        _editor.Zoom = 0;
        UpdateStatusBar();
    }

    /// <summary>
    /// CheckOnClick already toggled the item; the new state is applied and persisted.
    /// </summary>
    private void OnStatusBar(object? sender, EventArgs e)
    {
        _statusStrip.Visible = _mnuStatusBar.Checked;
        SettingsManager.Save(SettingsManager.Current with { ShowStatusBar = _mnuStatusBar.Checked });
    }

    private void OnLineNumbers(object? sender, EventArgs e)
    {
        bool show = _mnuLineNumbers.Checked;
        _editor.Margins[0].Width = show ? 40 : 0;
        SettingsManager.Save(SettingsManager.Current with { ShowLineNumbers = show });
    }

    /// <summary>
    /// Not persisted: the constructor always starts with the item unchecked.
    /// </summary>
    private void OnAlwaysOnTop(object? sender, EventArgs e)
    {
        TopMost = _mnuAlwaysOnTop.Checked;
    }

    /// <summary>
    /// Opacity below 1 means the mode is on, so the click turns it off. Turning on uses the
    /// percentage setting floored at 0.2: 80 gives 0.8, 15 gives 0.2.
    /// </summary>
    private void OnSemiTransparent(object? sender, EventArgs e)
    {
        if (Opacity < 1.0)
        {
            Opacity = 1.0;
            _mnuSemiTransparent.Checked = false;
        }
        else
        {
            double value = SettingsManager.Current.Opacity / 100.0;
            if (value < 0.2)
                value = 0.2;
            Opacity = value;
            _mnuSemiTransparent.Checked = true;
        }
    }

    /// <summary>
    /// Always-on-top is dropped while the input box is open and restored on every exit path. An
    /// empty title needs a confirmation whose default is No.
    /// </summary>
    private void OnSetWindowTitle(object? sender, EventArgs e)
    {
        bool wasTopMost = TopMost;
        if (wasTopMost)
            TopMost = false;

        string? input = ShowInputDialog(
            "Set Window Title",
            "Enter custom window title:",
            Text);

        if (input is null)
        {
            if (wasTopMost)
                TopMost = true;
            return;
        }

        if (input.Length == 0 && MessageBox.Show(this,
                "Set empty title?",
                "Are you sure?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.No)
        {
            if (wasTopMost)
                TopMost = true;
            return;
        }

        _customWindowTitle = input;
        Text = input;

        // The title is stored against the real file, else the auto-save file; an untitled document
        // with auto-save on but no file yet is written once first to get a path. With no path, the
        // title lasts only for this window.
        string? filePath = _fileOps.FilePath;
        if (string.IsNullOrEmpty(filePath))
        {
            if (_autoSave.Enabled && string.IsNullOrEmpty(_autoSave.AutoSaveFilePath))
                _autoSave.PerformAutoSave();
            filePath = _autoSave.AutoSaveFilePath;
        }
        if (!string.IsNullOrEmpty(filePath))
            FileMetadataStore.SetWindowTitle(filePath, input);

        if (wasTopMost)
            TopMost = true;
    }

    /// <summary>
    /// Prefers the real file, then an existing auto-save file. Otherwise, with a usable directory,
    /// it starts auto-save if off, marks changed, writes one snapshot, and stops again if it was
    /// off. It returns null when no path came from this.
    /// </summary>
    private string? EnsureFilePath()
    {
        if (_fileOps.FilePath is not null)
            return _fileOps.FilePath;

        if (!string.IsNullOrEmpty(_autoSave.AutoSaveFilePath))
            return _autoSave.AutoSaveFilePath;

        if (!string.IsNullOrEmpty(_autoSave.AutoSaveDirectory) && PrepareAutoSaveDir())
        {
            bool wasEnabled = _autoSave.Enabled;
            if (!wasEnabled)
                _autoSave.Start(restoreContent: false);
            _autoSave.MarkChanged();
            _autoSave.PerformAutoSave();
            if (!wasEnabled)
                _autoSave.Stop();
        }

        return _autoSave.AutoSaveFilePath;
    }

    /// <summary>
    /// EnsureFilePath may write an auto-save file as a side effect before the path is copied.
    /// </summary>
    private void OnCopyFilePath(object? sender, EventArgs e)
    {
        try
        {
            string? path = EnsureFilePath();
            if (path is null)
            {
                MessageBox.Show(this, "No file path available. Save the file first.",
                    Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            SafeClipboard.SetText(path);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Failed to copy file path to clipboard: " + ex.Message,
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// An existing file opens Explorer with that file selected; otherwise its folder opens if it
    /// exists, and if neither exists nothing happens.
    /// </summary>
    private void OnOpenFileLocation(object? sender, EventArgs e)
    {
        string? path = EnsureFilePath();
        if (path is null)
        {
            MessageBox.Show(this, "No file path available. Save the file first.",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        try
        {
            if (File.Exists(path))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe", $"/select,\"{path}\"")
                {
                    UseShellExecute = true
                });
            }
            else
            {
                string? dir = Path.GetDirectoryName(path);
                if (dir is not null && Directory.Exists(dir))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe", $"\"{dir}\"")
                    {
                        UseShellExecute = true
                    });
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Only for saved Markdown files; the preview form receives the path in fresh startup options
    /// with no encoding, line or read-only flag, not the editor text.
    /// </summary>
    private void OnPreview(object? sender, EventArgs e)
    {
        string? path = _fileOps.FilePath;
        if (path is null || Path.GetExtension(path).ToLowerInvariant() is not (".md" or ".markdown"))
        {
            MessageBox.Show(this, "Markdown preview is only available for .md and .markdown files.",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        var opts = new StartupOptions(path, null, null, false, false);
        var form = new MarkdownPreviewForm(opts);
        form.Show();
    }

    /// <summary>
    /// Returns null when cancelled or closed, otherwise the text, which may be empty. Enter and
    /// Escape map to OK and Cancel, and the default text starts selected so typing replaces it.
    /// </summary>
    private static string? ShowInputDialog(string title, string prompt, string defaultValue)
    {
        using var form = new Form();
        form.Text = title;
        form.ClientSize = new Size(350, 120);
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.StartPosition = FormStartPosition.CenterParent;
        form.MaximizeBox = false;
        form.MinimizeBox = false;

        var label = new Label { Text = prompt, Left = 12, Top = 12, AutoSize = true };
        var textBox = new TextBox { Left = 12, Top = 36, Width = 322, Text = defaultValue };
        var okBtn = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 170, Top = 72, Width = 80 };
        var cancelBtn = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 254, Top = 72, Width = 80 };

        form.Controls.Add(label);
        form.Controls.Add(textBox);
        form.Controls.Add(okBtn);
        form.Controls.Add(cancelBtn);
        form.AcceptButton = okBtn;
        form.CancelButton = cancelBtn;

        textBox.SelectAll();
        return form.ShowDialog() == DialogResult.OK ? textBox.Text : null;
    }

    /// <summary>
    /// The whole image file is read and embedded as a data URI, such as "data:image/png;base64,"
    /// followed by the encoded bytes; cancelling the alt text dialog aborts, but an empty alt text
    /// is allowed.
    /// </summary>
    private void OnInsertImageEmbed(object? sender, EventArgs e)
    {
        using var fileDlg = new OpenFileDialog
        {
            Filter = ImageFileFilter,
            Title = "Select Image to Embed"
        };

        if (fileDlg.ShowDialog(this) != DialogResult.OK)
            return;

        string altText = Path.GetFileNameWithoutExtension(fileDlg.FileName);
        string? alt = ShowInputDialog("Insert Image", "Alt text:", altText);
        if (alt is null)
            return;

        try
        {
            string base64 = Convert.ToBase64String(File.ReadAllBytes(fileDlg.FileName));
            string mime = GetMimeType(fileDlg.FileName);
            string uri = $"data:{mime};base64,{base64}";

            _editor.ReplaceSelection(FormatImageMarkup(alt, uri));
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, $"Failed to embed image:\n{ex.Message}",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void OnInsertImageFromUrl(object? sender, EventArgs e)
    {
        string? url = ShowInputDialog("Insert Image from URL", "Image URL:", "https://");
        if (url is null or "" or "https://")
            return;

        string? alt = ShowInputDialog("Insert Image", "Alt text:", "image");
        if (alt is null)
            return;

        _editor.ReplaceSelection(FormatImageMarkup(alt, url));
    }

    private void OnInsertImageFromPath(object? sender, EventArgs e)
    {
        using var fileDlg = new OpenFileDialog
        {
            Filter = ImageFileFilter,
            Title = "Select Image File"
        };

        if (fileDlg.ShowDialog(this) != DialogResult.OK)
            return;

        string altText = Path.GetFileNameWithoutExtension(fileDlg.FileName);
        string? alt = ShowInputDialog("Insert Image", "Alt text:", altText);
        if (alt is null)
            return;

        // Inserts the picked file's full path as the image source.
        _editor.ReplaceSelection(FormatImageMarkup(alt, fileDlg.FileName));
    }

    /// <summary>
    /// For alt "logo" and source "a.png" this gives ![logo](a.png) in Markdown form, or &lt;img
    /// src="a.png" alt="logo" /&gt; when the HTML setting is on.
    /// </summary>
    private static string FormatImageMarkup(string alt, string src)
    {
        bool asHtml = SettingsManager.Current.ImageInsertAsHtml;
        return asHtml
            ? $"<img src=\"{src}\" alt=\"{alt}\" />"
            : $"![{alt}]({src})";
    }

    /// <summary>
    /// The extension is lower-cased before matching; any extension not listed yields
    /// application/octet-stream.
    /// </summary>
    private static string GetMimeType(string filePath)
    {
        string ext = Path.GetExtension(filePath).ToLowerInvariant();
        return ext switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".gif" => "image/gif",
            ".bmp" => "image/bmp",
            ".svg" => "image/svg+xml",
            ".webp" => "image/webp",
            ".ico" => "image/x-icon",
            ".tif" or ".tiff" => "image/tiff",
            _ => "application/octet-stream"
        };
    }

    private const string ImageFileFilter = "Image Files|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.svg;*.webp;*.ico;*.tiff;*.tif|All Files|*.*";

    /// <summary>
    /// CheckOnClick has already toggled the item; without a directory the check is undone and
    /// nothing starts.
    /// </summary>
    private void OnAutoSaveEnable(object? sender, EventArgs e)
    {
        if (_mnuAutoSaveEnable.Checked)
        {
            if (string.IsNullOrEmpty(_autoSave.AutoSaveDirectory))
            {
                _mnuAutoSaveEnable.Checked = false;
                return;
            }
            _autoSave.Start(restoreContent: false);
        }
        else
        {
            _autoSave.Stop();
        }
    }

    /// <summary>
    /// Stores the new directory and re-enables the Enable item that ResolveAutoSaveDirectory
    /// disabled; it neither creates the directory nor starts auto-save.
    /// </summary>
    private void OnAutoSaveSetDir(object? sender, EventArgs e)
    {
        using var dlg = new FolderBrowserDialog { Description = "Select directory where temporary files will be stored.", ShowNewFolderButton = true };
        if (dlg.ShowDialog(this) != DialogResult.OK)
            return;
        _autoSave.AutoSaveDirectory = dlg.SelectedPath;
        SettingsManager.Save(SettingsManager.Current with { AutoSaveDirectory = dlg.SelectedPath });
        _mnuAutoSaveEnable.Enabled = true;
    }

    /// <summary>
    /// Does nothing without an auto-save file; the confirmation defaults to No, and a null load
    /// result leaves the text unchanged.
    /// </summary>
    private void OnAutoSaveLoadLast(object? sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(_autoSave.AutoSaveFilePath))
            return;

        var result = MessageBox.Show(this,
            "Reload from last auto-save?",
            "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        if (result == DialogResult.No)
            return;

        string? content = _autoSave.LoadAutoSave();
        if (content is not null)
        {
            _editor.Text = content;
        }
    }

    /// <summary>
    /// Gathers the auto-save file and the real file, listing the real one only when it differs.
    /// Unless DestroyNoConfirm is set, confirmation defaults to No.
    /// </summary>
    private void OnDestroyDocument(object? sender, EventArgs e)
    {
        string? path = _autoSave.AutoSaveFilePath;
        string? actualPath = _fileOps.FilePath;

        if (!SettingsManager.Current.DestroyNoConfirm)
        {
            var files = new List<string>();
            if (!string.IsNullOrEmpty(path))
                files.Add(path);
            if (!string.IsNullOrEmpty(actualPath) && actualPath != path)
                files.Add(actualPath);

            var result = MessageBox.Show(
                $"Destroy this document and close this window?\nThese files will be deleted:\n{string.Join(Environment.NewLine, files)}",
                "Are you sure?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result != DialogResult.Yes)
                return;
        }

        // Auto-save is stopped and the flag cleared before deleting, so no tick rewrites a file
        // and the closing handler asks nothing.
        _autoSave.Stop();
        _autoSave.ContentChanged = false;

        // Null paths become empty strings, which TryDeleteFile skips.
        TryDeleteFile(path ?? "");
        if (actualPath != path)
            TryDeleteFile(actualPath ?? "");

        Close();
    }

    /// <summary>
    /// Untitled text cannot be handed over. Only the quoted path is passed, so Notepad shows the
    /// file as saved on disk.
    /// </summary>
    private void OnOpenInNotepad(object? sender, EventArgs e)
    {
        if (_fileOps.FilePath is null)
        {
            MessageBox.Show(this, "Save the file first.", Strings.AppTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("notepad.exe",
                $"\"{_fileOps.FilePath}\"")
            {
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// The executable comes from the ExternalEditorPath setting; an empty or invalid setting
    /// surfaces as a launch error message.
    /// </summary>
    private void OnOpenInExternalEditor(object? sender, EventArgs e)
    {
        if (_fileOps.FilePath is null)
        {
            MessageBox.Show(this, "Save the file first.", Strings.AppTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(SettingsManager.Current.ExternalEditorPath,
                $"\"{_fileOps.FilePath}\"")
            {
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Failed to launch external editor: " + ex.Message,
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// The dialog applies nothing here; changes it saves reach this form through OnSettingsChanged.
    /// </summary>
    private void OnOptions(object? sender, EventArgs e)
    {
        using var dlg = new OptionsDialog();
        dlg.ShowDialog(this);
    }

    /// <summary>
    /// A packaged app only shows guidance. Otherwise, after a Yes, per-user class keys map .nstxt
    /// to a program id whose icon is the executable's first icon and whose open command passes the
    /// file as %1.
    /// </summary>
    private void OnRegisterFileAssociations(object? sender, EventArgs e)
    {
        if (AppPackage.IsPackaged)
        {
            MessageBox.Show(this,
                "Registering file associations is only available in the standalone version of NotepadSharp, not in the version installed from the Microsoft Store, for technical reasons.\n\n"
                + "For the Store version, use Windows Settings > Apps > Default apps to choose which file types NotepadSharp opens.\n\n"
                + "The standalone version is always available from https://downloads.example.",
                "Register File Associations", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        var result = MessageBox.Show(this,
            "Register .nstxt file extension to open with NotepadSharp?",
            "Register File Associations", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (result != DialogResult.Yes)
            return;

        try
        {
            string exePath = Application.ExecutablePath;
            const string progId = "NotepadSharp.nstxt";
            using (var extKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\.nstxt"))
                extKey.SetValue("", progId);
            using (var progKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + progId))
            {
                progKey.SetValue("", "NotepadSharp Document");
                using (var iconKey = progKey.CreateSubKey("DefaultIcon"))
                    iconKey.SetValue("", $"\"{exePath}\",0");
                using (var cmdKey = progKey.CreateSubKey(@"shell\open\command"))
                    cmdKey.SetValue("", $"\"{exePath}\" \"%1\"");
            }
            MessageBox.Show(this, "File association for .nstxt registered successfully.",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, $"Failed to register file association:\n{ex.Message}",
                Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void OnAbout(object? sender, EventArgs e)
    {
        using var dlg = new AboutDialog();
        dlg.ShowDialog(this);
    }

    /// <summary>
    /// The previous status menu is disposed first. Both submenus list the same options with the
    /// code in Tag; the menu opens at the label's top-left corner, converted from strip to screen
    /// coordinates.
    /// </summary>
    private void OnEncodingClick(object? sender, EventArgs e)
    {
        _statusMenu?.Dispose();
        var menu = _statusMenu = new ContextMenuStrip();

        var reopenSub = new ToolStripMenuItem("Reopen with Encoding");
        foreach (var (name, code) in GetEncodingOptions())
        {
            var item = new ToolStripMenuItem(name) { Tag = code };
            item.Click += OnReopenWithEncoding;
            reopenSub.DropDownItems.Add(item);
        }
        menu.Items.Add(reopenSub);

        var saveSub = new ToolStripMenuItem("Save with Encoding");
        foreach (var (name, code) in GetEncodingOptions())
        {
            var item = new ToolStripMenuItem(name) { Tag = code };
            item.Click += OnSaveWithEncoding;
            saveSub.DropDownItems.Add(item);
        }
        menu.Items.Add(saveSub);

        var screen = _statusStrip.PointToScreen(new Point(_statusEncoding.Bounds.Left, _statusEncoding.Bounds.Top));
        menu.Show(screen);
    }

    /// <summary>
    /// The code strings are passed as is to Open when reopening, and mapped through
    /// ResolveEncodingFromCode when saving.
    /// </summary>
    private static (string Name, string Code)[] GetEncodingOptions() =>
    [
        ("UTF-8", "utf-8"),
        ("UTF-8 BOM", "utf-8-bom"),
        ("UTF-16 LE", "utf-16le"),
        ("UTF-16 BE", "utf-16be"),
        ("ANSI", "ansi"),
    ];

    /// <summary>
    /// Reopening discards unsaved edits after a confirmation and reloads the same path decoded with
    /// the chosen code; an untitled document has nothing to reopen.
    /// </summary>
    private void OnReopenWithEncoding(object? sender, EventArgs e)
    {
        if (sender is not ToolStripMenuItem item || item.Tag is not string encoding)
            return;

        if (_fileOps.FilePath is null)
        {
            MessageBox.Show(this, "No file to reopen.", Strings.AppTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        var result = MessageBox.Show(this,
            $"Discard current changes and reopen as {encoding.ToUpperInvariant()}?",
            "Reopen with Encoding", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (result != DialogResult.Yes)
            return;

        try
        {
            // The same file stays read-only when it was.
            bool readOnly = _editor.ReadOnly;
            _fileOps.Open(_fileOps.FilePath, encoding);
            _editor.ReadOnly = readOnly;
            _autoSave.ContentChanged = false;
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Strings.AppTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// The encoding is changed at once; a saved file is written again without confirmation, while
    /// untitled text keeps the setting for its first save.
    /// </summary>
    private void OnSaveWithEncoding(object? sender, EventArgs e)
    {
        if (sender is not ToolStripMenuItem item || item.Tag is not string encoding)
            return;

        _fileOps.FileEncoding = ResolveEncodingFromCode(encoding);
        UpdateStatusBar();

        if (_fileOps.FilePath is not null)
        {
            try
            {
                _fileOps.Save();
                _autoSave.ContentChanged = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Failed to save: " + ex.Message,
                    Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// utf-8 and any unknown code give UTF-8 without a byte order mark, while utf-8-bom turns the
    /// mark on; the other codes map to the UTF-16 encodings or the ANSI encoding.
    /// </summary>
    private static System.Text.Encoding ResolveEncodingFromCode(string code) => code.ToLowerInvariant() switch
    {
        "utf-8" => new System.Text.UTF8Encoding(false),
        "utf-8-bom" => new System.Text.UTF8Encoding(true),
        "utf-16le" => System.Text.Encoding.Unicode,
        "utf-16be" => System.Text.Encoding.BigEndianUnicode,
        "ansi" => EncodingDetector.Ansi,
        _ => new System.Text.UTF8Encoding(false),
    };

    /// <summary>
    /// Built like the encoding menu: the previous menu is disposed, and this one opens at the
    /// line-ending label.
    /// </summary>
    private void OnLineEndingClick(object? sender, EventArgs e)
    {
        _statusMenu?.Dispose();
        var menu = _statusMenu = new ContextMenuStrip();

        var toCrlf = new ToolStripMenuItem("Convert to CRLF");
        toCrlf.Click += (_, _) => ConvertLineEndings("CRLF");
        menu.Items.Add(toCrlf);

        var toLf = new ToolStripMenuItem("Convert to LF");
        toLf.Click += (_, _) => ConvertLineEndings("LF");
        menu.Items.Add(toLf);

        var screen = _statusStrip.PointToScreen(new Point(_statusLineEnding.Bounds.Left, _statusLineEnding.Bounds.Top));
        menu.Show(screen);
    }

    /// <summary>
    /// Records the label in FileOperations, sets the mode for new line breaks, then converts
    /// existing ones; any value other than "LF" means CRLF.
    /// </summary>
    private void ConvertLineEndings(string lineEnding)
    {
        _fileOps.LineEnding = lineEnding;
        _editor.EolMode = lineEnding == "LF" ? Eol.Lf : Eol.CrLf;
        _editor.ConvertEols(_editor.EolMode);
        UpdateStatusBar();
    }

    /// <summary>
    /// Only file drops are accepted, with the copy effect; other data shows the no-drop cursor.
    /// </summary>
    private void Editor_DragEnter(object? sender, DragEventArgs e)
    {
        if (e.Data?.GetDataPresent(DataFormats.FileDrop) ?? false)
            e.Effect = DragDropEffects.Copy;
    }

    /// <summary>
    /// Each dropped file opens in a new process with its path quoted, leaving this window's
    /// document alone; a failed launch is reported and the loop continues.
    /// </summary>
    private void Editor_DragDrop(object? sender, DragEventArgs e)
    {
        if (e.Data?.GetData(DataFormats.FileDrop) is not string[] files)
            return;

        foreach (string file in files)
        {
            try
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo(
                    Application.ExecutablePath, $"\"{file}\"");
                startInfo.UseShellExecute = true;
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $"Failed to open {file}: {ex.Message}",
                    Strings.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Reapplies every persisted view setting so all windows follow a settings save. Opacity
    /// changes only while semi-transparent, using the same 0.2 floor, and the interval is converted
    /// from seconds to milliseconds.
    /// </summary>
    private void OnSettingsChanged()
    {
        var settings = SettingsManager.Current;

        ApplySyntax();

        _editor.WrapMode = settings.WordWrap ? WrapMode.Word : WrapMode.None;
        _mnuWordWrap.Checked = settings.WordWrap;
        _editor.Margins[0].Width = settings.ShowLineNumbers ? 40 : 0;
        _mnuLineNumbers.Checked = settings.ShowLineNumbers;
        _statusStrip.Visible = settings.ShowStatusBar;
        _mnuStatusBar.Checked = settings.ShowStatusBar;
        _editor.TabWidth = settings.TabSize;
        UpdateTabSizeChecks(settings.TabSize);
        _editor.ViewWhitespace = settings.ShowWhitespace ? WhitespaceMode.VisibleAlways : WhitespaceMode.Invisible;

        if (Opacity < 1.0)
        {
            double val = settings.Opacity / 100.0;
            if (val < 0.2) val = 0.2;
            Opacity = val;
        }

        _autoSave.Interval = settings.AutoSaveIntervalSec * 1000;

        if (settings.ShowStatusBar)
            UpdateStatusBar();
    }

    /// <summary>
    /// The saved top-left picks the screen, and the nearest screen is used if it is off all of
    /// them. For a 0 to 1920 work area and width 800, a saved Left of 1900 exceeds 1870, so Left
    /// becomes 1120.
    /// </summary>
    private void RestoreWindowGeometry()
    {
        var s = SettingsManager.Current;
        Width = s.WindowWidth;
        Height = s.WindowHeight;

        if (s.WindowX is not null && s.WindowY is not null)
        {
            StartPosition = FormStartPosition.Manual;
            Left = s.WindowX.Value;
            Top = s.WindowY.Value;

            var screen = Screen.FromPoint(new Point(Left, Top)).WorkingArea;
            if (Left + Width < screen.Left + 50) Left = screen.Left;
            if (Left > screen.Right - 50) Left = screen.Right - Width;
            if (Top + Height < screen.Top + 50) Top = screen.Top;
            if (Top > screen.Bottom - 50) Top = screen.Bottom - Height;
        }
    }

    /// <summary>
    /// Skipped while maximized or minimized, so stored bounds always describe the normal window.
    /// </summary>
    private void SaveWindowGeometry()
    {
        if (WindowState != FormWindowState.Normal)
            return;

        SettingsManager.Save(SettingsManager.Current with
        {
            WindowWidth = Width,
            WindowHeight = Height,
            WindowX = Left,
            WindowY = Top
        });
    }

    /// <summary>
    /// Uses the icon associated with the executable; any failure keeps the default form icon.
    /// </summary>
    private void LoadAppIcon()
    {
        try
        {
            var icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            if (icon is not null)
                Icon = icon;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Untitled documents prompt only while auto-save is off, since otherwise auto-save holds them.
    /// The auto-save ContentChanged flag serves as the dirty flag here. Choosing Cancel, or a save
    /// that fails, keeps the window open.
    /// </summary>
    private void EditorForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        if (_fileOps.FilePath is null && _autoSave.Enabled)
            return;

        if (!_autoSave.ContentChanged)
            return;

        // Path.GetFileName returns null for a null path, so untitled documents are named
        // "Untitled".
        var result = MessageBox.Show(this,
            $"There are unsaved changes. Save {Path.GetFileName(_fileOps.FilePath) ?? "Untitled"} now?",
            Strings.AppTitle,
            MessageBoxButtons.YesNoCancel,
            MessageBoxIcon.Question);

        if (result == DialogResult.Cancel)
            e.Cancel = true;
        else if (result == DialogResult.Yes)
        {
            // For untitled text PerformSave opens Save As, so cancelling that dialog also keeps
            // the window open.
            if (!PerformSave())
                e.Cancel = true;
        }
    }

    /// <summary>
    /// Before New or Open replaces the document, unsaved changes are asked about as on closing.
    /// False means Cancel, or a save that failed, and the document stays.
    /// </summary>
    private bool ConfirmUnsavedChanges()
    {
        // A fresh args object lets the closing handler run outside a real close; the handler's
        // only output is Cancel.
        var closing = new FormClosingEventArgs(CloseReason.None, false);
        EditorForm_FormClosing(this, closing);
        return !closing.Cancel;
    }

    /// <summary>
    /// Disposes the designer's component container when present before the base form's own cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
            components.Dispose();
        base.Dispose(disposing);
    }
}
