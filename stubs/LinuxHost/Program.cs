// Stand-in for the MAUI platform on Linux, where no MAUI platform runs: compiled into the app only
// for plain net10.0. It starts the app as a platform's entry point would and gives the window, the
// page and the page's BlazorWebView handlers, which have no native view behind them.
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;

namespace BansheeConfiguration.Platforms.Linux;

public static class Program
{
    public static void Main(string[] args)
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        var context = new MauiContext(mauiApp.Services);
        var window = CreateWindow(mauiApp, context);
        foreach (var webView in window.Page!.GetVisualTreeDescendants().OfType<BlazorWebView>())
        {
            SetHandler(webView, new BlazorWebViewHandler(), context);
        }

        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Creates the App's window and gives it and its page handlers in the given context, whose
    /// services answer the page's alerts.
    /// </summary>
    public static Window CreateWindow(MauiApp mauiApp, IMauiContext context)
    {
        var window = (Window)mauiApp.Services.GetRequiredService<IApplication>().CreateWindow(null);
        SetHandler(window, new WindowHandler(), context);
        SetHandler(window.Page!, new ViewHandler(), context);
        return window;
    }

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
