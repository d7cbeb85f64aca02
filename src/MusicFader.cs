using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the mixer music volume to zero, switches the track, then fades back to the level read at
/// the start.
/// </summary>
public class MusicFader : MonoBehaviour
{
    [Header("Fade Settings")]
    [SerializeField] private float fadeOutTime = 0.6f;
    [SerializeField] private float fadeInTime = 0.6f;

    private Coroutine routine;
    // The level before the fade; below zero while no fade is running.
    private float start = -1f;

    /// <summary>
    /// A fade already running is stopped first, so two fades never fight over the volume.
    /// </summary>
    public void FadeToDeathMusic()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        routine = StartCoroutine(FadeTo(SoundManager.MusicType.Death));
    }
    public void FadeToInGameMusic()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        routine = StartCoroutine(FadeTo(SoundManager.MusicType.InGame));
    }


    private IEnumerator FadeTo(SoundManager.MusicType target)
    {
        if (SoundManager.Instance == null)
        {
            yield break;
        }

        // Read from the mixer only when no fade is running, so a fade that interrupts another
        // restores the level from before the first one.
        if (start < 0f) start = SoundManager.Instance.GetMusicVolume01();

        float t = 0f;

        while (t < fadeOutTime)
        {
            // Unscaled time keeps the fade running while the game is paused with timeScale 0.
            t += Time.unscaledDeltaTime;
            // A zero or negative duration jumps straight to the end value instead of dividing by
            // zero.
            float k = fadeOutTime <= 0f ? 1f : Mathf.Clamp01(t / fadeOutTime);
            SoundManager.Instance.SetMusicVolume(Mathf.Lerp(start, 0f, k));
            yield return null;
        }

        // The track is switched while the volume is at zero, so the cut is not heard.
        SoundManager.Instance.PlayMusic(target, true);

        t = 0f;

        while (t < fadeInTime)
        {
            t += Time.unscaledDeltaTime;
            float k = fadeInTime <= 0f ? 1f : Mathf.Clamp01(t / fadeInTime);
            SoundManager.Instance.SetMusicVolume(Mathf.Lerp(0f, start, k));
            yield return null;
        }

        // Sets the exact starting level, since the last step may have stopped short of k = 1.
        SoundManager.Instance.SetMusicVolume(start);

        start = -1f;
        routine = null;
    }
}
