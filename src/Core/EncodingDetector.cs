/*
 * Guesses a file's text encoding: a byte-order mark decides first, then a strict UTF-8 decode of
 * the first 64 KB, and otherwise the current culture's ANSI code page.
 */
using System.Globalization;
using System.Text;

namespace NotepadSharp.Core;

internal static class EncodingDetector
{
    private const int HeuristicReadSize = 64 * 1024;

    /// <summary>
    /// The "ANSI" code page is the current culture's, since Encoding.Default is UTF-8 under Mono.
    /// </summary>
    public static Encoding Ansi => Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);

    public static (Encoding Encoding, bool HasBom) Detect(string filePath)
    {
        using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        if (stream.Length == 0)
            return (new UTF8Encoding(false), false);

        Span<byte> bom = stackalloc byte[4];
        int read = stream.Read(bom);
        // Only the first 2 or 3 bytes matter; read is below 4 for short files, e.g. a 2-byte file
        // FF FE yields UTF-16 LE.
        if (read >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
            return (new UTF8Encoding(true), true);
        if (read >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
            return (Encoding.Unicode, true);
        if (read >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
            return (Encoding.BigEndianUnicode, true);

        // Rewind so that the sample includes the start bytes already consumed.
        stream.Position = 0;
        int sampleSize = (int)Math.Min(stream.Length, HeuristicReadSize);
        byte[] sample = new byte[sampleSize];
        stream.ReadExactly(sample, 0, sampleSize);
        if (IsValidUtf8(sample))
            return (new UTF8Encoding(false), false);

        return (Ansi, false);
    }

    private static bool IsValidUtf8(byte[] data)
    {
        // The second argument makes invalid bytes throw instead of decoding to U+FFFD, which turns
        // decoding into a validity test.
        var strict = new UTF8Encoding(false, true);
        try
        {
            strict.GetString(data);
            return true;
        }
        catch (DecoderFallbackException)
        {
            return false;
        }
    }
}
