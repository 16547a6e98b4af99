// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served here): the view that MainPage
// holds. It only carries the host page and the root components; the platform's handler runs them.
using Microsoft.Maui.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class BlazorWebView : View
    {
        /// <summary>The host page, relative to the app's folder, e.g. wwwroot/index.html.</summary>
        public string? HostPage { get; set; }

        public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();
    }

    public class RootComponent
    {
        /// <summary>The CSS selector of the element in the host page the component renders into.</summary>
        public string? Selector { get; set; }

        public Type? ComponentType { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>Adds the services the components' web view needs (JS runtime, navigation).</summary>
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
        {
            return services.AddBlazorWebView();
        }
    }
}
