/*
 * Holds the application title, used as the caption of message boxes.
 */
namespace NotepadSharp;

internal static class Strings
{
    public const string AppTitle = "NotepadSharp";
}
