using System.Diagnostics;

namespace BansheeConfiguration.Tests;

/// <summary>
/// Runs the launcher with a temporary folder of its own as the temp path; each test ends the app
/// the launcher started.
/// </summary>
public class LauncherTests : IDisposable
{
    private readonly string temp = Directory.CreateTempSubdirectory("launcher").FullName;

    private string AppFolder => Path.Combine(temp, "Example Vendor", "Banshee Configuration Utility");

    [Fact]
    public void TheFirstRunExtractsTheAppAndStartsIt()
    {
        var output = RunLauncher();

        Assert.Contains("Extracting Banshee Configuration Utility", output);
        Assert.Contains("Open http://127.0.0.1:", output);
        Assert.True(File.Exists(Path.Combine(AppFolder, "wwwroot", "index.html")));
    }

    [Fact]
    public void ALaterRunStartsTheAppWithoutExtracting()
    {
        RunLauncher();
        var marker = Path.Combine(AppFolder, "marker");
        File.WriteAllText(marker, "");

        var output = RunLauncher();

        Assert.DoesNotContain("Extracting", output);
        Assert.Contains("Open http://127.0.0.1:", output);
        Assert.True(File.Exists(marker));
    }

    [Fact]
    public void AMissingOrAlteredFileLeadsToAFreshExtract()
    {
        RunLauncher();
        File.Delete(Path.Combine(AppFolder, "BansheeConfiguration.dll"));
        Assert.Contains("Missing BansheeConfiguration.dll", RunLauncher());

        File.AppendAllText(Path.Combine(AppFolder, "wwwroot", "index.html"), " ");
        var output = RunLauncher();

        Assert.Contains("Hash mismatch for wwwroot/index.html", output);
        Assert.Contains("Extracting Banshee Configuration Utility", output);
        Assert.True(File.Exists(Path.Combine(AppFolder, "BansheeConfiguration.dll")));
        Assert.Contains("Open http://127.0.0.1:", output);
    }

    [Fact]
    public void AFailurePrintsTheRecoveryStepsAndWaitsForEnter()
    {
        File.WriteAllText(Path.Combine(temp, "Example Vendor"), "a file where the folder should be");

        var output = RunLauncher("\n");

        Assert.Contains($"1. Manually delete the following directory: '{AppFolder}'", output);
        Assert.Contains("Press the Enter key to exit", output);
    }

    /// <summary>
    /// Runs the launcher to its end, with input as what the user types; once the app it started
    /// prints its address, the app is ended.
    /// </summary>
    private string RunLauncher(string input = "")
    {
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "BansheeConfigurationUtilityLauncher"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.Environment["TMPDIR"] = temp;
        using var launcher = Process.Start(start)!;
        if (input != "")
        {
            // The launcher waits for what the user types.
            Assert.False(launcher.WaitForExit(TimeSpan.FromSeconds(2)));
        }

        launcher.StandardInput.Write(input);
        launcher.StandardInput.Close();

        var output = new List<string>();
        // The app shares the launcher's output, so the output only ends when both have ended.
        while (launcher.StandardOutput.ReadLine() is { } line)
        {
            output.Add(line);
            if (line.StartsWith("Open http"))
            {
                StopApp();
            }
        }

        launcher.WaitForExit();
        return string.Join("\n", output);
    }

    private void StopApp()
    {
        var app = Path.Combine(AppFolder, "BansheeConfiguration.exe");
        foreach (var id in Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(name => name!.All(char.IsAsciiDigit)))
        {
            if (new FileInfo($"/proc/{id}/exe").LinkTarget == app)
            {
                Process.GetProcessById(int.Parse(id!)).Kill();
            }
        }
    }

    public void Dispose() => Directory.Delete(temp, true);
}
