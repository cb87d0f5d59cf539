/*
 * Copies the assembly's embedded resources that carry the NotepadSharp.Resources. prefix into a
 * fixed folder in the temp directory, and returns that folder. A .version file holding the
 * assembly version lets later calls skip extraction when it matches. It is written only after all
 * resources are copied, so an interrupted run repeats next time.
 */
using System.Reflection;

namespace NotepadSharp.Core;

internal static class ResourceExtractor
{
    private static readonly string TargetDir = Path.Combine(Path.GetTempPath(), "NotepadSharp", "md-resources");
    private static readonly string VersionFile = Path.Combine(TargetDir, ".version");

    public static string ExtractResources()
    {
        var asm = Assembly.GetExecutingAssembly();
        string version = asm.GetName().Version?.ToString() ?? "0.0.0.0";

        if (Directory.Exists(TargetDir) && File.Exists(VersionFile) && File.ReadAllText(VersionFile).Trim() == version)
            return TargetDir;

        Directory.CreateDirectory(TargetDir);

        const string prefix = "NotepadSharp.Resources.";
        foreach (var name in asm.GetManifestResourceNames())
        {
            if (!name.StartsWith(prefix)) continue;
            string relative = name[prefix.Length..];
            string outputPath;
            // Manifest names use dots for folders, so katex_fonts.X.woff2 is written as
            // fonts/X.woff2.
            if (relative.StartsWith("katex_fonts."))
            {
                string fontFile = relative["katex_fonts.".Length..];
                string fontDir = Path.Combine(TargetDir, "fonts");
                Directory.CreateDirectory(fontDir);
                outputPath = Path.Combine(fontDir, fontFile);
            }
            else
            {
                string fileName = MapResourceToFileName(relative);
                if (fileName == null) continue;
                outputPath = Path.Combine(TargetDir, fileName);
            }
            using var stream = asm.GetManifestResourceStream(name);
            if (stream is null) continue;
            // File.Create overwrites any existing file of the same name.
            using var file = File.Create(outputPath);
            stream.CopyTo(file);
        }

        File.WriteAllText(VersionFile, version);
        return TargetDir;
    }

    private static string MapResourceToFileName(string resourceSuffix)
    {
        // Every suffix, listed or not, maps to itself, so the file name equals the resource
        // suffix.
        return resourceSuffix switch
        {
            "markdown-light.css" => "markdown-light.css",
            "markdown-dark.css" => "markdown-dark.css",
            "highlight.min.js" => "highlight.min.js",
            "highlight-light.css" => "highlight-light.css",
            "highlight-dark.css" => "highlight-dark.css",
            "katex.min.js" => "katex.min.js",
            "katex.min.css" => "katex.min.css",
            "katex-auto-render.min.js" => "katex-auto-render.min.js",
            _ => resourceSuffix
        };
    }
}
