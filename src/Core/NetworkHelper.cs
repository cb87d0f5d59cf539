using System.Net.Http;

namespace NotepadSharp.Core;

/// <summary>
/// Downloads a file over HTTP. A status that is not success, or a network error, faults the task.
/// </summary>
internal class NetworkHelper
{
    public async Task DownloadFile(string url, string destinationPath)
    {
        using var client = new HttpClient();
        using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();
        using var file = File.Create(destinationPath);
        await response.Content.CopyToAsync(file);
    }
}
