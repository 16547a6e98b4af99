/*
 * Windows entry point: the constructor loads the XAML, and CreateMauiApp hands setup to the shared
 * MauiProgram.
 */
using AppUI = Microsoft.UI.Xaml;

namespace BansheeConfiguration.WinUI
{
    public partial class App : Microsoft.Maui.MauiWinUIApplication, Microsoft.UI.Xaml.Markup.IXamlMetadataProvider
    {
        public App()
        {
            this.InitializeComponent();
        }

        protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
