/*
 * Holds the app's settings as an immutable record with defaults, plus a static manager that loads
 * and saves them as JSON. Load replaces the current settings only when the file exists and parses
 * to a non-null record; otherwise the defaults stay. Save swaps in the new record first, writes it
 * while swallowing any exception, then raises Changed. Callers read Current and change settings by
 * passing a new record, for example from a with-expression, to Save.
 */
using System.Text.Json;

namespace NotepadSharp.Core;

/// <summary>
/// A subset of settings.json round-tripped through the app. Input is read with case-insensitive property
/// names; output is written indented. Unknown JSON properties are simply absent from this record.
/// </summary>
internal record Settings
{
	public string Theme { get; init; } = "system";
	public string DefaultEncoding { get; init; } = "utf-8";
	public string DefaultLineEnding { get; init; } = "crlf";
	public string ExternalEditorPath { get; init; } = "code";
	public int RecentFilesMax { get; init; } = 10;
	public string FontFamily { get; init; } = "Consolas";
	public double FontSize { get; init; } = 11;
	public bool WordWrap { get; init; } = false;
	public bool ShowLineNumbers { get; init; } = true;
	public bool ShowStatusBar { get; init; } = true;
	public int TabSize { get; init; } = 4;
	public bool ShowWhitespace { get; init; } = false;
	public bool SyntaxHighlighting { get; init; } = true;
	public int Opacity { get; init; } = 100;
	public int WindowWidth { get; init; } = 800;
	public int WindowHeight { get; init; } = 500;
	/// <summary>
	/// Nullable, so the settings can hold no window position at all; the default is null.
	/// </summary>
	public int? WindowX { get; init; } = null;
	public int? WindowY { get; init; } = null;
	// 本地记事本设置
	public bool AutoSaveEnabled { get; init; } = true;
	public string AutoSaveDirectory { get; init; } = "";
	public int AutoSaveIntervalSec { get; init; } = 60;
	public bool AutoSaveAskOnSaveAs { get; init; } = true;
	public bool AutoSaveAutoRedirect { get; init; } = true;
	public bool DeleteTempFileOnOpen { get; init; } = true;
	public bool EfsEncryption { get; init; } = true;
	public bool DestroyNoConfirm { get; init; } = false;
	public bool ScreenCaptureProtect { get; init; } = false;
	// Markdown 相关
	public bool MathRendering { get; init; } = true;
	public bool AutoRefreshPreview { get; init; } = true;
	public bool ImageInsertAsHtml { get; init; } = false;
	// Print margins and orientation.
	public int PrintMarginLeft { get; init; } = 25;
	public int PrintMarginRight { get; init; } = 25;
	public int PrintMarginTop { get; init; } = 25;
	public int PrintMarginBottom { get; init; } = 25;
	public bool PrintLandscape { get; init; } = false;
}

internal static class SettingsManager
{
	// 便携模式：若 exe 同目录存在标记文件 portable.marker，则配置改存到 exe 同目录的 Config\，
	// 否则沿用原位置 %AppData%\NotepadSharp\
	public static bool IsPortableMode { get; } =
		File.Exists(Path.Combine(AppContext.BaseDirectory, "portable.marker"));
	/// <summary>
	/// Static initializers run in textual order, so IsPortableMode must stay above this line or it
	/// would still read false here.
	/// </summary>
	public static string AppDataDir { get; } = IsPortableMode
		? Path.Combine(AppContext.BaseDirectory, "Config")
		: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NotepadSharp");
	/// <summary>
	/// Depends on AppDataDir being initialized first, for the same ordering reason.
	/// </summary>
	public static string SettingsFilePath { get; } = Path.Combine(AppDataDir, "settings.json");

	/// <summary>
	/// Starts as all defaults, so Current is usable even if Load is never called or fails.
	/// </summary>
	private static Settings _current = new();

	private static readonly JsonSerializerOptions _readOptions = new() { PropertyNameCaseInsensitive = true };
	private static readonly JsonSerializerOptions _writeOptions = new() { WriteIndented = true };

	public static Settings Current => _current;

	public static event Action? Changed;

	public static void Load()
	{
		if (!File.Exists(SettingsFilePath)) return;
		try
		{
			string json = File.ReadAllText(SettingsFilePath);
			Settings? loaded = JsonSerializer.Deserialize<Settings>(json, _readOptions);
			// JSON properties that are missing keep their initializer defaults, and a file
			// containing just null leaves _current unchanged.
			if (loaded is not null) _current = loaded;
		}
		catch (Exception)
		{
			// 损坏的配置文件，忽略并使用默认值。
		}
	}

	public static void Save(Settings settings)
	{
		// Assigned before the write, so Current reflects the new settings even when the file
		// cannot be written.
		_current = settings;
		try
		{
			string? dir = Path.GetDirectoryName(SettingsFilePath);
			// Creates the folder on the first save and does nothing if it already exists.
			if (dir is not null) Directory.CreateDirectory(dir);
			string json = JsonSerializer.Serialize<Settings>(_current, _writeOptions);
			File.WriteAllText(SettingsFilePath, json);
		}
		catch (Exception)
		{
			// 配置写入失败不影响主流程。
		}
		// Outside the try, so subscribers are notified after every Save, including failed writes,
		// and an exception from a handler reaches the caller.
		Changed?.Invoke();
	}
}
