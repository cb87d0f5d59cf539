namespace NotepadSharp.Core;

/// <summary>
/// Wraps clipboard operations with retry logic to handle clipboard contention.
/// </summary>
public static class SafeClipboard
{
    /// <summary>
    /// Clipboard.SetText with retry logic and a fixed delay between attempts.
    /// </summary>
    public static bool SetText(string text, int maxRetries = 5, int delayMs = 50)
    {
        // Null or empty text returns false without touching the clipboard.
        if (string.IsNullOrEmpty(text))
            return false;

        // ExternalException means another process holds the clipboard. With defaults, up to four
        // 50 ms sleeps block the calling thread, and the last failure is rethrown. maxRetries of
        // zero or less returns false untried.
        for (int attempt = 0; attempt < maxRetries; attempt++)
        {
            try
            {
                System.Windows.Forms.Clipboard.SetText(text);
                return true;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                if (attempt == maxRetries - 1)
                    throw;
                Thread.Sleep(delayMs);
            }
        }
        return false;
    }

    /// <summary>
    /// Clipboard.GetText with retry logic and a fixed delay between attempts.
    /// </summary>
    public static string GetText(int maxRetries = 5, int delayMs = 50)
    {
        for (int attempt = 0; attempt < maxRetries; attempt++)
        {
            try
            {
                // Returns null when the clipboard holds no text, and also when maxRetries is zero
                // or less.
                return System.Windows.Forms.Clipboard.ContainsText()
                    ? System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.UnicodeText)
                    : null;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                if (attempt == maxRetries - 1)
                    throw;
                Thread.Sleep(delayMs);
            }
        }
        return null;
    }
}
