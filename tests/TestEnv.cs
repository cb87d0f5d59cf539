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
    public static void ClickMenu(this Form form, params string[] path)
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
    /// texts. Fails when another number of dialogs opened; one more than answered is cancelled.
    /// </summary>
    public static List<string> Answer(Action action, params Action<Form>[] answers)
    {
        var seen = new List<string>();
        var answered = new HashSet<Form>();
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !answered.Contains(f));
            if (dialog is null) return;
            answered.Add(dialog);
            seen.Add(dialog.Text + ": " + DialogText(dialog));
            if (seen.Count <= answers.Length) answers[seen.Count - 1](dialog);
            else dialog.DialogResult = DialogResult.Cancel;
        };
        timer.Start();
        try { action(); }
        finally { timer.Dispose(); }
        Assert.Equal(answers.Length, seen.Count);
        return seen;
    }

    public static Action<Form> Reply(DialogResult result) => dialog => dialog.DialogResult = result;

    /// <summary>Types into the dialog's text box (a file dialog's file name) and accepts it.</summary>
    public static Action<Form> Type(string text) => dialog =>
    {
        var box = Descendants(dialog).First(c => c is TextBox
            || c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown);
        box.Text = text;
        if (dialog.AcceptButton is not null) dialog.AcceptButton.PerformClick();
        else dialog.DialogResult = DialogResult.OK;
    };

    public static IEnumerable<Control> Descendants(this Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

    /// <summary>The control (a button, a check box ...) with this text.</summary>
    public static T Find<T>(this Control parent, string text) where T : Control =>
        parent.Descendants().OfType<T>().First(c => c.Text == text);

    public static T OpenForm<T>() where T : Form => Application.OpenForms.OfType<T>().LastOrDefault();

    /// <summary>Pumps events until the condition holds, for at most five seconds.</summary>
    public static bool WaitFor(Func<bool> condition)
    {
        var until = DateTime.Now.AddSeconds(5);
        while (!condition() && DateTime.Now < until)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return condition();
    }

    /// <summary>Calls a private member of the program, for what only a pop-up menu reaches.</summary>
    public static object Call(this object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(target, args);

    public static T Field<T>(this object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(target);

    /// <summary>Mono's message box draws its text; it keeps it in a field.</summary>
    private static string DialogText(Form dialog) =>
        dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            ?.GetValue(dialog) as string
        ?? string.Join(" ", dialog.Controls.OfType<Control>().Select(c => c.Text));
}
