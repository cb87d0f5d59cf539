// Stand-ins for Windows Forms members that only .NET 9/10 has and Mono lacks:
// Application.SetColorMode, Form.FormScreenCaptureMode and TaskDialog. Mono draws no dark mode and
// excludes nothing from screen capture, so those two keep the value they are given. TaskDialog
// shows a small modal form with a button for each page button.
using System.Runtime.CompilerServices;

namespace System.Windows.Forms;

public enum SystemColorMode { Classic, System, Dark }

public enum ScreenCaptureMode { Allow, HideContent }

public static class WinFormsNet10Extensions
{
    private static SystemColorMode _colorMode;
    private static readonly ConditionalWeakTable<Form, StrongBox<ScreenCaptureMode>> _captureModes = new();

    extension(Application)
    {
        public static void SetColorMode(SystemColorMode systemColorMode) => _colorMode = systemColorMode;
    }

    extension(Form form)
    {
        public ScreenCaptureMode FormScreenCaptureMode
        {
            get => _captureModes.GetOrCreateValue(form).Value;
            set => _captureModes.GetOrCreateValue(form).Value = value;
        }
    }
}

public class TaskDialogIcon
{
    public static readonly TaskDialogIcon Information = new(SystemIcons.Information);

    private TaskDialogIcon(Icon icon) => Icon = icon;

    internal Icon Icon { get; }
}

public class TaskDialogButton(string text, bool enabled = true, bool allowCloseDialog = true)
{
    public static TaskDialogButton Cancel { get; } = new("Cancel");

    public string Text { get; } = text;
    public bool Enabled { get; } = enabled;
    public bool AllowCloseDialog { get; } = allowCloseDialog;
}

public class TaskDialogPage
{
    public string Caption { get; set; }
    public string Heading { get; set; }
    public string Text { get; set; }
    public TaskDialogIcon Icon { get; set; }
    /// <summary>
    /// AllowCancel is stored, but this stub's ShowDialog never reads it, so its window can always
    /// be closed from the title bar and then returns Cancel. In Windows Forms, a page with
    /// AllowCancel false and no Cancel button cannot be closed that way.
    /// </summary>
    public bool AllowCancel { get; set; }
    public List<TaskDialogButton> Buttons { get; } = [];
}

public static class TaskDialog
{
    /// <summary>Returns the button that was clicked, or Cancel when the dialog is closed.</summary>
    public static TaskDialogButton ShowDialog(IWin32Window owner, TaskDialogPage page)
    {
        TaskDialogButton result = TaskDialogButton.Cancel;
        using var form = new Form
        {
            Text = page.Caption,
            FormBorderStyle = FormBorderStyle.FixedDialog,
            StartPosition = FormStartPosition.CenterParent,
            MaximizeBox = false,
            MinimizeBox = false,
            ShowInTaskbar = false,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = new Padding(12)
        };
        var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
        if (page.Icon is not null)
            layout.Controls.Add(new PictureBox { Image = page.Icon.Icon.ToBitmap(), Size = new Size(32, 32) });
        layout.Controls.Add(new Label { Text = page.Heading, AutoSize = true, Font = new Font(form.Font, FontStyle.Bold) });
        layout.Controls.Add(new Label { Text = page.Text, AutoSize = true, MaximumSize = new Size(420, 0) });
        foreach (var pageButton in page.Buttons)
        {
            var button = new Button { Text = pageButton.Text, Enabled = pageButton.Enabled, AutoSize = true };
            button.Click += (_, _) =>
            {
                result = pageButton;
                if (pageButton.AllowCloseDialog) form.Close();
            };
            layout.Controls.Add(button);
        }
        form.Controls.Add(layout);
        form.ShowDialog(owner);
        return result;
    }
}
