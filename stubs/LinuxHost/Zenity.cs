// Stand-in for the MAUI platform on Linux: its dialogs are zenity's (Debian's package zenity).
using System.Diagnostics;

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
}
