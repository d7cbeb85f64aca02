/*
 * These tests cover the game-over panel, pausing, SoundManager's effect pool, music and mixer
 * volumes, MusicFader's fades, the menu buttons and a pointer-following parallax panel. Music is
 * the SoundManager's own AudioSource. Since its clips carry their field names, tests check what
 * plays by clip name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

public class UiTests : GameTest
{
    AudioSource Music => sound.GetComponent<AudioSource>();

    [Fact]
    public void GameOver_PlayersDeathFadesThePanelInOnce_AndItsButtonsWorkOnceOpaque()
    {
        Player creature = null;
        CanvasGroup group = null;
        Engine.Build(() =>
        {
            var panel = Add<activarpanel>(Obj("GameOver"));
            group = panel.GetComponent<CanvasGroup>();
            Add<GameManager>(Obj("GameManager"), ("gameOverPanel", panel));
            var fader = Add<MusicFader>(Obj("MusicFader"));
            var go = Obj("Player", tag: "Player");
            Add<Rigidbody>(go);
            creature = Add<Player>(go, ("musicFader", fader));
        });
        Run(0.1f);
        Assert.False(group.gameObject.activeSelf);

        float received = 0f;
        // OnDamageReceive is static, so it is cleared straight after the hit to keep it out of
        // later tests.
        PlayerEvents.OnDamageReceive = damage => received = damage;
        creature.GetDamage(150f);
        PlayerEvents.OnDamageReceive = null;
        Assert.Equal(150f, received);
        // After 0.75 s the creature is gone, the panel is half faded in and not yet interactable,
        // and the death track plays.
        Run(0.75f);
        Assert.True(creature == null);
        Assert.True(group.gameObject.activeSelf);
        Assert.InRange(group.alpha, 0.4f, 0.6f);
        Assert.False(group.interactable);
        Assert.Equal("death", Music.clip.name);

        // A second GameOver must not restart the fade. 0.9 s on, the panel is expected fully
        // opaque and only then interactable.
        GameManager.Instance.GameOver();
        Run(0.9f);
        Assert.Equal(1f, group.alpha);
        Assert.True(group.interactable);
    }

    [Fact]
    public void Pause_EscapeThePauseButtonAndContinuarStopAndReturnTime()
    {
        PauseController pause = null;
        GameObject menu = null;
        Engine.Build(() =>
        {
            menu = Obj("PauseMenu");
            pause = Add<PauseController>(Obj("PauseController"), ("pauseMenuRoot", menu));
            Add<GameManager>(Obj("GameManager"), ("pauseController", pause));
        });
        Run(0.1f);
        Assert.False(menu.activeSelf);

        // Holding Escape across frames toggles pause once, since a press counts on one frame only.
        // Resuming takes a release and a new press.
        Engine.Key(Key.Escape, true);
        Run(0.5f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(menu.activeSelf);
        float frozen = Time.time;
        Run(0.5f);
        Assert.Equal(frozen, Time.time);
        Engine.Key(Key.Escape, false);
        Engine.Key(Key.Escape, true);
        Run(0.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(menu.activeSelf);

        // Resuming is expected to restore the scale from before the pause, 0.5.
        Time.timeScale = 0.5f;
        GameManager.Instance.Pause();
        Assert.Equal(0f, Time.timeScale);
        pause.TogglePause();
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void Pause_ResumeFallsBackTo1WhenTheSavedScaleWas0()
    {
        PauseController pause = null;
        Engine.Build(() => pause = Add<PauseController>(Obj("PauseController")));
        Run(0.1f);

        Time.timeScale = 0f;
        pause.PauseGame();
        pause.ResumeGame();

        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Sound_EffectsGoRoundThePool_MusicByType_VolumesInDecibels()
    {
        // One frame lets SoundManager set up its sources. sources[0] is its own AudioSource, the
        // music.
        Run(0.1f);
        var sources = sound.GetComponentsInChildren<AudioSource>();
        // After twelve effects, the thirteenth, fxUI1, is expected back at sources[1], while
        // balaDisparo still plays in sources[2].
        for (int i = 0; i < 12; i++) sound.PlayBalaDisparo();
        sound.PlayFXUI1();
        Assert.Equal("fxUI1", sources[1].clip.name);
        Assert.Equal("balaDisparo", sources[2].clip.name);
        Assert.True(sources[2].isPlaying);

        sound.PlayMusic(SoundManager.MusicType.InGame);
        Assert.Equal("inGame", Music.clip.name);
        Assert.True(Music.loop);

        // Full volume is 0 dB and mute is -80 dB. A level of 0.5 must read back through decibels
        // within 0.001, and unmuting restores 1.
        sound.SetMusicVolume01(1f);
        Assert.True(musicMixer.GetFloat("MusicVolume", out float db) && db == 0f);
        sound.SetMusicVolume01(0.5f);
        Assert.InRange(sound.GetMusicVolume01(), 0.499f, 0.501f);
        sound.MuteSfx(true);
        Assert.True(sfxMixer.GetFloat("SFXVolume", out db) && db == -80f);
        sound.MuteSfx(false);
        Assert.Equal(1f, sound.GetSfxVolume01());
    }

    [Fact]
    public void MusicFader_FadesOutSwitchesTheTrackAndFadesBackEvenWhilePaused()
    {
        MusicFader fader = null;
        Engine.Build(() => fader = Add<MusicFader>(Obj("MusicFader")));
        Run(0.1f);
        sound.PlayMusic(SoundManager.MusicType.Menu);
        sound.SetMusicVolume01(0.5f);
        // Time is frozen here, so the fade has to run regardless of timeScale.
        Time.timeScale = 0f;

        fader.FadeToInGameMusic();
        // At 0.3 s the volume is partway down with the menu track still on. By 0.65 s the track
        // has switched near silence, and 0.7 s later the level is back at 0.5.
        Run(0.3f);
        Assert.InRange(sound.GetMusicVolume01(), 0.1f, 0.4f);
        Assert.Equal("menu", Music.clip.name);
        Run(0.35f);
        Assert.Equal("inGame", Music.clip.name);
        Assert.True(sound.GetMusicVolume01() < 0.1f);
        Run(0.7f);
        Assert.InRange(sound.GetMusicVolume01(), 0.499f, 0.501f);

        // A fade that interrupts another still comes back to the level from before both.
        fader.FadeToDeathMusic();
        Run(0.3f);
        fader.FadeToInGameMusic();
        Run(1.5f);
        Assert.InRange(sound.GetMusicVolume01(), 0.499f, 0.501f);
    }

    [Fact]
    public void Menu_SceneButtonExitButtonPanelSwitcherAndHover()
    {
        SceneButton jugar = null;
        ExitButton salir = null;
        PanelSwitcher opciones = null;
        ButtonTMPHover hover = null;
        GameObject main = null, options = null;
        TMP_Text text = null;
        Engine.Build(() =>
        {
            main = Obj("MainPanel");
            options = Obj("OptionsPanel");
            options.SetActive(false);
            jugar = Add<SceneButton>(Obj("Jugar", parent: main.transform), ("sceneToLoad", "Arena"));
            text = Add<TextMeshProUGUI>(Obj("Text", parent: jugar.transform));
            hover = Add<ButtonTMPHover>(jugar.gameObject);
            opciones = Add<PanelSwitcher>(Obj("Opciones", parent: main.transform), ("panelToHide", main), ("panelToShow", options));
            salir = Add<ExitButton>(Obj("Salir", parent: main.transform));
        });
        Run(0.1f);

        // Hover turns the button's child text yellow, and leaving turns it white.
        hover.OnPointerEnter(new PointerEventData());
        Assert.Equal(Color.yellow, text.color);
        hover.OnPointerExit(new PointerEventData());
        Assert.Equal(Color.white, text.color);

        opciones.Switchpanel();
        Assert.False(main.activeSelf);
        Assert.True(options.activeSelf);

        string loaded = null;
        // Engine.SceneLoader captures the name. Once the load runs, the panel is destroyed but
        // SoundManager.Instance remains.
        Engine.SceneLoader = name => loaded = name;
        jugar.LoadScene();
        Run(0.1f);
        Assert.Equal("Arena", loaded);
        Assert.True(main == null);
        Assert.True(SoundManager.Instance != null);

        salir.ExitGame();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void Parallax_PanelAndLayersFollowThePointer_AndRecenter()
    {
        UIParallaxPanelMouse parallax = null;
        RectTransform panel = null, logo = null;
        Engine.Build(() =>
        {
            // The canvas sits at 960, 540 in screen pixels. The pointer at 1060, 540 is therefore
            // 100 px right of the panel's centre, a quarter of its 400 px width, and level with
            // it.
            var canvas = Obj("Canvas", new Vector3(960, 540, 0));
            Add<Canvas>(canvas);
            panel = Add<RectTransform>(Obj("Panel", parent: canvas.transform), ("sizeDelta", new Vector2(400, 200)));
            logo = Add<RectTransform>(Obj("Logo", new Vector3(0, 50, 0), panel.transform));
            parallax = Add<UIParallaxPanelMouse>(panel.gameObject,
                ("layers", new[] { new UIParallaxPanelMouse.Layer { target = logo, strength = new Vector2(10, 6) } }));
        });

        Engine.MouseMove(1060, 540);
        Run(2f);
        Assert.InRange(panel.anchoredPosition.x, 10.5f, 11.5f);
        Assert.InRange(logo.anchoredPosition.x, 4f, 4.8f);
        // With the pointer level with the centre, the logo's y stays at 50 despite its y strength
        // of 6.
        Assert.InRange(logo.anchoredPosition.y, 49.9f, 50.1f);

        // RecenterNow is expected to put both back at once, with no easing.
        parallax.RecenterNow();
        Assert.Equal(0f, panel.anchoredPosition.x);
        Assert.Equal(0f, logo.anchoredPosition.x);
    }
}
