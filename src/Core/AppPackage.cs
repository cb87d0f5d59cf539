using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NotepadSharp.Core;

/// <summary>
/// Detects Microsoft Store (MSIX) packaging and exposes Store-related helpers.
/// </summary>
internal static class AppPackage
{
    /// <summary>Microsoft Store product ID for the listing.</summary>
    public const string StoreProductId = "YOUR_STORE_PRODUCT_ID";

    /// <summary>Microsoft Store protocol URI to open the product page.</summary>
    public const string StoreProductUri = $"ms-windows-store://pdp/?productid={StoreProductId}";

    /// <summary>
    /// Package identity cannot change while the process runs, so the P/Invoke runs at most once, on
    /// the first read of IsPackaged.
    /// </summary>
    private static readonly Lazy<bool> _isPackaged = new(Detect);

    /// <summary>
    /// True when the process runs with package identity.
    /// </summary>
    public static bool IsPackaged => _isPackaged.Value;

    // With a zero-length buffer, GetCurrentPackageFullName returns
    // ERROR_INSUFFICIENT_BUFFER (122) only when the process has package
    // identity. The exception catches are defensive: if the API were
    // unavailable we'd simply treat the app as unpackaged.
    private const int ErrorInsufficientBuffer = 122;

    [DllImport("kernel32.dll", ExactSpelling = true)]
    private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, nint packageFullName);

    private static bool Detect()
    {
        try
        {
            int length = 0;
            // A zero length with a null buffer only asks for the required size. Any return code
            // other than 122 counts as unpackaged.
            return GetCurrentPackageFullName(ref length, 0) == ErrorInsufficientBuffer;
        }
        catch (DllNotFoundException) { return false; }
        catch (EntryPointNotFoundException) { return false; }
    }

    /// <summary>Opens the Microsoft Store product page for the in-place update flow.</summary>
    public static void OpenStorePage()
    {
        // Nothing here catches a failure to launch the URI, so Process.Start exceptions reach the
        // caller.
        Process.Start(new ProcessStartInfo
        {
            FileName = StoreProductUri,

            // UseShellExecute hands the ms-windows-store: URI to the shell
            // protocol handler.
            UseShellExecute = true,
        });
    }
}
