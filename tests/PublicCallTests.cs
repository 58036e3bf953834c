/*
 * Calls the public methods of AdmobManager, InputManager, AudioManager and GameManager directly,
 * without menu presses. It checks their effects on scene objects, the log and saved files, and
 * restarts on the same save folder where a value must persist.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PublicCallTests
{
    [Fact]
    public void AdmobManagerShowsAndTearsDownTheAdOfTheNetworkState()
    {
        Play.Begin();
        // With the network off by default, DisableBanner also removes the offline ad, and two
        // ShowAdsOffline calls still leave a single Promo image.
        AdmobManager.Instance.DisableBanner();
        Engine.Step();
        Assert.False(Play.Shows("CanvasAdsOffline(Clone)"));
        AdmobManager.Instance.ShowAdsOffline();
        AdmobManager.Instance.ShowAdsOffline();
        Engine.Step();
        Assert.Single(Object.FindObjectsOfType<UnityEngine.UI.Image>(), image => image.gameObject.name == "Promo");
        AdmobManager.Instance.DestroyAdsOffline();
        Engine.Step();
        Assert.False(Play.Shows("CanvasAdsOffline(Clone)"));

        // On a carrier network the banner path runs instead and logs its show and destroy.
        // DestroyBanner also takes down an offline ad shown after the banner.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        AdmobManager.Instance.ShowBanner();
        Assert.EndsWith("Banner shown", Play.Log.Trim());
        AdmobManager.Instance.DisableBanner();
        Assert.EndsWith("Banner destroyed", Play.Log.Trim());
        AdmobManager.Instance.ShowAdsOffline();
        AdmobManager.Instance.DestroyBanner();
        Engine.Step();
        Assert.False(Play.Shows("CanvasAdsOffline(Clone)"));
    }

    [Fact]
    public void AnArrowKeyHeldThatFrameSwipesTheBoard()
    {
        Play.Begin();
        Play.Level(1);
        Play.Clear();
        Play.Put(PawnTypes.Block_02, 0, 0);
        // The key counts only in the frame KeyboardDetect runs in. The block slides from (0,0) to
        // (0,4), so Up raises y.
        Engine.Key(KeyCode.UpArrow);
        InputManager.Instance.KeyboardDetect();
        Engine.Run(1);
        Assert.Equal(PawnTypes.Block_02, Play.At(0, 4));
    }

    [Fact]
    public void AudioVolumesAreKeptAndTheMusicStopsAndPlays()
    {
        string folder = Play.Begin();
        AudioManager.Instance.ChangeMusicVolume(0.2f);
        AudioManager.Instance.ChangeSFXVolume(0.7f);
        AudioSource[] sources = Play.Find("AudioManager").GetComponents<AudioSource>();
        Assert.Equal(0.2f, sources[0].volume);
        Assert.Equal(0.7f, sources[1].volume);
        AudioManager.Instance.StopMusic();
        Assert.False(sources[0].isPlaying);
        AudioManager.Instance.PlayMusic();
        Assert.True(sources[0].isPlaying);

        Play.Begin(folder: folder);
        Engine.Run(1);
        Assert.Equal(0.2f, AudioManager.Instance.musicVolume);
        Assert.Equal(0.7f, Play.Find("AudioManager").GetComponents<AudioSource>()[1].volume);
    }

    [Fact]
    public void ProgressAndHighScoresAreSavedAndReadBackAfterARestart()
    {
        string folder = Play.Begin();
        Play.SaveProgress(2, 1, 12.5f);
        GameManager.UpdateHighScore(90, 2);
        // Saves go to userinfo.gd and highScore.gd in the folder Begin returns.
        Assert.True(File.Exists(Path.Combine(folder, "userinfo.gd")) && File.Exists(Path.Combine(folder, "highScore.gd")));

        Play.Begin(folder: folder);
        UserInfo user = GameManager.LoadUserInfor();
        Assert.Equal((2, 1, 12.5f), (user.GetMap(), user.GetStar(), user.GetCry()));
        // High scores are read back as a list of four, one per map, with map 2's score at index 2.
        Assert.Equal(new[] { 0, 0, 90, 0 }, GameManager.Instance.GetListHightScore());
    }
}
