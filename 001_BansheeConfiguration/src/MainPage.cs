using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;

namespace BansheeConfiguration;

/// <summary>
/// The web view that shows the Blazor UI, with Components.Home as its root.
/// </summary>
public class MainPage : ContentPage
{
	public MainPage()
	{
		var blazorWebView = new BlazorWebView { HostPage = "wwwroot/index.html" };
		blazorWebView.RootComponents.Add(new RootComponent { Selector = "#app", ComponentType = typeof(Components.Home) });
		Content = blazorWebView;
	}
}
