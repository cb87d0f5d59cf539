namespace NotepadSharp.Forms;

partial class EditorForm
{
    private System.ComponentModel.IContainer? components = null;

    private void InitializeComponent()
    {
        _menuStrip = new MenuStrip();
        _mnuFile = new ToolStripMenuItem();
        _mnuNew = new ToolStripMenuItem();
        _mnuNewWindow = new ToolStripMenuItem();
        _mnuOpen = new ToolStripMenuItem();
        _mnuSave = new ToolStripMenuItem();
        _mnuSaveAs = new ToolStripMenuItem();
        _mnuSaveCopy = new ToolStripMenuItem();
        _fileSep1 = new ToolStripSeparator();
        _mnuPageSetup = new ToolStripMenuItem();
        _mnuPrint = new ToolStripMenuItem();
        _fileSep2 = new ToolStripSeparator();
        _mnuRecentFiles = new ToolStripMenuItem();
        _fileSep3 = new ToolStripSeparator();
        _mnuDestroy = new ToolStripMenuItem();
        _mnuEdit = new ToolStripMenuItem();
        _mnuUndo = new ToolStripMenuItem();
        _mnuRedo = new ToolStripMenuItem();
        _editSep1 = new ToolStripSeparator();
        _mnuCut = new ToolStripMenuItem();
        _mnuCopy = new ToolStripMenuItem();
        _mnuCopyAll = new ToolStripMenuItem();
        _mnuPaste = new ToolStripMenuItem();
        _mnuPasteAll = new ToolStripMenuItem();
        _mnuDelete = new ToolStripMenuItem();
        _editSep2 = new ToolStripSeparator();
        _mnuFind = new ToolStripMenuItem();
        _mnuFindNext = new ToolStripMenuItem();
        _mnuFindPrevious = new ToolStripMenuItem();
        _mnuReplace = new ToolStripMenuItem();
        _mnuGoToLine = new ToolStripMenuItem();
        _editSep3 = new ToolStripSeparator();
        _mnuSelectAll = new ToolStripMenuItem();
        _mnuTimeDate = new ToolStripMenuItem();
        _editSep4 = new ToolStripSeparator();
        _mnuUpperCase = new ToolStripMenuItem();
        _mnuLowerCase = new ToolStripMenuItem();
        _mnuInsert = new ToolStripMenuItem();
        _mnuInsertImage = new ToolStripMenuItem();
        _mnuInsertImageEmbed = new ToolStripMenuItem();
        _mnuInsertImageFromUrl = new ToolStripMenuItem();
        _mnuInsertImageFromPath = new ToolStripMenuItem();
        _mnuFormat = new ToolStripMenuItem();
        _mnuWordWrap = new ToolStripMenuItem();
        _mnuFont = new ToolStripMenuItem();
        _mnuTabSize = new ToolStripMenuItem();
        _mnuTabSize2 = new ToolStripMenuItem();
        _mnuTabSize4 = new ToolStripMenuItem();
        _mnuTabSize8 = new ToolStripMenuItem();
        _formatSep1 = new ToolStripSeparator();
        _mnuFormatDocument = new ToolStripMenuItem();
        _mnuView = new ToolStripMenuItem();
        _mnuZoomIn = new ToolStripMenuItem();
        _mnuZoomOut = new ToolStripMenuItem();
        _mnuZoomRestore = new ToolStripMenuItem();
        _viewSep1 = new ToolStripSeparator();
        _mnuSyntaxHighlighting = new ToolStripMenuItem();
        _viewSep2 = new ToolStripSeparator();
        _mnuStatusBar = new ToolStripMenuItem();
        _mnuLineNumbers = new ToolStripMenuItem();
        _viewSep3 = new ToolStripSeparator();
        _mnuAlwaysOnTop = new ToolStripMenuItem();
        _mnuSemiTransparent = new ToolStripMenuItem();
        _mnuSetWindowTitle = new ToolStripMenuItem();
        _viewSep4 = new ToolStripSeparator();
        _mnuCopyFilePath = new ToolStripMenuItem();
        _mnuOpenFileLocation = new ToolStripMenuItem();
        _viewSep5 = new ToolStripSeparator();
        _mnuPreview = new ToolStripMenuItem();
        _mnuTools = new ToolStripMenuItem();
        _mnuAutoSave = new ToolStripMenuItem();
        _mnuAutoSaveEnable = new ToolStripMenuItem();
        _mnuAutoSaveSetDir = new ToolStripMenuItem();
        _mnuAutoSaveLoadLast = new ToolStripMenuItem();
        _toolsSep1 = new ToolStripSeparator();
        _mnuOpenInNotepad = new ToolStripMenuItem();
        _mnuOpenInExternalEditor = new ToolStripMenuItem();
        _toolsSep2 = new ToolStripSeparator();
        _mnuOptions = new ToolStripMenuItem();
        _mnuHelp = new ToolStripMenuItem();
        _mnuRegisterAssoc = new ToolStripMenuItem();
        _helpSep1 = new ToolStripSeparator();
        _mnuAbout = new ToolStripMenuItem();
        _statusStrip = new StatusStrip();
        _statusSpacer = new ToolStripStatusLabel();
        _statusLine = new ToolStripStatusLabel();
        _statusCol = new ToolStripStatusLabel();
        _statusChars = new ToolStripStatusLabel();
        _statusEncoding = new ToolStripStatusLabel();
        _statusLineEnding = new ToolStripStatusLabel();
        _statusZoom = new ToolStripStatusLabel();
        _editor = new ScintillaNET.Scintilla();
        _menuStrip.SuspendLayout();
        _statusStrip.SuspendLayout();
        SuspendLayout();

        _menuStrip.Items.AddRange(new ToolStripItem[] { _mnuFile, _mnuEdit, _mnuInsert, _mnuFormat, _mnuView, _mnuTools, _mnuHelp });
        _menuStrip.Location = new Point(0, 0);
        _menuStrip.Name = "_menuStrip";
        _menuStrip.Size = new Size(800, 24);
        _menuStrip.TabIndex = 2;

        _mnuFile.DropDownItems.AddRange(new ToolStripItem[] { _mnuNew, _mnuNewWindow, _mnuOpen, _mnuSave, _mnuSaveAs, _mnuSaveCopy, _fileSep1, _mnuPageSetup, _mnuPrint, _fileSep2, _mnuRecentFiles, _fileSep3, _mnuDestroy });
        _mnuFile.Name = "_mnuFile";
        _mnuFile.Size = new Size(37, 20);
        _mnuFile.Text = "&File";

        _mnuNew.Name = "_mnuNew";
        _mnuNew.ShortcutKeys = Keys.Control | Keys.N;
        _mnuNew.Size = new Size(220, 22);
        _mnuNew.Text = "&New";
        _mnuNew.Click += OnNew;

        _mnuNewWindow.Name = "_mnuNewWindow";
        _mnuNewWindow.ShortcutKeys = Keys.Control | Keys.Shift | Keys.N;
        _mnuNewWindow.Size = new Size(220, 22);
        _mnuNewWindow.Text = "New &Window";
        _mnuNewWindow.Click += OnNewWindow;

        _mnuOpen.Name = "_mnuOpen";
        _mnuOpen.ShortcutKeys = Keys.Control | Keys.O;
        _mnuOpen.Size = new Size(220, 22);
        _mnuOpen.Text = "&Open...";
        _mnuOpen.Click += OnOpen;

        _mnuSave.Name = "_mnuSave";
        _mnuSave.ShortcutKeys = Keys.Control | Keys.S;
        _mnuSave.Size = new Size(220, 22);
        _mnuSave.Text = "&Save";
        _mnuSave.Click += OnSave;

        _mnuSaveAs.Name = "_mnuSaveAs";
        _mnuSaveAs.ShortcutKeys = Keys.Control | Keys.Shift | Keys.S;
        _mnuSaveAs.Size = new Size(220, 22);
        _mnuSaveAs.Text = "Save &As...";
        _mnuSaveAs.Click += OnSaveAs;

        _mnuSaveCopy.Name = "_mnuSaveCopy";
        _mnuSaveCopy.Size = new Size(220, 22);
        _mnuSaveCopy.Text = "Save Cop&y...";
        _mnuSaveCopy.Click += OnSaveCopy;

        _fileSep1.Name = "_fileSep1";
        _fileSep1.Size = new Size(217, 6);

        _mnuPageSetup.Name = "_mnuPageSetup";
        _mnuPageSetup.Size = new Size(220, 22);
        _mnuPageSetup.Text = "Page Set&up...";
        _mnuPageSetup.Click += OnPageSetup;

        _mnuPrint.Name = "_mnuPrint";
        _mnuPrint.ShortcutKeys = Keys.Control | Keys.P;
        _mnuPrint.Size = new Size(220, 22);
        _mnuPrint.Text = "&Print...";
        _mnuPrint.Click += OnPrint;

        _fileSep2.Name = "_fileSep2";
        _fileSep2.Size = new Size(217, 6);

        _mnuRecentFiles.Name = "_mnuRecentFiles";
        _mnuRecentFiles.Size = new Size(220, 22);
        _mnuRecentFiles.Text = "&Recent Files";

        _fileSep3.Name = "_fileSep3";
        _fileSep3.Size = new Size(217, 6);

        _mnuDestroy.Name = "_mnuDestroy";
        _mnuDestroy.ShortcutKeys = Keys.Alt | Keys.X;
        _mnuDestroy.Size = new Size(220, 22);
        _mnuDestroy.Text = "&Destroy";
        _mnuDestroy.Click += OnDestroyDocument;

        _mnuEdit.DropDownItems.AddRange(new ToolStripItem[] { _mnuUndo, _mnuRedo, _editSep1, _mnuCut, _mnuCopy, _mnuCopyAll, _mnuPaste, _mnuPasteAll, _mnuDelete, _editSep2, _mnuFind, _mnuFindNext, _mnuFindPrevious, _mnuReplace, _mnuGoToLine, _editSep3, _mnuSelectAll, _mnuTimeDate, _editSep4, _mnuUpperCase, _mnuLowerCase });
        _mnuEdit.Name = "_mnuEdit";
        _mnuEdit.Size = new Size(39, 20);
        _mnuEdit.Text = "&Edit";

        _mnuUndo.Name = "_mnuUndo";
        _mnuUndo.ShortcutKeys = Keys.Control | Keys.Z;
        _mnuUndo.Size = new Size(259, 22);
        _mnuUndo.Text = "&Undo";
        _mnuUndo.Click += OnUndo;

        _mnuRedo.Name = "_mnuRedo";
        _mnuRedo.ShortcutKeys = Keys.Control | Keys.Y;
        _mnuRedo.Size = new Size(259, 22);
        _mnuRedo.Text = "&Redo";
        _mnuRedo.Click += OnRedo;

        _editSep1.Name = "_editSep1";
        _editSep1.Size = new Size(256, 6);

        _mnuCut.Name = "_mnuCut";
        _mnuCut.ShortcutKeys = Keys.Control | Keys.X;
        _mnuCut.Size = new Size(259, 22);
        _mnuCut.Text = "Cu&t";
        _mnuCut.Click += OnCut;

        _mnuCopy.Name = "_mnuCopy";
        _mnuCopy.ShortcutKeys = Keys.Control | Keys.C;
        _mnuCopy.Size = new Size(259, 22);
        _mnuCopy.Text = "&Copy";
        _mnuCopy.Click += OnCopy;

        _mnuCopyAll.Name = "_mnuCopyAll";
        _mnuCopyAll.ShortcutKeys = Keys.Alt | Keys.C;
        _mnuCopyAll.Size = new Size(259, 22);
        _mnuCopyAll.Text = "Copy A&ll";
        _mnuCopyAll.Click += OnCopyAll;

        _mnuPaste.Name = "_mnuPaste";
        _mnuPaste.ShortcutKeys = Keys.Control | Keys.V;
        _mnuPaste.Size = new Size(259, 22);
        _mnuPaste.Text = "&Paste";
        _mnuPaste.Click += OnPaste;

        _mnuPasteAll.Name = "_mnuPasteAll";
        _mnuPasteAll.ShortcutKeys = Keys.Alt | Keys.V;
        _mnuPasteAll.Size = new Size(259, 22);
        _mnuPasteAll.Text = "Paste All";
        _mnuPasteAll.Click += OnPasteAll;

        _mnuDelete.Name = "_mnuDelete";
        _mnuDelete.Size = new Size(259, 22);
        _mnuDelete.Text = "De&lete";
        _mnuDelete.Click += OnDelete;

        _editSep2.Name = "_editSep2";
        _editSep2.Size = new Size(256, 6);

        _mnuFind.Name = "_mnuFind";
        _mnuFind.ShortcutKeys = Keys.Control | Keys.F;
        _mnuFind.Size = new Size(259, 22);
        _mnuFind.Text = "&Find...";
        _mnuFind.Click += OnFind;

        _mnuFindNext.Name = "_mnuFindNext";
        _mnuFindNext.ShortcutKeys = Keys.F3;
        _mnuFindNext.Size = new Size(259, 22);
        _mnuFindNext.Text = "Find &Next";
        _mnuFindNext.Click += OnFindNext;

        _mnuFindPrevious.Name = "_mnuFindPrevious";
        _mnuFindPrevious.ShortcutKeys = Keys.Shift | Keys.F3;
        _mnuFindPrevious.Size = new Size(259, 22);
        _mnuFindPrevious.Text = "Find Pre&vious";
        _mnuFindPrevious.Click += OnFindPrevious;

        _mnuReplace.Name = "_mnuReplace";
        _mnuReplace.ShortcutKeys = Keys.Control | Keys.H;
        _mnuReplace.Size = new Size(259, 22);
        _mnuReplace.Text = "Re&place...";
        _mnuReplace.Click += OnReplace;

        _mnuGoToLine.Name = "_mnuGoToLine";
        _mnuGoToLine.ShortcutKeys = Keys.Control | Keys.G;
        _mnuGoToLine.Size = new Size(259, 22);
        _mnuGoToLine.Text = "&Go To Line...";
        _mnuGoToLine.Click += OnGoToLine;

        _editSep3.Name = "_editSep3";
        _editSep3.Size = new Size(256, 6);

        _mnuSelectAll.Name = "_mnuSelectAll";
        _mnuSelectAll.ShortcutKeys = Keys.Control | Keys.A;
        _mnuSelectAll.Size = new Size(259, 22);
        _mnuSelectAll.Text = "Select &All";
        _mnuSelectAll.Click += OnSelectAll;

        _mnuTimeDate.Name = "_mnuTimeDate";
        _mnuTimeDate.ShortcutKeys = Keys.F5;
        _mnuTimeDate.Size = new Size(259, 22);
        _mnuTimeDate.Text = "Time/&Date";
        _mnuTimeDate.Click += OnTimeDate;

        _editSep4.Name = "_editSep4";
        _editSep4.Size = new Size(256, 6);

        _mnuUpperCase.Name = "_mnuUpperCase";
        _mnuUpperCase.ShortcutKeys = Keys.Control | Keys.Shift | Keys.U;
        _mnuUpperCase.Size = new Size(259, 22);
        _mnuUpperCase.Text = "&Upper Case Selection";
        _mnuUpperCase.Click += OnUpperCase;

        _mnuLowerCase.Name = "_mnuLowerCase";
        _mnuLowerCase.ShortcutKeys = Keys.Control | Keys.U;
        _mnuLowerCase.Size = new Size(259, 22);
        _mnuLowerCase.Text = "&Lower Case Selection";
        _mnuLowerCase.Click += OnLowerCase;

        _mnuInsert.DropDownItems.AddRange(new ToolStripItem[] { _mnuInsertImage });
        _mnuInsert.Name = "_mnuInsert";
        _mnuInsert.Size = new Size(48, 20);
        _mnuInsert.Text = "&Insert";
        _mnuInsert.Visible = false;

        _mnuInsertImage.DropDownItems.AddRange(new ToolStripItem[] { _mnuInsertImageEmbed, _mnuInsertImageFromUrl, _mnuInsertImageFromPath });
        _mnuInsertImage.Name = "_mnuInsertImage";
        _mnuInsertImage.Size = new Size(152, 22);
        _mnuInsertImage.Text = "&Image";

        _mnuInsertImageEmbed.Name = "_mnuInsertImageEmbed";
        _mnuInsertImageEmbed.Size = new Size(152, 22);
        _mnuInsertImageEmbed.Text = "&Embed (Base64)...";
        _mnuInsertImageEmbed.Click += OnInsertImageEmbed;

        _mnuInsertImageFromUrl.Name = "_mnuInsertImageFromUrl";
        _mnuInsertImageFromUrl.Size = new Size(152, 22);
        _mnuInsertImageFromUrl.Text = "From &Internet...";
        _mnuInsertImageFromUrl.Click += OnInsertImageFromUrl;

        _mnuInsertImageFromPath.Name = "_mnuInsertImageFromPath";
        _mnuInsertImageFromPath.Size = new Size(152, 22);
        _mnuInsertImageFromPath.Text = "From &File Path...";
        _mnuInsertImageFromPath.Click += OnInsertImageFromPath;

        _mnuFormat.DropDownItems.AddRange(new ToolStripItem[] { _mnuWordWrap, _mnuFont, _mnuTabSize, _formatSep1, _mnuFormatDocument });
        _mnuFormat.Name = "_mnuFormat";
        _mnuFormat.Size = new Size(57, 20);
        _mnuFormat.Text = "F&ormat";

        _mnuWordWrap.CheckOnClick = true;
        _mnuWordWrap.Name = "_mnuWordWrap";
        _mnuWordWrap.Size = new Size(134, 22);
        _mnuWordWrap.Text = "&Word Wrap";
        _mnuWordWrap.Click += OnWordWrap;

        _mnuFont.Name = "_mnuFont";
        _mnuFont.Size = new Size(134, 22);
        _mnuFont.Text = "&Font...";
        _mnuFont.Click += OnFont;

        _mnuTabSize.DropDownItems.AddRange(new ToolStripItem[] { _mnuTabSize2, _mnuTabSize4, _mnuTabSize8 });
        _mnuTabSize.Name = "_mnuTabSize";
        _mnuTabSize.Size = new Size(134, 22);
        _mnuTabSize.Text = "&Tab Size";

        _mnuTabSize2.Name = "_mnuTabSize2";
        _mnuTabSize2.Size = new Size(80, 22);
        _mnuTabSize2.Tag = 2;
        _mnuTabSize2.Text = "2";
        _mnuTabSize2.Click += OnTabSize;

        _mnuTabSize4.Checked = true;
        _mnuTabSize4.CheckState = CheckState.Checked;
        _mnuTabSize4.Name = "_mnuTabSize4";
        _mnuTabSize4.Size = new Size(80, 22);
        _mnuTabSize4.Tag = 4;
        _mnuTabSize4.Text = "4";
        _mnuTabSize4.Click += OnTabSize;

        _mnuTabSize8.Name = "_mnuTabSize8";
        _mnuTabSize8.Size = new Size(80, 22);
        _mnuTabSize8.Tag = 8;
        _mnuTabSize8.Text = "8";
        _mnuTabSize8.Click += OnTabSize;

        _formatSep1.Name = "_formatSep1";
        _formatSep1.Size = new Size(131, 6);

        _mnuFormatDocument.Name = "_mnuFormatDocument";
        _mnuFormatDocument.ShortcutKeys = Keys.Control | Keys.Shift | Keys.F;
        _mnuFormatDocument.Size = new Size(134, 22);
        _mnuFormatDocument.Text = "Format &Document";
        _mnuFormatDocument.Click += OnFormatDocument;

        _mnuView.DropDownItems.AddRange(new ToolStripItem[] { _mnuZoomIn, _mnuZoomOut, _mnuZoomRestore, _viewSep1, _mnuSyntaxHighlighting, _viewSep2, _mnuStatusBar, _mnuLineNumbers, _viewSep3, _mnuAlwaysOnTop, _mnuSemiTransparent, _mnuSetWindowTitle, _viewSep4, _mnuCopyFilePath, _mnuOpenFileLocation, _viewSep5, _mnuPreview });
        _mnuView.Name = "_mnuView";
        _mnuView.Size = new Size(44, 20);
        _mnuView.Text = "&View";

        _mnuZoomIn.Name = "_mnuZoomIn";
        _mnuZoomIn.ShortcutKeys = Keys.Control | Keys.Oemplus;
        _mnuZoomIn.Size = new Size(229, 22);
        _mnuZoomIn.Text = "Zoom &In";
        _mnuZoomIn.Click += OnZoomIn;

        _mnuZoomOut.Name = "_mnuZoomOut";
        _mnuZoomOut.ShortcutKeys = Keys.Control | Keys.OemMinus;
        _mnuZoomOut.Size = new Size(229, 22);
        _mnuZoomOut.Text = "Zoom &Out";
        _mnuZoomOut.Click += OnZoomOut;

        _mnuZoomRestore.Name = "_mnuZoomRestore";
        _mnuZoomRestore.ShortcutKeys = Keys.Control | Keys.D0;
        _mnuZoomRestore.Size = new Size(229, 22);
        _mnuZoomRestore.Text = "Restore &Default Zoom";
        _mnuZoomRestore.Click += OnZoomRestore;

        _viewSep1.Name = "_viewSep1";
        _viewSep1.Size = new Size(226, 6);

        _mnuSyntaxHighlighting.Name = "_mnuSyntaxHighlighting";
        _mnuSyntaxHighlighting.Size = new Size(229, 22);
        _mnuSyntaxHighlighting.Text = "&Syntax Highlighting";

        _viewSep2.Name = "_viewSep2";
        _viewSep2.Size = new Size(226, 6);

        _mnuStatusBar.Checked = true;
        _mnuStatusBar.CheckOnClick = true;
        _mnuStatusBar.CheckState = CheckState.Checked;
        _mnuStatusBar.Name = "_mnuStatusBar";
        _mnuStatusBar.Size = new Size(229, 22);
        _mnuStatusBar.Text = "Status &Bar";
        _mnuStatusBar.Click += OnStatusBar;

        _mnuLineNumbers.Checked = true;
        _mnuLineNumbers.CheckOnClick = true;
        _mnuLineNumbers.CheckState = CheckState.Checked;
        _mnuLineNumbers.Name = "_mnuLineNumbers";
        _mnuLineNumbers.Size = new Size(229, 22);
        _mnuLineNumbers.Text = "&Line Numbers";
        _mnuLineNumbers.Click += OnLineNumbers;

        _viewSep3.Name = "_viewSep3";
        _viewSep3.Size = new Size(226, 6);

        _mnuAlwaysOnTop.CheckOnClick = true;
        _mnuAlwaysOnTop.Name = "_mnuAlwaysOnTop";
        _mnuAlwaysOnTop.Size = new Size(229, 22);
        _mnuAlwaysOnTop.Text = "&Always on Top";
        _mnuAlwaysOnTop.Click += OnAlwaysOnTop;

        _mnuSemiTransparent.Name = "_mnuSemiTransparent";
        _mnuSemiTransparent.ShortcutKeys = Keys.Alt | Keys.T;
        _mnuSemiTransparent.Size = new Size(229, 22);
        _mnuSemiTransparent.Text = "Semi-&Transparent";
        _mnuSemiTransparent.Click += OnSemiTransparent;

        _mnuSetWindowTitle.Name = "_mnuSetWindowTitle";
        _mnuSetWindowTitle.ShortcutKeys = Keys.Control | Keys.T;
        _mnuSetWindowTitle.Size = new Size(229, 22);
        _mnuSetWindowTitle.Text = "Set Window &Title...";
        _mnuSetWindowTitle.Click += OnSetWindowTitle;

        _viewSep4.Name = "_viewSep4";
        _viewSep4.Size = new Size(226, 6);

        _mnuCopyFilePath.Name = "_mnuCopyFilePath";
        _mnuCopyFilePath.Size = new Size(229, 22);
        _mnuCopyFilePath.Text = "&Copy File Path";
        _mnuCopyFilePath.Click += OnCopyFilePath;

        _mnuOpenFileLocation.Name = "_mnuOpenFileLocation";
        _mnuOpenFileLocation.Size = new Size(229, 22);
        _mnuOpenFileLocation.Text = "Open File &Location";
        _mnuOpenFileLocation.Click += OnOpenFileLocation;

        _viewSep5.Name = "_viewSep5";
        _viewSep5.Size = new Size(226, 6);

        _mnuPreview.Name = "_mnuPreview";
        _mnuPreview.ShortcutKeys = Keys.Control | Keys.Shift | Keys.P;
        _mnuPreview.Size = new Size(229, 22);
        _mnuPreview.Text = "Markdown &Preview";
        _mnuPreview.Click += OnPreview;

        _mnuTools.DropDownItems.AddRange(new ToolStripItem[] { _mnuAutoSave, _toolsSep1, _mnuOpenInNotepad, _mnuOpenInExternalEditor, _toolsSep2, _mnuOptions });
        _mnuTools.Name = "_mnuTools";
        _mnuTools.Size = new Size(46, 20);
        _mnuTools.Text = "&Tools";

        _mnuAutoSave.DropDownItems.AddRange(new ToolStripItem[] { _mnuAutoSaveEnable, _mnuAutoSaveSetDir, _mnuAutoSaveLoadLast });
        _mnuAutoSave.Name = "_mnuAutoSave";
        _mnuAutoSave.Size = new Size(210, 22);
        _mnuAutoSave.Text = "&Auto-Save";

        _mnuAutoSaveEnable.CheckOnClick = true;
        _mnuAutoSaveEnable.Name = "_mnuAutoSaveEnable";
        _mnuAutoSaveEnable.Size = new Size(182, 22);
        _mnuAutoSaveEnable.Text = "&Enable";
        _mnuAutoSaveEnable.Click += OnAutoSaveEnable;

        _mnuAutoSaveSetDir.Name = "_mnuAutoSaveSetDir";
        _mnuAutoSaveSetDir.Size = new Size(182, 22);
        _mnuAutoSaveSetDir.Text = "Set &Directory...";
        _mnuAutoSaveSetDir.Click += OnAutoSaveSetDir;

        _mnuAutoSaveLoadLast.Name = "_mnuAutoSaveLoadLast";
        _mnuAutoSaveLoadLast.Size = new Size(182, 22);
        _mnuAutoSaveLoadLast.Text = "&Load Last Auto-Save";
        _mnuAutoSaveLoadLast.Click += OnAutoSaveLoadLast;

        _toolsSep1.Name = "_toolsSep1";
        _toolsSep1.Size = new Size(207, 6);

        _mnuOpenInNotepad.Name = "_mnuOpenInNotepad";
        _mnuOpenInNotepad.Size = new Size(210, 22);
        _mnuOpenInNotepad.Text = "Open in &Notepad";
        _mnuOpenInNotepad.Click += OnOpenInNotepad;

        _mnuOpenInExternalEditor.Name = "_mnuOpenInExternalEditor";
        _mnuOpenInExternalEditor.Size = new Size(210, 22);
        _mnuOpenInExternalEditor.Text = "Open in &External Editor";
        _mnuOpenInExternalEditor.Click += OnOpenInExternalEditor;

        _toolsSep2.Name = "_toolsSep2";
        _toolsSep2.Size = new Size(207, 6);

        _mnuOptions.Name = "_mnuOptions";
        _mnuOptions.Size = new Size(210, 22);
        _mnuOptions.Text = "&Options...";
        _mnuOptions.Click += OnOptions;

        _mnuHelp.DropDownItems.AddRange(new ToolStripItem[] { _mnuRegisterAssoc, _helpSep1, _mnuAbout });
        _mnuHelp.Name = "_mnuHelp";
        _mnuHelp.Size = new Size(44, 20);
        _mnuHelp.Text = "&Help";

        _mnuRegisterAssoc.Name = "_mnuRegisterAssoc";
        _mnuRegisterAssoc.Size = new Size(230, 22);
        _mnuRegisterAssoc.Text = "&Register File Associations...";
        _mnuRegisterAssoc.Click += OnRegisterFileAssociations;

        _helpSep1.Name = "_helpSep1";
        _helpSep1.Size = new Size(227, 6);

        _mnuAbout.Name = "_mnuAbout";
        _mnuAbout.Size = new Size(230, 22);
        _mnuAbout.Text = "&About NotepadSharp";
        _mnuAbout.Click += OnAbout;

        _statusStrip.Items.AddRange(new ToolStripItem[] { _statusSpacer, _statusLine, _statusCol, _statusChars, _statusEncoding, _statusLineEnding, _statusZoom });
        _statusStrip.Location = new Point(0, 478);
        _statusStrip.Name = "_statusStrip";
        _statusStrip.Size = new Size(800, 22);
        _statusStrip.TabIndex = 1;

        _statusSpacer.Name = "_statusSpacer";
        _statusSpacer.Size = new Size(375, 17);
        _statusSpacer.Spring = true;

        _statusLine.AutoSize = false;
        _statusLine.Name = "_statusLine";
        _statusLine.Size = new Size(70, 17);
        _statusLine.Text = "Ln 1";
        _statusLine.TextAlign = ContentAlignment.MiddleLeft;

        _statusCol.AutoSize = false;
        _statusCol.Name = "_statusCol";
        _statusCol.Size = new Size(70, 17);
        _statusCol.Text = "Col 1";
        _statusCol.TextAlign = ContentAlignment.MiddleLeft;

        _statusChars.AutoSize = false;
        _statusChars.Name = "_statusChars";
        _statusChars.Size = new Size(90, 17);
        _statusChars.Text = "Chars: 0";
        _statusChars.TextAlign = ContentAlignment.MiddleLeft;

        _statusEncoding.AutoSize = false;
        _statusEncoding.IsLink = true;
        _statusEncoding.LinkBehavior = LinkBehavior.HoverUnderline;
        _statusEncoding.Name = "_statusEncoding";
        _statusEncoding.Size = new Size(80, 17);
        _statusEncoding.Text = "UTF-8";
        _statusEncoding.TextAlign = ContentAlignment.MiddleLeft;

        _statusLineEnding.AutoSize = false;
        _statusLineEnding.IsLink = true;
        _statusLineEnding.LinkBehavior = LinkBehavior.HoverUnderline;
        _statusLineEnding.Name = "_statusLineEnding";
        _statusLineEnding.Size = new Size(50, 17);
        _statusLineEnding.Text = "CRLF";
        _statusLineEnding.TextAlign = ContentAlignment.MiddleLeft;

        _statusZoom.AutoSize = false;
        _statusZoom.Name = "_statusZoom";
        _statusZoom.Size = new Size(50, 17);
        _statusZoom.Text = "100%";
        _statusZoom.TextAlign = ContentAlignment.MiddleLeft;

        _editor.AllowDrop = true;
        _editor.AutocompleteListSelectedBackColor = Color.FromArgb(0, 120, 215);
        _editor.BufferedDraw = false;
        _editor.Dock = DockStyle.Fill;
        _editor.LexerName = null;
        _editor.Location = new Point(0, 24);
        _editor.Name = "_editor";
        _editor.Size = new Size(800, 454);
        _editor.TabIndex = 0;
        _editor.Technology = ScintillaNET.Technology.DirectWrite;

        AllowDrop = true;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(800, 500);
        Controls.Add(_editor);
        Controls.Add(_statusStrip);
        Controls.Add(_menuStrip);
        MainMenuStrip = _menuStrip;
        Name = "EditorForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "NotepadSharp";
        FormClosing += EditorForm_FormClosing;
        _menuStrip.ResumeLayout(false);
        _menuStrip.PerformLayout();
        _statusStrip.ResumeLayout(false);
        _statusStrip.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    private ScintillaNET.Scintilla _editor;
    private MenuStrip _menuStrip;
    private StatusStrip _statusStrip;
    private ToolStripStatusLabel _statusSpacer;
    private ToolStripStatusLabel _statusLine;
    private ToolStripStatusLabel _statusCol;
    private ToolStripStatusLabel _statusChars;
    private ToolStripStatusLabel _statusEncoding;
    private ToolStripStatusLabel _statusLineEnding;
    private ToolStripStatusLabel _statusZoom;
    private ToolStripMenuItem _mnuFile;
    private ToolStripMenuItem _mnuNew;
    private ToolStripMenuItem _mnuNewWindow;
    private ToolStripMenuItem _mnuOpen;
    private ToolStripMenuItem _mnuSave;
    private ToolStripMenuItem _mnuSaveAs;
    private ToolStripMenuItem _mnuSaveCopy;
    private ToolStripMenuItem _mnuPageSetup;
    private ToolStripMenuItem _mnuPrint;
    private ToolStripMenuItem _mnuRecentFiles;
    private ToolStripMenuItem _mnuDestroy;
    private ToolStripSeparator _fileSep1;
    private ToolStripSeparator _fileSep2;
    private ToolStripSeparator _fileSep3;
    private ToolStripMenuItem _mnuEdit;
    private ToolStripMenuItem _mnuUndo;
    private ToolStripMenuItem _mnuRedo;
    private ToolStripMenuItem _mnuCut;
    private ToolStripMenuItem _mnuCopy;
    private ToolStripMenuItem _mnuCopyAll;
    private ToolStripMenuItem _mnuPaste;
    private ToolStripMenuItem _mnuPasteAll;
    private ToolStripMenuItem _mnuDelete;
    private ToolStripMenuItem _mnuFind;
    private ToolStripMenuItem _mnuFindNext;
    private ToolStripMenuItem _mnuFindPrevious;
    private ToolStripMenuItem _mnuReplace;
    private ToolStripMenuItem _mnuGoToLine;
    private ToolStripMenuItem _mnuSelectAll;
    private ToolStripMenuItem _mnuTimeDate;
    private ToolStripMenuItem _mnuUpperCase;
    private ToolStripMenuItem _mnuLowerCase;
    private ToolStripSeparator _editSep1;
    private ToolStripSeparator _editSep2;
    private ToolStripSeparator _editSep3;
    private ToolStripSeparator _editSep4;
    private ToolStripMenuItem _mnuInsert;
    private ToolStripMenuItem _mnuInsertImage;
    private ToolStripMenuItem _mnuInsertImageEmbed;
    private ToolStripMenuItem _mnuInsertImageFromUrl;
    private ToolStripMenuItem _mnuInsertImageFromPath;
    private ToolStripMenuItem _mnuFormat;
    private ToolStripMenuItem _mnuWordWrap;
    private ToolStripMenuItem _mnuFont;
    private ToolStripMenuItem _mnuTabSize;
    private ToolStripMenuItem _mnuTabSize2;
    private ToolStripMenuItem _mnuTabSize4;
    private ToolStripMenuItem _mnuTabSize8;
    private ToolStripSeparator _formatSep1;
    private ToolStripMenuItem _mnuFormatDocument;
    private ToolStripMenuItem _mnuView;
    private ToolStripMenuItem _mnuZoomIn;
    private ToolStripMenuItem _mnuZoomOut;
    private ToolStripMenuItem _mnuZoomRestore;
    private ToolStripMenuItem _mnuSyntaxHighlighting;
    private ToolStripMenuItem _mnuStatusBar;
    private ToolStripMenuItem _mnuLineNumbers;
    private ToolStripMenuItem _mnuAlwaysOnTop;
    private ToolStripMenuItem _mnuSemiTransparent;
    private ToolStripMenuItem _mnuSetWindowTitle;
    private ToolStripSeparator _viewSep1;
    private ToolStripSeparator _viewSep2;
    private ToolStripSeparator _viewSep3;
    private ToolStripSeparator _viewSep4;
    private ToolStripMenuItem _mnuCopyFilePath;
    private ToolStripMenuItem _mnuOpenFileLocation;
    private ToolStripSeparator _viewSep5;
    private ToolStripMenuItem _mnuPreview;
    private ToolStripMenuItem _mnuTools;
    private ToolStripMenuItem _mnuAutoSave;
    private ToolStripMenuItem _mnuAutoSaveEnable;
    private ToolStripMenuItem _mnuAutoSaveSetDir;
    private ToolStripMenuItem _mnuAutoSaveLoadLast;
    private ToolStripMenuItem _mnuOpenInNotepad;
    private ToolStripMenuItem _mnuOpenInExternalEditor;
    private ToolStripMenuItem _mnuOptions;
    private ToolStripSeparator _toolsSep1;
    private ToolStripSeparator _toolsSep2;
    private ToolStripMenuItem _mnuHelp;
    private ToolStripMenuItem _mnuRegisterAssoc;
    private ToolStripSeparator _helpSep1;
    private ToolStripMenuItem _mnuAbout;
}
