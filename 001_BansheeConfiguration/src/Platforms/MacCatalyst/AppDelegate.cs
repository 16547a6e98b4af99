/*
 * Registers the Mac Catalyst app delegate, which builds the app through MauiProgram.CreateMauiApp.
 */
using Foundation;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

namespace BansheeConfiguration;

[Register("AppDelegate")]
public class AppDelegate : MauiUIApplicationDelegate
{
	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
