using BansheeConfiguration.Contracts;
using BansheeConfiguration.Services;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;

namespace BansheeConfiguration;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>();

		builder.Services.AddMauiBlazorWebView();
		builder.Services.AddSingleton<AudioPlayerService>();
		builder.Services.AddSingleton<DriveService>();
#if WINDOWS
		builder.Services.AddSingleton<IFolderPickerService, Platforms.Windows.FolderPickerService>();
#elif MACCATALYST
		builder.Services.AddSingleton<IFolderPickerService, Platforms.MacCatalyst.FolderPickerService>();
#else
		builder.Services.AddSingleton<IFolderPickerService, Platforms.Linux.FolderPickerService>();
#endif

		return builder.Build();
	}
}
