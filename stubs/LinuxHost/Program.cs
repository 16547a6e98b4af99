// Stand-in for the MAUI platform on Linux, where no MAUI platform runs: compiled into the app only
// for plain net10.0. It starts the app as a platform's entry point would and gives the window, the
// page and the page's BlazorWebView handlers, which have no native view behind them.
using System.Reflection;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace BansheeConfiguration.Platforms.Linux;

public static class Program
{
    public static void Main(string[] args)
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        SetFilePicker(new ZenityFilePicker());
        var window = CreateWindow(mauiApp, Zenity.DisplayAlert);
        foreach (var webView in window.Page!.GetVisualTreeDescendants().OfType<BlazorWebView>())
        {
            SetHandler(webView, new BlazorWebViewHandler(), new MauiContext(mauiApp.Services));
        }

        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Creates the App's window and gives it and its page handlers; displayAlert answers the page's
    /// alerts, through the service that MAUI looks up for them.
    /// </summary>
    public static Window CreateWindow(MauiApp mauiApp, Func<Page, AlertArguments, Task<bool>> displayAlert)
    {
        var alerts = new ServiceCollection()
            .AddKeyedSingleton("Microsoft.Maui.Controls.DisplayAlert", displayAlert)
            .BuildServiceProvider();
        var context = new MauiContext(alerts);
        var window = (Window)mauiApp.Services.GetRequiredService<IApplication>().CreateWindow(null);
        SetHandler(window, new WindowHandler(), context);
        SetHandler(window.Page!, new ViewHandler(), context);
        return window;
    }

    /// <summary>Sets FilePicker.Default, which MAUI only lets a platform set.</summary>
    public static void SetFilePicker(IFilePicker filePicker) =>
        typeof(FilePicker).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [filePicker]);

    private static void SetHandler(IElement element, IElementHandler handler, IMauiContext context)
    {
        handler.SetMauiContext(context);
        element.Handler = handler;
    }

    private class WindowHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, WindowHandler>())
    {
        protected override object CreatePlatformElement() => new object();
    }
}

public class ViewHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, ViewHandler>())
{
    protected override object CreatePlatformView() => new object();
}
