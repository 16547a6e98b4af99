namespace BansheeConfiguration.Contracts
{
    /// <summary>
    /// Asks the user for a folder; each platform has its own. Null means nothing was chosen.
    /// </summary>
    public interface IFolderPickerService
    {
        Task<string?> PickFolderAsync();
    }
}
