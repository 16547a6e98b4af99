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
        Assert.False(File.Exists(PathOnCard("config.txt")));
    }

    [Fact]
    public void ItemsShowOnlyInTheFoldersTheirRulesAllow()
    {
        var onlyGlobal = new ConfigurationItem("No Mute", 1).OnlyGlobal();
        var notAmbient = new ConfigurationItem("Hierarchy Interrupts", 23).ForbidFolder("AMB").ForbidFolder("IN1");
        var noGlobal = new ConfigurationItem("Folder Only", 30).NoGlobal();

        Assert.True(onlyGlobal.CanBeUsedInFolder("Global"));
        Assert.True(onlyGlobal.CanBeUsedInFolder(""));
        Assert.False(onlyGlobal.CanBeUsedInFolder("IN2"));
        Assert.True(notAmbient.CanBeUsedInFolder("Global"));
        Assert.True(notAmbient.CanBeUsedInFolder("IN2"));
        Assert.False(notAmbient.CanBeUsedInFolder("AMB"));
        Assert.False(notAmbient.CanBeUsedInFolder("IN1"));
        Assert.False(noGlobal.CanBeUsedInFolder("Global"));
        Assert.True(noGlobal.CanBeUsedInFolder("IN3"));
    }
}
