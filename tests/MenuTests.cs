/*
 * Tests of the menu scene: its music, the save-folder print and the ad chosen for the network
 * state, the tutorial pages, the exit dialogue, sound toggles kept across a restart, leaderboard
 * posting, the store link and Play loading the saved map's level. Play.Begin returns the save
 * folder, and passing it back to Play.Begin restarts on the same saved data. The exit test instead
 * runs the built game as its own process and drives it with text commands on standard input.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartPlaysMapMusicPrintsSaveFolderAndShowsTheAdForTheNetwork()
    {
        string folder = Play.Begin();
        Assert.Contains(folder, Play.Log);
        Assert.Equal("M_map", Play.Find("AudioManager").GetComponent<AudioSource>().clip.name);
        // Offline by default, the offline ad canvas shows and no banner does; online: true swaps
        // the two.
        Assert.True(Play.Shows("CanvasAdsOffline(Clone)"));
        Assert.DoesNotContain("Banner shown", Play.Log);

        Play.Begin(online: true);
        Assert.False(Play.Shows("CanvasAdsOffline(Clone)"));
        Assert.Contains("Banner shown", Play.Log);
    }

    [Fact]
    public void TutorialStepsThroughItsPicturesAndCloses()
    {
        Play.Begin();
        Play.Press("Tuto");
        Image content = Play.Find("ContentTuto").GetComponent<Image>();
        Assert.Equal("Tuto0", content.sprite.name);
        Assert.False(Play.Find("Pre").GetComponent<Button>().interactable);
        Assert.False(Play.Shows("Lands"));
        Assert.False(Play.Find("Play").GetComponent<Button>().interactable);
        Play.Press("Next");
        Play.Press("Next");
        Assert.Equal("Tuto2", content.sprite.name);
        // The tutorial has three pictures, and Next is disabled on the last one, Tuto2.
        Assert.False(Play.Find("Next").GetComponent<Button>().interactable);
        Play.Press("Pre");
        Assert.Equal("Tuto1", content.sprite.name);
        Play.Press("Close");
        Assert.False(Play.Shows("TutoPage"));
        Assert.True(Play.Shows("Lands") && Play.Shows("City"));
        Assert.True(Play.Find("Sound").GetComponent<Toggle>().interactable);
        Play.Press("Play");
    }

    [Fact]
    public void ExitAsksAndNoGivesTheMenuBack()
    {
        Play.Begin();
        Play.Press("Exit");
        Assert.True(Play.Shows("ExitPage"));
        Assert.False(Play.Shows("Lands") || Play.Shows("City"));
        // Tuto is expected to take no press while the exit page is up.
        Assert.False(Scenes.Press("Tuto"));
        Play.Press("No");
        Assert.False(Play.Shows("ExitPage"));
        Assert.True(Play.Shows("Lands") && Play.Shows("City"));
        Play.Press("Tuto");
    }

    [Fact]
    public void ExitYesEndsTheProcess()
    {
        string home = Path.Combine(Path.GetTempPath(), "game-tests", "exit");
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.Environment["HOME"] = home;
        using (Process game = Process.Start(start))
        {
            // After Yes the game is expected to end with a nonzero code before show ExitPage can
            // print anything, so ExitPage never reaches the output.
            game.StandardInput.WriteLine("press Exit");
            game.StandardInput.WriteLine("press Yes");
            game.StandardInput.WriteLine("show ExitPage");
            game.StandardInput.WriteLine("quit");
            // Reading all output before WaitForExit keeps a full output pipe from stalling the
            // child while the test waits.
            string output = game.StandardOutput.ReadToEnd();
            game.WaitForExit();
            Assert.NotEqual(0, game.ExitCode);
            Assert.DoesNotContain("ExitPage", output);
        }
    }

    [Fact]
    public void SoundAndMusicTogglesHoldAfterARestart()
    {
        string folder = Play.Begin();
        Play.Press("Sound");
        Play.Press("Music");
        Engine.Run(1);
        // sources[0] is read as the music source and sources[1] as the effects source; with sound
        // off a one-shot leaves no entry.
        AudioSource[] sources = Play.Find("AudioManager").GetComponents<AudioSource>();
        Assert.False(sources[0].isPlaying);
        AudioManager.Instance.Shot("S_score");
        Assert.Empty(sources[1].oneShots);

        // A restart on the same folder keeps both toggles off. Turning Music back on plays the map
        // clip.
        Play.Begin(folder: folder);
        Engine.Run(1);
        sources = Play.Find("AudioManager").GetComponents<AudioSource>();
        Assert.False(sources[0].isPlaying);
        AudioManager.Instance.Shot("S_score");
        Assert.Empty(sources[1].oneShots);
        Play.Press("Music");
        Engine.Run(1);
        Assert.True(sources[0].isPlaying);
        Assert.Equal("M_map", sources[0].clip.name);
    }

    [Fact]
    public void RankPostsTheBestOfTheFourMapsOnlyWhenSignedIn()
    {
        Play.Begin();
        // The best scores are 40 on map 1 and 75 on map 3. A post is expected only after login,
        // and then with the best of all, 75.
        GameManager.UpdateHighScore(40, 1);
        GameManager.UpdateHighScore(75, 3);
        Play.Press("Rank");
        Assert.Contains("Login fail", Play.Log);
        Assert.DoesNotContain("best score", Play.Log);
        Play.Press("Login");
        Assert.Contains("You've successfully logged in", Play.Log);
        Play.Press("Rank");
        Assert.Contains("post hi score sucess", Play.Log);
        Assert.Contains(": best score 75", Play.Log);
    }

    [Fact]
    public void MoreGamesOpensTheStorePage()
    {
        Play.Begin();
        Play.Press("MoreGame");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/developer", Play.Log);
    }

    [Fact]
    public void PlayLoadsTheLevelOfTheSavedMap()
    {
        Play.Begin();
        Play.Press("Play");
        Engine.Step();
        Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(5 * 5, Play.Find("Boxes").transform.childCount);

        Play.Press("Map");
        Engine.Step();
        // Progress saved to map 2 from the menu takes effect on the next Play, which loads Level3,
        // the map index plus one.
        Play.SaveProgress(2, 0, 0);
        Play.Press("Play");
        Engine.Step();
        Assert.Equal("Level3", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
