using BansheeConfiguration.Components;
using BansheeConfiguration.Contracts;
using BansheeConfiguration.Platforms.Linux;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Hosting;

// Application.Current, FilePicker.Default and the launcher's temp folder are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BansheeConfiguration.Tests;

/// <summary>
/// The app's page as the app joins it, on MauiProgram's services, with a temporary folder as the
/// card: the folder picker picks it, and alerts are answered from Answers.
/// </summary>
public abstract class CardTest : BunitContext
{
    protected readonly string Card = Directory.CreateTempSubdirectory("card").FullName;
    protected readonly Queue<bool> Answers = new();
    protected readonly List<string> Alerts = new();
    protected readonly MauiApp MauiApp = MauiProgram.CreateMauiApp();

    protected CardTest()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IFolderPickerService>(new PickedFolder(Card));
        Services.AddFallbackServiceProvider(MauiApp.Services);
        var alerts = new ServiceCollection()
            .AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (_, _) => (_, alert) =>
            {
                Alerts.Add(alert.Title);
                return Task.FromResult(Answers.Dequeue());
            })
            .BuildServiceProvider();
        Program.CreateWindow(MauiApp, new MauiContext(alerts));
    }

    protected string PathOnCard(params string[] parts) => Path.Combine([Card, .. parts]);

    /// <summary>Renders the page and chooses the card through "Choose folder".</summary>
    protected IRenderedComponent<Home> OpenCard(string folder = "Global")
    {
        var page = Render<Home>();
        page.Find("#chooseFolder").Click();
        if (folder != "Global")
        {
            page.FindAll(".folder-tabs button").Single(tab => tab.TextContent == folder).Click();
        }

        return page;
    }

    protected static void WriteSounds(string folder, params int[] numbers)
    {
        foreach (var number in numbers)
        {
            File.Copy("sound.mp3", Path.Combine(folder, $"{number:000}.mp3"));
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Directory.Delete(Card, true);
    }

    private class PickedFolder(string folder) : IFolderPickerService
    {
        public Task<string?> PickFolderAsync() => Task.FromResult<string?>(folder);
    }
}
