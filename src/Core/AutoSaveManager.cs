/*
 * Periodically copies the editor text, fetched through the supplied delegate, into one file under
 * AutoSaveDirectory so it can be reloaded later. A WinForms timer calls PerformAutoSave on the UI
 * thread, and it writes only when the manager is enabled and ContentChanged was set by MarkChanged
 * or by Start with restoreContent. The file name is a new GUID plus .nstxt, chosen at the first
 * write and kept until Reset or Cleanup clears AutoSaveFilePath.
 */
using System.Text;
using Timer = System.Windows.Forms.Timer;

namespace NotepadSharp.Core;

/// <summary>
/// Writes editor text on a UI-thread WinForms timer to one GUID-named file in AutoSaveDirectory,
/// and, when the Encrypt auto-save files option is on, tries EFS encryption once per ResetEfs.
/// </summary>
internal class AutoSaveManager
{
    public const string TempFileExtension = ".nstxt";

    private readonly Func<string> _getContent;
    private readonly Timer _timer;
    /// <summary>
    /// Cleared after the first encryption attempt, whether it encrypted, was skipped by
    /// CanBeEncrypted or threw; ResetEfs re-arms it. It stays true while the EfsEncryption setting
    /// is off.
    /// </summary>
    private bool _efsEnabled = true;

    public bool Enabled { get; private set; }
    public bool ContentChanged { get; set; }
    public string AutoSaveFilePath { get; set; }
    public event Action<string> Saved;
    public int Interval { get => _timer.Interval; set => _timer.Interval = value; }

    public AutoSaveManager(Func<string> getContent, int intervalMs)
    {
        _getContent = getContent;
        _timer = new Timer { Interval = intervalMs };
        _timer.Tick += OnTimerTick;
    }

    public string AutoSaveDirectory { get; set; } = "";

    public void Start(bool restoreContent = false)
    {
        if (string.IsNullOrEmpty(AutoSaveDirectory)) return;
        // With restoreContent true, the first tick saves even if nothing has been edited.
        ContentChanged = restoreContent;
        Enabled = true;
        _timer.Start();
    }

    public void Stop()
    {
        Enabled = false;
        _timer.Stop();
    }

    public void Reset()
    {
        AutoSaveFilePath = null;
    }

    public void ResetEfs()
    {
        _efsEnabled = true;
    }

    public void MarkChanged()
    {
        ContentChanged = true;
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        PerformAutoSave();
    }

    public void PerformAutoSave()
    {
        if (!ContentChanged || !Enabled) return;

        string content = _getContent();
        // Empty text is never written and ContentChanged stays set, so the next tick tries again.
        if (content.Length == 0) return;

        if (string.IsNullOrEmpty(AutoSaveFilePath))
        {
            if (string.IsNullOrEmpty(AutoSaveDirectory)) return;
            string fileName = Guid.NewGuid().ToString("N") + TempFileExtension;
            AutoSaveFilePath = Path.Combine(AutoSaveDirectory, fileName);
        }

        ContentChanged = false;

        SaveFile(AutoSaveFilePath, content);
    }

    private void SaveFile(string filePath, string content)
    {
        File.WriteAllText(filePath, content, Encoding.UTF8);

        try
        {
            if (_efsEnabled && SettingsManager.Current.EfsEncryption)
            {
                if (CanBeEncrypted(filePath))
                    File.Encrypt(filePath);
                _efsEnabled = false;
            }
        }
        catch
        {
            _efsEnabled = false;
        }

        Saved?.Invoke(filePath);
    }

    private static bool CanBeEncrypted(string filePath)
    {
        // A path starting with a backslash has no drive letter to query, so it is not encrypted.
        if (filePath.StartsWith(@"\"))
            return false;

        var fi = new FileInfo(filePath);
        if (fi.Attributes.HasFlag(FileAttributes.Encrypted))
            return false;

        // The first character is taken as the drive letter, e.g. C:\x\y.nstxt gives drive C.
        var driveInfo = new DriveInfo(filePath[..1]);
        if (driveInfo.DriveType != DriveType.Fixed) return false;
        // EFS works only on local NTFS volumes, so removable drives and other file systems are
        // skipped.
        if (driveInfo.DriveFormat != "NTFS") return false;

        return true;
    }

    public string LoadAutoSave()
    {
        // Returns null when nothing has been written since the path was last cleared, or when the
        // file is gone.
        if (string.IsNullOrEmpty(AutoSaveFilePath) || !File.Exists(AutoSaveFilePath))
            return null;
        return File.ReadAllText(AutoSaveFilePath, Encoding.UTF8);
    }

    public void Cleanup()
    {
        // Stopping first turns off the timer and Enabled, so no later tick writes a new file after
        // this one is deleted.
        Stop();

        if (!string.IsNullOrEmpty(AutoSaveFilePath) && File.Exists(AutoSaveFilePath))
            File.Delete(AutoSaveFilePath);

        AutoSaveFilePath = null;
    }

    public bool PrepareDirectory()
    {
        if (string.IsNullOrEmpty(AutoSaveDirectory)) return false;
        if (Directory.Exists(AutoSaveDirectory)) return true;

        try
        {
            Directory.CreateDirectory(AutoSaveDirectory);
        }
        catch
        {
            return false;
        }

        // Checked again after creation, so the result shows whether the folder is really there.
        return Directory.Exists(AutoSaveDirectory);
    }
}
