using NotepadSharp;
using NotepadSharp.Core;
using ScintillaNET;

namespace NotepadSharp.Tests;

/// <summary>
/// Starts windows as Program does, finds their menu items by text, and answers the modal dialogs
/// they open. The settings live under HOME, which .ci/run points at a fresh folder.
/// </summary>
internal static class TestEnv
{
    public static readonly string AutoSaveDir = NewDir();

    /// <summary>Settings for a test: defaults with an auto-save folder, so no start asks for one.</summary>
    public static void Settings(Func<Settings, Settings>? change = null) =>
        SettingsManager.Save((change ?? (s => s))(new Settings { AutoSaveDirectory = AutoSaveDir }));

    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ns-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string NewFile(string name, string content)
    {
        string path = Path.Combine(NewDir(), name);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>Creates the window as Program does from this command line, and shows it.</summary>
    public static Form Start(params string[] args)
    {
        var form = Program.CreateMainForm(Program.ParseArgs(args));
        form.Show();
        Application.DoEvents();
        return form;
    }

    public static Scintilla Editor(this Form form) => form.Controls.OfType<Scintilla>().Single();

    public static string Status(this Form form, string name) =>
        form.Controls.OfType<StatusStrip>().Single().Items[name].Text;

    /// <summary>Clicks the menu item found by its path of texts, without the access-key ampersands.</summary>
    public static void Click(this Form form, params string[] path)
    {
        ToolStripItemCollection items = form.MainMenuStrip.Items;
        ToolStripMenuItem item = null;
        foreach (string text in path)
        {
            item = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text);
            items = item.DropDownItems;
        }
        item.PerformClick();
        Application.DoEvents();
    }

    /// <summary>
    /// Answers the modal dialogs that the action opens, in order, and returns their captions and
    /// texts. Fails when fewer dialogs opened than were answered.
    /// </summary>
    public static List<string> Answer(Action action, params DialogResult[] answers)
    {
        var seen = new List<string>();
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (dialog is null || seen.Count >= answers.Length) return;
            seen.Add(dialog.Text + ": " + DialogText(dialog));
            dialog.DialogResult = answers[seen.Count - 1];
        };
        timer.Start();
        try { action(); }
        finally { timer.Dispose(); }
        Assert.Equal(answers.Length, seen.Count);
        return seen;
    }

    /// <summary>Mono's message box draws its text; it keeps it in a field.</summary>
    private static string DialogText(Form dialog) =>
        dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            ?.GetValue(dialog) as string
        ?? string.Join(" ", dialog.Controls.OfType<Control>().Select(c => c.Text));
}
