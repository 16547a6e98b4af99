using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace BansheeConfiguration;

/// <summary>
/// One window holding MainPage, which is the page the components show their alerts on.
/// </summary>
public class App : Application
{
	protected override Window CreateWindow(IActivationState? activationState) =>
		new Window(new MainPage()) { Title = "Banshee Configuration" };
}
