// Stand-in for the MAUI platform on Linux: its dialogs are zenity's (Debian's package zenity).
using System.Diagnostics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Storage;

namespace BansheeConfiguration.Platforms.Linux;

public static class Zenity
{
    /// <summary>
    /// Runs zenity and returns what it printed, without the last line break, or null when the user
    /// cancelled or closed the dialog.
    /// </summary>
    public static async Task<string?> RunAsync(params string[] arguments)
    {
        using var process = Process.Start(new ProcessStartInfo("zenity", arguments) { RedirectStandardOutput = true })!;
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        return process.ExitCode == 0 ? output.TrimEnd('\n') : null;
    }

    /// <summary>Answers a page's alert: true when the user chose its accept button.</summary>
    public static async Task<bool> DisplayAlert(Page page, AlertArguments alert)
    {
        if (alert.Accept == null)
        {
            await RunAsync("--info", "--title", alert.Title, "--text", alert.Message, "--ok-label", alert.Cancel);
            return false;
        }

        return await RunAsync("--question", "--title", alert.Title, "--text", alert.Message,
            "--ok-label", alert.Accept, "--cancel-label", alert.Cancel) != null;
    }
}

/// <summary>FilePicker.Default on Linux: the chosen files' full paths, or null on cancel.</summary>
public class ZenityFilePicker : IFilePicker
{
    public async Task<FileResult?> PickAsync(PickOptions? options = null) => (await PickMultipleAsync(options))?.FirstOrDefault();

    public async Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null)
    {
        var files = await Zenity.RunAsync("--file-selection", "--multiple", "--separator=\n", "--title", options?.PickerTitle ?? "");
        return files?.Split('\n').Select(path => new FileResult(path)).ToList();
    }
}
