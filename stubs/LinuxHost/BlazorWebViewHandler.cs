// Stand-in for the MAUI platform on Linux: in place of a native web view, the BlazorWebView's
// handler serves its host page on a free loopback port, to be opened in any browser. The page's
// blazor.webview.js talks to the WebViewManager over a WebSocket, through window.external.
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.FileProviders;

namespace BansheeConfiguration.Platforms.Linux;

public class BlazorWebViewHandler : ViewHandler
{
    // What a native web view gives the page: window.external over the WebSocket, then Blazor.start().
    private const string Bridge = """
        <script>
        (() => {
            const socket = new WebSocket("ws://" + location.host + "/");
            const waiting = [];
            let receive = () => {};
            window.external = {
                sendMessage: message => socket.readyState === 1 ? socket.send(message) : waiting.push(message),
                receiveMessage: callback => receive = callback
            };
            socket.onmessage = e => receive(e.data);
            const opened = new Promise(resolve => socket.onopen = resolve);
            const loaded = new Promise(resolve => addEventListener("load", resolve));
            Promise.all([opened, loaded]).then(() => { waiting.forEach(m => socket.send(m)); Blazor.start(); });
        })();
        </script>
        """;

    /// <summary>
    /// Unlike MAUI's own handler, which hosts the components in a native web view, this one ignores
    /// platformView. It takes a free loopback port by binding port 0 and releasing it, then serves
    /// the host page there over HTTP.
    /// </summary>
    protected override void ConnectHandler(object platformView)
    {
        var view = (BlazorWebView)VirtualView;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var address = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
        probe.Stop();

        var hostPage = Path.Combine(AppContext.BaseDirectory, view.HostPage!);
        var manager = new SocketWebViewManager(MauiContext!.Services, address, Path.GetDirectoryName(hostPage)!, Path.GetFileName(hostPage));
        foreach (var root in view.RootComponents)
        {
            _ = manager.AddRootComponentAsync(root.ComponentType!, root.Selector!, ParameterView.Empty);
        }

        var listener = new HttpListener();
        listener.Prefixes.Add(address.ToString());
        listener.Start();
        _ = ServeAsync(listener, manager);
        manager.Navigate("/");
    }

    private static async Task ServeAsync(HttpListener listener, SocketWebViewManager manager)
    {
        while (listener.IsListening)
        {
            var context = await listener.GetContextAsync();
            if (context.Request.IsWebSocketRequest)
            {
                _ = manager.ConnectAsync(context);
            }
            else
            {
                manager.Respond(context);
            }
        }
    }

    private class SocketWebViewManager(IServiceProvider services, Uri address, string folder, string hostPage)
        : WebViewManager(services, Microsoft.AspNetCore.Components.Dispatcher.CreateDefault(), address, new PhysicalFileProvider(folder), new JSComponentConfigurationStore(), hostPage)
    {
        private WebSocket? socket;

        /// <summary>
        /// MAUI's handler would load this address in its web view, but here it is only printed for
        /// the user to open in a browser.
        /// </summary>
        protected override void NavigateCore(Uri absoluteUri) => Console.WriteLine($"Open {absoluteUri} in a browser");

        // Called in order on the dispatcher; waiting keeps the socket to one send at a time.
        protected override void SendMessage(string message)
        {
            try
            {
                socket?.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, default).Wait();
            }
            catch (AggregateException)
            {
                // The page went away; a new one connects and attaches again.
            }
        }

        /// <summary>A page's socket replaces the previous one; its messages go to the manager.</summary>
        public async Task ConnectAsync(HttpListenerContext context)
        {
            var current = socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var buffer = new byte[16384];
            var message = new MemoryStream();
            while (current.State == WebSocketState.Open)
            {
                var received = await current.ReceiveAsync(buffer, default);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }

                message.Write(buffer, 0, received.Count);
                if (received.EndOfMessage)
                {
                    MessageReceived(address, Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
        }

        public void Respond(HttpListenerContext context)
        {
            var response = context.Response;
            if (!TryGetResponseContent(context.Request.Url!.ToString(), true, out var status, out _, out var content, out var headers))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }

            response.StatusCode = status;
            response.ContentType = headers["Content-Type"];
            if (response.ContentType.StartsWith("text/html"))
            {
                // Native hosts provide window.external themselves, so here the Bridge script is
                // inserted before </head> of each HTML page that is served.
                var page = new StreamReader(content).ReadToEnd().Replace("</head>", Bridge + "</head>");
                content = new MemoryStream(Encoding.UTF8.GetBytes(page));
            }

            using (content)
            {
                content.CopyTo(response.OutputStream);
            }

            response.Close();
        }
    }
}
