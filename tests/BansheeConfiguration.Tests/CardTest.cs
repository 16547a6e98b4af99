using BansheeConfiguration.Components;
using BansheeConfiguration.Contracts;
using BansheeConfiguration.Platforms.Linux;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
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
    protected readonly PickedFolder Picker;
    protected readonly MauiApp MauiApp = MauiProgram.CreateMauiApp();

    protected CardTest()
    {
        Picker = new PickedFolder { Folder = Card };
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IFolderPickerService>(Picker);
        Services.AddFallbackServiceProvider(MauiApp.Services);
        Program.CreateWindow(MauiApp, (_, alert) =>
        {
            Alerts.Add(alert.Title);
            return Task.FromResult(Answers.Dequeue());
        });
    }

    protected string PathOnCard(params string[] parts) => Path.Combine([Card, .. parts]);

    /// <summary>Renders the page and chooses the card through "Choose folder".</summary>
    protected IRenderedComponent<Home> OpenCard(string folder = "Global")
    {
        var page = Render<Home>();
        page.Find("#chooseFolder").Click();
        ClickTab(page, folder);
        return page;
    }

    protected static void ClickTab(IRenderedComponent<Home> page, string folder) =>
        page.FindAll(".folder-tabs button").Single(tab => tab.TextContent == folder).Click();

    protected void WriteSounds(string folder, params int[] numbers)
    {
        Directory.CreateDirectory(PathOnCard(folder));
        foreach (var number in numbers)
        {
            File.Copy("sound.mp3", PathOnCard(folder, $"{number:000}.mp3"));
        }
    }

    protected string[] Sounds(string folder) =>
        Directory.GetFiles(PathOnCard(folder)).Select(Path.GetFileName).Order().ToArray()!;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Directory.Delete(Card, true);
    }

    protected class PickedFolder : IFolderPickerService
    {
        public string? Folder { get; set; }

        public Task<string?> PickFolderAsync() => Task.FromResult(Folder);
    }
}
