using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace BansheeConfigurationUtilityLauncher;

/// <summary>
/// Each file of the embedded app zip with its SHA-256, in the lowercase hex that
/// Program.GetFileHash writes.
/// </summary>
static class FileHashes
{
    public static readonly Dictionary<string, string> Hashes = Read();

    private static Dictionary<string, string> Read()
    {
        using var zip = new ZipArchive(Assembly.GetExecutingAssembly().GetManifestResourceStream("BansheeConfigurationUtilityLauncher.BansheeUtilityWindows.zip")!);
        return zip.Entries.Where(entry => entry.Name != "").ToDictionary(entry => entry.FullName, entry =>
        {
            using var stream = entry.Open();
            return Convert.ToHexStringLower(SHA256.HashData(stream));
        });
    }
}
