/*
 * Tests sound handling on the page. Setting the global volume goes through an alert answered from
 * Answers. Added sounds are copied under the next free numbers. Deletes are confirmed and can
 * renumber the sounds that follow. The play button shows a stop icon while the AudioPlayerService
 * from MauiProgram's services reports the file as playing.
 */
using BansheeConfiguration.Platforms.Linux;
using BansheeConfiguration.Services;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;

namespace BansheeConfiguration.Tests;

public class SoundTests : CardTest
{
    [Fact]
    public void TheGlobalVolumeIsSetOnlyWhenTheAlertIsAnsweredYes()
    {
        var page = OpenCard();

        Answers.Enqueue(false);
        page.Find("#volumeCheckbox").Change(true);
        Assert.False(File.Exists(PathOnCard("config.txt")));
        Assert.False(page.Find("#volumeCheckbox").HasAttribute("checked"));
        // On a no, the page unticks the box through the JS function ClearSoundCheckbox and writes
        // nothing.
        JSInterop.VerifyInvoke("ClearSoundCheckbox");

        Answers.Enqueue(true);
        page.Find("#volumeCheckbox").Change(true);
        Assert.Equal(["300"], File.ReadAllLines(PathOnCard("config.txt")));
        // Each tick raises one alert titled IMPORTANT, so two ticks give two.
        Assert.Equal(["IMPORTANT", "IMPORTANT"], Alerts);
    }

    [Fact]
    public void AddedSoundsTakeTheNextNumbers()
    {
        WriteSounds("picked", 0, 1);
        // The picker hands back the same two files both times. An empty IN1 gets 000 and 001,
        // while IN2, which already has 000 and 001, gets 002 and 003.
        Program.SetFilePicker(new PickedFiles(PathOnCard("picked", "000.mp3"), PathOnCard("picked", "001.mp3")));
        WriteSounds("IN2", 0, 1);
        var page = OpenCard("IN1");

        page.Find("#AddSoundsBtn").Click();
        // Adding finishes asynchronously, so the test waits for the list to update.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".sound-item").Count));
        ClickTab(page, "IN2");
        page.Find("#AddSoundsBtn").Click();
        page.WaitForAssertion(() => Assert.Equal(4, page.FindAll(".sound-item").Count));

        Assert.Equal(["000.mp3", "001.mp3"], Sounds("IN1"));
        Assert.Equal(["000.mp3", "001.mp3", "002.mp3", "003.mp3"], Sounds("IN2"));
    }

    [Fact]
    public void DeletingTheLastSoundAsksOnceAndAMiddleOneCanReorderTheRest()
    {
        WriteSounds("IN1", 0, 1, 2, 3);
        // The different content of 001.mp3 lets the test follow this file through the reorder.
        File.WriteAllText(PathOnCard("IN1", "001.mp3"), "second");
        var page = OpenCard("IN1");

        Answers.Enqueue(true);
        // Deleting 003.mp3, the last sound, asks only "Confirm Delete", since no sound follows it.
        page.FindAll(".delete-btn")[3].Click();
        page.WaitForAssertion(() => Assert.Equal(["000.mp3", "001.mp3", "002.mp3"], Sounds("IN1")));
        Assert.Single(Alerts);

        Answers.Enqueue(true);
        Answers.Enqueue(true);
        // Deleting 000.mp3 asks to confirm and then whether to reorder. Yes renames 001 and 002 to
        // 000 and 001, so "second" ends up in 000.mp3.
        page.FindAll(".delete-btn")[0].Click();
        page.WaitForAssertion(() => Assert.Equal(["000.mp3", "001.mp3"], Sounds("IN1")));
        Assert.Equal("second", File.ReadAllText(PathOnCard("IN1", "000.mp3")));
        Assert.Equal(["Confirm Delete", "Confirm Delete", "Reorder Sounds?"], Alerts);
    }

    [Fact]
    public void PlayingShowsStopUntilTheSoundEndsOrIsStopped()
    {
        WriteSounds("IN1", 0);
        var page = OpenCard("IN1");
        var audio = MauiApp.Services.GetRequiredService<AudioPlayerService>();
        var sound = PathOnCard("IN1", "000.mp3");

        // A rect inside the play button marks its stop state.
        page.Find(".play-btn").Click();
        Assert.True(audio.IsFilePlaying(sound));
        Assert.NotEmpty(page.FindAll(".play-btn rect"));
        page.Find(".play-btn").Click();
        Assert.False(audio.IsFilePlaying(sound));

        page.Find(".play-btn").Click();
        // The sound ends on its own within the 5-second wait, and the button returns to play.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".play-btn rect")), TimeSpan.FromSeconds(5));
        Assert.False(audio.IsFilePlaying(sound));

        // Playing still starts while another reader holds the file open.
        using (File.OpenRead(sound))
        {
            page.Find(".play-btn").Click();
            Assert.True(audio.IsFilePlaying(sound));
        }
    }

    /// <summary>
    /// The picker returns fixed paths, and PickAsync throws, so adding sounds has to go through
    /// PickMultipleAsync.
    /// </summary>
    private class PickedFiles(params string[] paths) : IFilePicker
    {
        public Task<FileResult?> PickAsync(PickOptions? options = null) => throw new NotSupportedException();

        public Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) =>
            Task.FromResult<IEnumerable<FileResult>?>(paths.Select(path => new FileResult(path)));
    }
}
