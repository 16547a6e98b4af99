/*
 * Tests the page itself. Choosing a folder through the picker makes it the card and creates its
 * seven folders, and the empty drive entry hides the configuration again. The folder tabs switch
 * both the config items and the sound list. Sounds are listed from 000.mp3 up to the first missing
 * number. The two reset buttons work on folder configs and listed sounds.
 */
using BansheeConfiguration.Components;
using Bunit;

namespace BansheeConfiguration.Tests;

public class PageTests : CardTest
{
    [Fact]
    public void ChoosingAFolderMakesItTheCardAndTheEmptyEntrySelectsNothing()
    {
        var page = OpenCard();

        // The drive list always starts with an empty entry, followed by the chosen card.
        Assert.Equal(["", Card], page.FindAll("#drive option").Select(option => option.GetAttribute("value")));
        Assert.True(page.Find($"#drive option[value='{Card}']").HasAttribute("selected"));
        // Choosing the card creates AMB and IN1 to IN6 on it.
        Assert.Equal(["AMB", "IN1", "IN2", "IN3", "IN4", "IN5", "IN6"], Directory.GetDirectories(Card).Select(Path.GetFileName).Order());
        // A missing hidden attribute means the configuration section is shown.
        Assert.Null(page.Find(".config-section").ParentElement!.GetAttribute("hidden"));

        page.Find("#refreshDrives").Click();
        Assert.Contains(Card, page.FindAll("#drive option").Select(option => option.GetAttribute("value")));

        page.Find("#drive").Change("");
        Assert.NotNull(page.Find(".config-section").ParentElement!.GetAttribute("hidden"));
    }

    [Fact]
    public void TabsShowTheFolderItemsAndSounds()
    {
        WriteSounds("AMB", 0, 1);
        var page = OpenCard();
        Assert.Contains("No Mute", page.Find(".config-arena").TextContent);
        // The Global tab has config items but no sound section.
        Assert.Empty(page.FindAll(".sound-section"));

        ClickTab(page, "AMB");

        Assert.Equal("Ambient Configuration", page.Find(".config-section h3").TextContent);
        var items = page.FindAll(".config-item label").Select(label => label.TextContent).ToList();
        Assert.Equal(["Playing Output - Start Mode", "Playing Output - Strobe Mode"], items);
        Assert.Equal(["000.mp3", "001.mp3"], page.FindAll(".sound-item label").Select(label => label.TextContent));
    }

    [Fact]
    public void SoundsAreListedUpToTheFirstGap()
    {
        WriteSounds("IN1", 0, 1, 3);
        File.WriteAllText(PathOnCard("IN1", "notes.mp3"), "");

        var page = OpenCard("IN1");

        // 003.mp3 is left out because 002 is missing, and notes.mp3 has no number name, so neither
        // is listed.
        Assert.Equal(["000.mp3", "001.mp3"], page.FindAll(".sound-item label").Select(label => label.TextContent));
    }

    [Fact]
    public void ResetsEmptyTheFolderConfigsAndDeleteTheListedSounds()
    {
        Directory.CreateDirectory(PathOnCard("IN2"));
        File.WriteAllLines(PathOnCard("config.txt"), ["1"]);
        File.WriteAllLines(PathOnCard("IN2", "config.txt"), ["20", "260"]);
        WriteSounds("IN1", 0, 1);
        WriteSounds("IN2", 0);
        var page = OpenCard("IN2");

        page.Find("#resetConfiguration").Click();

        // The root config.txt keeps its "1", while each folder after the first in
        // FolderTabs.Folders gets an empty config.txt, including folders that had none.
        Assert.Equal(["1"], File.ReadAllLines(PathOnCard("config.txt")));
        foreach (var folder in FolderTabs.Folders.Skip(1))
        {
            Assert.Empty(File.ReadAllLines(PathOnCard(folder, "config.txt")));
        }
        Assert.False(page.Find("#NoLoopMode").HasAttribute("checked"));

        page.Find("#resetSounds").Click();

        // Only the listed sounds are deleted, and config.txt stays in each folder.
        Assert.Equal(["config.txt"], Sounds("IN1"));
        Assert.Equal(["config.txt"], Sounds("IN2"));
        Assert.Empty(page.FindAll(".sound-item"));
    }
}
