using BansheeConfiguration.Contracts;
using Microsoft.Maui.Storage;
using WindowsStorage = Windows.Storage;

namespace BansheeConfiguration.Platforms.Windows
{
    public class FolderPickerService: IFolderPickerService
    {
        public async Task<string?> PickFolderAsync()
        {
            // Assumes the first MAUI window exists and is backed by a WinUI window; the picker
            // needs its handle.
            var nativeWindow = (Microsoft.Maui.MauiWinUIWindow)Microsoft.Maui.Controls.Application.Current.Windows[0].Handler.PlatformView;
            IntPtr winHandle = nativeWindow.WindowHandle;

            var folderPicker = new WindowsStorage.Pickers.FolderPicker();

            // Initialize the folder picker with the window handle (HWND).
            WinRT.Interop.InitializeWithWindow.Initialize(folderPicker, winHandle);

            // Set options for your folder picker
            folderPicker.SuggestedStartLocation = WindowsStorage.Pickers.PickerLocationId.Desktop;
            // Without at least one filter entry the picker will not open.
            folderPicker.FileTypeFilter.Add("*");

            var folder = await folderPicker.PickSingleFolderAsync();

            // The returned folder variable contains the picked folder.
            return folder?.Path;
        }
    }
}
