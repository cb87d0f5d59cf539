using NotepadSharp.Forms;

namespace NotepadSharp.Tests;

public class StartupTests
{
    [Fact]
    public void File_and_line_on_the_command_line_open_in_the_editor()
    {
        TestEnv.Settings();
        string path = TestEnv.NewFile("notes.txt", "one\r\ntwo\r\nthree\r\n");

        using var form = TestEnv.Start(path, "--line", "2");

        Assert.IsType<EditorForm>(form);
        Assert.Equal("notes.txt - NotepadSharp", form.Text);
        Assert.Equal("one\r\ntwo\r\nthree\r\n", form.Editor().Text);
        Assert.Equal("Ln 2", form.Status("_statusLine"));
        Assert.Equal("Col 1", form.Status("_statusCol"));
    }
}
