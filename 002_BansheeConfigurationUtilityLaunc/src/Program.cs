/*
 * Launches an external configuration utility from a per-user temp folder, unpacking it from a zip
 * embedded in this assembly when needed. Main reuses an existing folder only if VerifyFileHashes
 * finds every listed file with its expected SHA-256 hash and the executable is present. Otherwise
 * it deletes the folder, writes the embedded zip into a fresh one with WriteResourceToFile,
 * extracts it there and starts the executable through RunEXE. Any exception ends in a console
 * message naming the folder to delete, then waits for Enter so the message stays readable.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace BansheeConfigurationUtilityLauncher;

class Program
{
    static void Main(string[] args)
    {
        // Starts empty so the catch block can still print it if building the path fails.
        string folderPath = "";
        try
        {
            folderPath = Path.Combine(Path.GetTempPath(), "Example Vendor", "Banshee Configuration Utility");
            string zipPath = Path.Combine(folderPath, "BansheeConfiguration.zip");
            string utilityPath = Path.Combine(folderPath, "BansheeConfiguration.exe");

            Console.WriteLine("Launching Banshee Configuration Utility");

            if (Directory.Exists(folderPath))
            {
                // The utility is checked on its own as well, so a missing executable still forces
                // a fresh extract even when every listed hash matches.
                if (VerifyFileHashes(folderPath) && File.Exists(utilityPath)) {
                    RunEXE(utilityPath);
                    return;
                }

                // If folder exists but its contents are invalid, delete and start over
                Directory.Delete(folderPath, true);
            }

            // Create the folder
            Directory.CreateDirectory(folderPath);

            // Extract the contents
            Console.WriteLine("\n\nExtracting Banshee Configuration Utility");
            Console.WriteLine(folderPath);
            Thread.Sleep(1000);
            WriteResourceToFile("BansheeConfigurationUtilityLauncher.BansheeUtilityWindows.zip", zipPath);
            ZipFile.ExtractToDirectory(zipPath, folderPath);

            // Launch the utility
            RunEXE(utilityPath);
        }
        catch (Exception e)
        {
            Console.WriteLine("Exception occured during the program!");
            Console.WriteLine("Please try again, if the problem persists try the following:");
            Console.WriteLine($"\t1. Manually delete the following directory: '{folderPath}'");
            Console.WriteLine($"\t2. Contact support@vendor.example with the exception below");
            Console.WriteLine("\n\nThe exception is:");
            // Math.Min keeps Substring in range: a 150-character message prints whole, while a
            // 5000-character one is cut to its first 2000 characters.
            Console.WriteLine(e.Message.Substring(0, Math.Min(e.Message.Length, 2000)));
            Console.WriteLine("\n\nPress the Enter key to exit");
            Console.ReadLine();
        }
        
    }

    static void RunEXE(string path)
    {
        // Process.Start does not wait for the utility to exit, so the launcher ends soon after
        // this call.
        Process.Start(path);
        Thread.Sleep(1000);
    }

    static void WriteResourceToFile(string resourceName, string fileName)
    {
        using var resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        // FileMode.Create truncates any existing file at this path before the resource bytes are
        // copied in.
        using var file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        resource.CopyTo(file);
    }

    private static bool VerifyFileHashes(string folderPath) {
        var cts = new CancellationTokenSource();
        var options = new ParallelOptions
        {
            CancellationToken = cts.Token,
            MaxDegreeOfParallelism = Environment.ProcessorCount
        };
        try
        {
            // Up to one file is hashed per processor at a time. The first missing file or mismatch
            // cancels the token shared through options, which makes Parallel.ForEach throw
            // OperationCanceledException, and that becomes a false result below.
            Parallel.ForEach(FileHashes.Hashes, options, (fileHashInfo) =>
            {
                // Lets iterations that start after another one has already found a failure skip
                // the file read and hashing.
                if (cts.IsCancellationRequested)
                    return;
                    
                var (filePath, expectedHash) = fileHashInfo;
                var path = Path.Combine(folderPath, filePath);
                string actualHash;
                if (!File.Exists(path)) {
                    Console.WriteLine($"Missing {filePath}");
                    cts.Cancel();
                    return;
                }

                actualHash = GetFileHash(path);
                if (actualHash != expectedHash) {
                    Console.WriteLine($"Hash mismatch for {filePath}");
                    cts.Cancel();
                    return;
                }
            });

            // Reached only when no entry cancelled, so an empty hash list also counts as verified.
            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
        catch (Exception)
        {
            // Other failures, such as an unreadable file, are not treated as a mismatch and
            // instead reach the catch block in Main.
            throw;
        }
        finally
        {
            cts.Cancel();
        }
    }

    private static string GetFileHash(string filePath)
    {
        using var sha256 = SHA256.Create();
        using var stream = File.OpenRead(filePath);
        // Produces lowercase hex without dashes, so 32 bytes become 64 characters, and the
        // expected hashes must be in this same form to compare equal.
        return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
    }
}
