/*
 * Covers the menu through the Game harness: the opening fade and loading on Start, Exit, the
 * language saved in PlayerPrefs and used in game and by the next menu, the Russian default, and
 * pausing with Escape.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Game
{
    [Fact]
    public void FadeClearsAndStartLoadsTheGameOnceCovered()
    {
        Assert.True(Scenes.Fade.fillAmount > 0.9f);
        // The fade clears within 62 frames; after Start the scene stays Menu while the fade
        // refills, and switches to Game within 15 more frames.
        Run("wait 62");
        Assert.Equal(0f, Scenes.Fade.fillAmount);
        Run("click Start", "wait 50");
        Assert.Equal("Menu", Engine.SceneName);
        Assert.InRange(Scenes.Fade.fillAmount, 0.8f, 0.99f);
        Run("wait 15");
        Assert.Equal("Game", Engine.SceneName);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Assert.Equal("the program has quit\n", Run("click Exit"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void EnglishIsSavedAndUsedByPinkieThePauseMenuAndTheNextMenu()
    {
        Run("click Rus");
        // The -1 default shows that the Rus click wrote the key as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("lang", -1));
        Run("click En");
        Assert.Equal(1, PlayerPrefs.GetInt("lang"));
        EnterGame();
        Assert.Equal("At first", Scenes.PinkieText.text);
        Assert.Equal("Menu", Scenes.PauseLabel.text);

        Run("Escape 1", "click Menu");
        bool pressed = false;
        // The listener is added after the menu reloads, so pressed turns true only if the saved
        // language clicks En on the next frame.
        Scenes.Buttons["En"].onClick.AddListener(() => pressed = true);
        Run("wait 1");
        Assert.True(pressed);
    }

    [Fact]
    public void RussianIsTheDefault()
    {
        EnterGame();
        Assert.Equal("Для начала", Scenes.PinkieText.text);
        Assert.Equal("Меню", Scenes.PauseLabel.text);
    }

    [Fact]
    public void EscapePausesAndResumesMusicCutsceneAndTime()
    {
        EnterGame();
        Bake();
        Use(0, 8);
        Run("wait 30");
        Assert.True(Scenes.Cutscene.isPlaying);
        double cutscene = Scenes.Cutscene.time;
        Run("Escape 1");
        string text = Scenes.PinkieText.text;
        Run("wait 60");
        Assert.True(Scenes.PauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Scenes.Cutscene.isPlaying);
        // The cutscene time holds to two decimals over 60 paused frames and advances more than 0.4
        // within 30 frames of resuming.
        Assert.Equal(cutscene, Scenes.Cutscene.time, 2);
        Assert.Equal(text, Scenes.PinkieText.text);

        Run("Escape 1", "wait 30");
        Assert.False(Scenes.PauseMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Scenes.Cutscene.isPlaying);
        Assert.True(Scenes.Cutscene.time > cutscene + 0.4);

        Run("Escape 1");
        // Leaving for the menu from pause must restore timeScale to 1.
        Assert.Equal("[Menu] time", Run("click Menu", "wait 1").Substring(0, 11));
        Assert.Equal(1f, Time.timeScale);
    }
}
