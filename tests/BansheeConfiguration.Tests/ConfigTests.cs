/*
 * Tests that ticking options on a folder's tab writes their numbers, one per line, into that
 * folder's config.txt and unticking removes them. A volume override is stored as one more line,
 * 200 plus the volume, after the option numbers. A card's existing config files are read back into
 * ticked boxes and volumes when the card is chosen. The folder rules that keep an item off some
 * tabs are also checked. Each test works on CardTest's temporary card through OpenCard.
 */
using BansheeConfiguration.Domain;
using Bunit;

namespace BansheeConfiguration.Tests;

public class ConfigTests : CardTest
{
    [Fact]
    public void TickingAnOptionWritesTheFolderConfigAndUntickingRemovesIt()
    {
        var page = OpenCard("IN1");

        page.Find("#NoLoopMode").Change(true);
        page.Find("#Interruptible").Change(true);
        Assert.Equal(["20", "21"], File.ReadAllLines(PathOnCard("IN1", "config.txt")));

        page.Find("#NoLoopMode").Change(false);
        Assert.Equal(["21"], File.ReadAllLines(PathOnCard("IN1", "config.txt")));
        // Ticking on the IN1 tab writes only IN1's file and never creates the card's root
        // config.txt.
        Assert.False(File.Exists(PathOnCard("config.txt")));
    }

    [Fact]
    public void ItemsShowOnlyInTheFoldersTheirRulesAllow()
    {
        var onlyGlobal = new ConfigurationItem("No Mute", 1).OnlyGlobal();
        // ForbidFolder can be chained, and each call adds one more folder the item is kept out of.
        var notAmbient = new ConfigurationItem("Hierarchy Interrupts", 23).ForbidFolder("AMB").ForbidFolder("IN1");
        var noGlobal = new ConfigurationItem("Folder Only", 30).NoGlobal();

        Assert.True(onlyGlobal.CanBeUsedInFolder("Global"));
        // An empty folder name counts as the global folder for OnlyGlobal.
        Assert.True(onlyGlobal.CanBeUsedInFolder(""));
        Assert.False(onlyGlobal.CanBeUsedInFolder("IN2"));
        Assert.True(notAmbient.CanBeUsedInFolder("Global"));
        Assert.True(notAmbient.CanBeUsedInFolder("IN2"));
        Assert.False(notAmbient.CanBeUsedInFolder("AMB"));
        Assert.False(notAmbient.CanBeUsedInFolder("IN1"));
        Assert.False(noGlobal.CanBeUsedInFolder("Global"));
        Assert.True(noGlobal.CanBeUsedInFolder("IN3"));
    }

    [Fact]
    public void TheVolumeOverrideIsWrittenAsOneLineOf200PlusTheValue()
    {
        var page = OpenCard("IN3");
        page.Find("#NoLoopMode").Change(true);

        page.Find("#volumeCheckbox").Change(true);
        // With no volume typed, the default shows up as 300, which is 200 plus 100.
        Assert.Equal(["20", "300"], File.ReadAllLines(PathOnCard("IN3", "config.txt")));

        page.Find("input[name=volume]").Change("75");
        Assert.Equal(["20", "275"], File.ReadAllLines(PathOnCard("IN3", "config.txt")));
        page.Find("input[name=volume]").Change("");
        // An empty volume input leaves the last written line, 275, in place.
        Assert.Equal(["20", "275"], File.ReadAllLines(PathOnCard("IN3", "config.txt")));

        page.Find("#volumeCheckbox").Change(false);
        Assert.Equal(["20"], File.ReadAllLines(PathOnCard("IN3", "config.txt")));
        // Unlike the global volume in SoundTests, a folder's volume override raises no alert.
        Assert.Empty(Alerts);
    }

    [Fact]
    public void ACardsConfigFilesShowAsTickedBoxesAndVolumes()
    {
        // "x" is neither an option number nor a volume, and loading the card still succeeds.
        File.WriteAllLines(PathOnCard("config.txt"), ["1", "250", "x"]);
        Directory.CreateDirectory(PathOnCard("IN1"));
        File.WriteAllLines(PathOnCard("IN1", "config.txt"), ["21", "290", "24"]);

        var page = OpenCard();
        Assert.True(page.Find("#NoMute").HasAttribute("checked"));
        Assert.True(page.Find("#volumeCheckbox").HasAttribute("checked"));
        Assert.Equal("50", page.Find("input[name=volume]").GetAttribute("value"));

        ClickTab(page, "IN1");
        // 21 and 24 tick two boxes and 290 gives the volume 90, since 290 - 200 = 90.
        Assert.Equal(["Interruptible", "MomentaryInput"], page.FindAll(".config-item input[checked]").Select(box => box.Id));
        Assert.Equal("90", page.Find("input[name=volume]").GetAttribute("value"));

        page.Find("#SelfInterruptible").Change(true);
        Assert.Equal(["21", "24", "22", "290"], File.ReadAllLines(PathOnCard("IN1", "config.txt")));
    }

    [Fact]
    public void LoadingACardWithoutVolumesClearsTheVolumesOfTheCardBefore()
    {
        Directory.CreateDirectory(PathOnCard("IN1"));
        File.WriteAllLines(PathOnCard("IN1", "config.txt"), ["250"]);
        var page = OpenCard("IN1");
        Assert.True(page.Find("#volumeCheckbox").HasAttribute("checked"));

        // Choosing a second, empty card must clear the first card's volume; otherwise 250 would be
        // written next to 20.
        Picker.Folder = Directory.CreateTempSubdirectory("card").FullName;
        page.Find("#chooseFolder").Click();

        Assert.False(page.Find("#volumeCheckbox").HasAttribute("checked"));
        page.Find("#NoLoopMode").Change(true);
        Assert.Equal(["20"], File.ReadAllLines(Path.Combine(Picker.Folder, "IN1", "config.txt")));
        Directory.Delete(Picker.Folder, true);
    }
}
