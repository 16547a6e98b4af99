// Stand-in for the MAUI platform on Linux: the folder picker hands on to zenity.
using BansheeConfiguration.Contracts;

namespace BansheeConfiguration.Platforms.Linux
{
    public class FolderPickerService : IFolderPickerService
    {
        public Task<string?> PickFolderAsync() => Zenity.RunAsync("--file-selection", "--directory");
    }
}
