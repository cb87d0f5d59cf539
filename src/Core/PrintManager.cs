/*
 * Prints the editor's plain text page by page through a WinForms PrintDocument, and keeps margins
 * and orientation in the app settings. ShowPrint records the title and starts the job; BeginPrint
 * snapshots the text as lines, estimates the page count and creates the font, each PrintPage call
 * draws the title and as many lines as fit from the shared _lineIndex, and EndPrint disposes the
 * font. ShowPageSetup edits the same PageSettings object that the constructor filled from
 * settings.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using ScintillaNET;

namespace NotepadSharp.Core;

internal class PrintManager
{
    private readonly Scintilla _editor;
    private readonly PrintDocument _printDoc;
    private PageSettings _pageSettings;
    private string _documentTitle = "Untitled";
    private string[] _lines = Array.Empty<string>();
    /// <summary>
    /// Carries over between PrintPage calls so each page resumes where the last one stopped;
    /// OnBeginPrint resets it and the page counter.
    /// </summary>
    private int _lineIndex;
    private int _pageNumber;
    private int _totalPages;
    private Font _printFont;

    public PrintManager(Scintilla editor)
    {
        _editor = editor;
        _printDoc = new PrintDocument();
        _printDoc.PrintPage += OnPrintPage;
        _printDoc.BeginPrint += OnBeginPrint;
        _printDoc.EndPrint += OnEndPrint;

        // This is the document's own DefaultPageSettings object, so the saved values loaded into
        // it also govern printing.
        _pageSettings = _printDoc.DefaultPageSettings;
        LoadPageSettings();
    }

    public void ShowPageSetup(IWin32Window owner)
    {
        using var dialog = new PageSetupDialog();
        dialog.Document = _printDoc;
        dialog.PageSettings = _pageSettings;
        if (dialog.ShowDialog(owner) == DialogResult.OK)
        {
            _pageSettings = dialog.PageSettings;
            SavePageSettings();
        }
    }

    public void ShowPrint(IWin32Window owner, string filePath)
    {
        _documentTitle = filePath != null ? Path.GetFileName(filePath) : "Untitled";

        using var dialog = new PrintDialog();
        dialog.Document = _printDoc;
        dialog.UseEXDialog = true;
        if (dialog.ShowDialog(owner) == DialogResult.OK)
        {
            _printDoc.Print();
        }
    }

    private void LoadPageSettings()
    {
        var s = SettingsManager.Current;
        _pageSettings.Margins = new Margins(s.PrintMarginLeft, s.PrintMarginRight, s.PrintMarginTop, s.PrintMarginBottom);
        _pageSettings.Landscape = s.PrintLandscape;
    }

    private void SavePageSettings()
    {
        var m = _pageSettings.Margins;
        // Copies the settings record with only the print fields changed, then saves it.
        var updated = SettingsManager.Current with
        {
            PrintMarginLeft = m.Left,
            PrintMarginRight = m.Right,
            PrintMarginTop = m.Top,
            PrintMarginBottom = m.Bottom,
            PrintLandscape = _pageSettings.Landscape
        };
        SettingsManager.Save(updated);
    }

    private void OnBeginPrint(object sender, PrintEventArgs e)
    {
        // Splitting on LF leaves a CR at the end of CRLF lines; OnPrintPage trims it when drawing.
        _lines = _editor.Text.Split('\n');
        _lineIndex = 0;
        _pageNumber = 0;
        _totalPages = CountPages();

        string fontName = _editor.Styles[Style.Default].Font;
        float fontSize = _editor.Styles[Style.Default].SizeF;
        // Styles smaller than 6 pt print at 10 pt.
        if (fontSize < 6f) fontSize = 10f;
        _printFont = new Font(fontName, fontSize);
    }

    private void OnEndPrint(object sender, PrintEventArgs e)
    {
        _printFont?.Dispose();
        _printFont = null;
    }

    private int CountPages()
    {
        using var measureFont = new Font(_editor.Styles[Style.Default].Font,
            Math.Max(_editor.Styles[Style.Default].SizeF, 6f));
        // At 100 dpi the height comes out in hundredths of an inch, the unit of PaperSize and
        // Margins.
        float lineHeight = measureFont.GetHeight(100f);
        if (lineHeight <= 0) lineHeight = 14f;

        var margins = _pageSettings.Margins;
        var paper = _pageSettings.PaperSize;
        float pageH = _pageSettings.Landscape ? paper.Width : paper.Height;

        // Example: paper 1100 high, margins of 100 and a 15-unit line give a header of 45, a
        // usable height of 855 and 57 lines per page, so 120 lines take 3 pages.
        float headerHeight = lineHeight * 3;
        float usableHeight = pageH - margins.Top - margins.Bottom - headerHeight;
        if (usableHeight <= 0) usableHeight = lineHeight;

        int linesPerPage = Math.Max(1, (int)(usableHeight / lineHeight));
        int totalLines = _lines.Length;
        return Math.Max(1, (int)Math.Ceiling((double)totalLines / linesPerPage));
    }

    private void OnPrintPage(object sender, PrintPageEventArgs e)
    {
        // Without a font nothing is drawn, and HasMorePages keeps its default of false, which ends
        // the job.
        if (e.Graphics is null || _printFont is null) return;

        _pageNumber++;
        var g = e.Graphics;
        var bounds = e.MarginBounds;

        float lineHeight = _printFont.GetHeight(g);
        if (lineHeight <= 0) lineHeight = 14f;
        // One and a half lines are kept above the text for the title and below it for the page
        // number.
        float gap = lineHeight * 1.5f;

        float headerY = bounds.Top;
        using (var titleFont = new Font(_printFont.FontFamily, _printFont.Size, FontStyle.Bold))
        {
            g.DrawString(_documentTitle, titleFont, Brushes.Black, bounds.Left, headerY);
        }

        float printableTop = bounds.Top + gap;
        float printableBottom = bounds.Bottom - gap;

        float y = printableTop;
        // A line is drawn only if it fits entirely above the bottom gap.
        while (_lineIndex < _lines.Length && y + lineHeight <= printableBottom)
        {
            string line = _lines[_lineIndex].TrimEnd('\r');
            g.DrawString(line, _printFont, Brushes.Black, bounds.Left, y);
            y += lineHeight;
            _lineIndex++;
        }

        string pageInfo = $"Page {_pageNumber} of {_totalPages}";
        var infoSize = g.MeasureString(pageInfo, _printFont);
        // Right-aligned and centred vertically inside the bottom gap.
        g.DrawString(pageInfo, _printFont, Brushes.Black,
            bounds.Right - infoSize.Width,
            bounds.Bottom - gap + (gap - _printFont.GetHeight(g)) / 2);

        e.HasMorePages = _lineIndex < _lines.Length;
    }
}
