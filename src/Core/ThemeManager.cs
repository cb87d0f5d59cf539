using Microsoft.Win32;
using ScintillaNET;

namespace NotepadSharp.Core;

/// <summary>
/// Manages application theming (Light/Dark/System).
/// </summary>
internal static class ThemeManager
{
    /// <summary>True when the active theme renders dark controls.</summary>
    public static bool IsDarkMode { get; private set; }

    private static readonly ThemeColors LightColors = new(
        Background:    Color.White,
        Foreground:    Color.Black,
        LineHighlight: Color.FromArgb(232, 242, 255),
        Selection:     Color.FromArgb(173, 214, 255),
        CaretColor:    Color.Black,
        LineNumberBg:  Color.FromArgb(240, 240, 240),
        LineNumberFg:  Color.FromArgb(128, 128, 128));

    private static readonly ThemeColors DarkColors = new(
        Background:    Color.FromArgb(30, 30, 30),
        Foreground:    Color.FromArgb(212, 212, 212),
        LineHighlight: Color.FromArgb(40, 40, 40),
        Selection:     Color.FromArgb(38, 79, 120),
        CaretColor:    Color.FromArgb(212, 212, 212),
        LineNumberBg:  Color.FromArgb(30, 30, 30),
        LineNumberFg:  Color.FromArgb(133, 133, 133));

    public static ThemeColors Colors { get; private set; } = LightColors;

    /// <summary>
    /// Apply theme at startup via Application.SetColorMode.
    /// </summary>
    public static void ApplyTheme()
    {
        // Matching is case-insensitive, and any unrecognised value falls through to light.
        switch (SettingsManager.Current.Theme.ToLowerInvariant())
        {
            case "dark":
                Application.SetColorMode(SystemColorMode.Dark);
                IsDarkMode = true;
                break;
            case "system":
                Application.SetColorMode(SystemColorMode.System);
                // Read once here, so a later system theme change is not picked up until the next
                // start.
                IsDarkMode = IsSystemDarkMode();
                break;
            default: // "light"
                Application.SetColorMode(SystemColorMode.Classic);
                IsDarkMode = false;
                break;
        }
        // ApplyToEditor reads Colors, so ApplyTheme must run first; until then the light set
        // applies.
        Colors = IsDarkMode ? DarkColors : LightColors;
    }

    /// <summary>Apply theme colors to Scintilla text editor.</summary>
    public static void ApplyToEditor(Scintilla editor)
    {
        var c = Colors;
        // Resets Default first so values from an earlier call do not carry over.
        editor.StyleResetDefault();
        editor.Styles[ScintillaNET.Style.Default].BackColor = c.Background;
        editor.Styles[ScintillaNET.Style.Default].ForeColor = c.Foreground;
        editor.Styles[ScintillaNET.Style.Default].Font = SettingsManager.Current.FontFamily;
        editor.Styles[ScintillaNET.Style.Default].SizeF = (float)SettingsManager.Current.FontSize;
        // StyleClearAll copies the Default style to every style, so it must follow the Default
        // settings and come before the line-number style, or those margin colours would be
        // overwritten.
        editor.StyleClearAll();

        editor.CaretForeColor = c.CaretColor;
        // Forces alpha to 255 so the current-line highlight is opaque whatever alpha the theme
        // colour carries.
        editor.CaretLineBackColor = Color.FromArgb(255, c.LineHighlight);
        editor.SelectionBackColor = c.Selection;

        // Line number margin
        editor.Styles[ScintillaNET.Style.LineNumber].BackColor = c.LineNumberBg;
        editor.Styles[ScintillaNET.Style.LineNumber].ForeColor = c.LineNumberFg;
    }

    /// <summary>Show a message asking user to restart for theme changes to take effect.</summary>
    public static void ShowRestartRequiredMessage()
    {
        MessageBox.Show(
            "Theme change will take effect after restarting NotepadSharp.",
            Strings.AppTitle,
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
    }

    /// <summary>
    /// Detect system dark mode via registry (Windows 10+).
    /// Returns true if Windows apps are set to dark mode.
    /// </summary>
    private static bool IsSystemDarkMode()
    {
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
            // A missing key or a value that is not an int also ends in light mode.
            if (key?.GetValue("AppsUseLightTheme") is int value)
            {
                // 0 = dark mode, 1 = light mode
                return value == 0;
            }
        }
        catch
        {
            // Registry access failed; assume light mode
        }
        return false;
    }
}
