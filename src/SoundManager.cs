/*
 * Keeps one SoundManager alive across scene loads and routes all music and sound effects through
 * it. Awake destroys any later duplicate GameObject, then creates a looping music source and a
 * fixed pool of SFX sources on this object, wired to the serialized mixer groups. It maps each
 * MusicType to its clip list and applies the initial volumes twice: immediately and again one
 * frame later. Effects cycle round-robin through the pool, while music uses the single source.
 * Volumes are given as 0–1 values and converted to decibels on the mixers' exposed parameters, and
 * the Get methods convert back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any instance created later destroys its whole
    /// GameObject.
    /// </summary>
    public static SoundManager Instance { get; private set; }

    [Header("Mixers")]
    [SerializeField] private AudioMixer sfxMixer;
    [SerializeField] private AudioMixer musicMixer;

    [Header("AudioMixerGroup Routing")]
    [SerializeField] private AudioMixerGroup sfxGroup;
    [SerializeField] private AudioMixerGroup musicGroup;

    [SerializeField] private AudioSource musicSource;

    [Header("Music Lists")]
    [SerializeField] private ClipList menu;
    [SerializeField] private ClipList inGame;
    [SerializeField] private ClipList death;

    [Header("SFX Lists")]
    [SerializeField] private ClipList bichiAtaque;
    [SerializeField] private ClipList patricioAtaque;
    [SerializeField] private ClipList donHugoAtaque;
    [SerializeField] private ClipList donHugoSpecial;
    [SerializeField] private ClipList lucreSpecial;
    [SerializeField] private ClipList lucreAttack;
    [SerializeField] private ClipList balaDisparo;
    [SerializeField] private ClipList remolino;
    [SerializeField] private ClipList muerte1;
    [SerializeField] private ClipList muerte2;
    [SerializeField] private ClipList muerte3;
    [SerializeField] private ClipList bichiSalto;
    [SerializeField] private ClipList fxUI1;
    [SerializeField] private ClipList fxUI2;
    [SerializeField] private ClipList bichiMuerte;
    [SerializeField] private ClipList bobinoideRush;
    [SerializeField] private ClipList balaDaño;

    [Header("Initial Volumes")]
    [Range(0f, 1f)]
    [SerializeField] private float initialSfxVolume = 1f;

    [Range(0f, 1f)]
    [SerializeField] private float initialMusicVolume = 1f;

    /// <summary>
    /// Sized to Mathf.Max(1, sfxPolyphony): 12 gives twelve sources, and zero or a negative value
    /// still gives one.
    /// </summary>
    private AudioSource[] sfxSources;

    /// <summary>
    /// The pool slot handed out next; it wraps back to zero after the last source.
    /// </summary>
    private int sfxIndex;

    /// <summary>
    /// Keyed by ClipList reference and holds only the most recent source per list; StopSfx stops
    /// that source only while it still plays one of the list's clips.
    /// </summary>
    private Dictionary<ClipList, AudioSource> activeSfx =
        new Dictionary<ClipList, AudioSource>();

    [Header("Mixer Exposed Params")]
    [SerializeField] private string sfxVolumeParam = "SFXVolume";
    [SerializeField] private string musicVolumeParam = "MusicVolume";

    [Header("Sources")]
    [SerializeField] private int sfxPolyphony = 12;

    /// <summary>
    /// One clip is picked uniformly per play. SFX draw their pitch between pitchMin and pitchMax,
    /// while music always plays at pitch 1 and uses only volume.
    /// </summary>
    [System.Serializable]
    public class ClipList
    {
        public List<AudioClip> clips = new List<AudioClip>();

        [Range(0f, 1f)]
        public float volume = 1f;

        [Range(0.1f, 3f)]
        public float pitchMin = 1f;

        [Range(0.1f, 3f)]
        public float pitchMax = 1f;
    }

    public enum MusicType
    {
        Menu,
        InGame,
        Death
    }

    /// <summary>
    /// Built in Awake from the three serialized lists; PlayMusic rebuilds it if it is still null.
    /// </summary>
    private Dictionary<MusicType, ClipList> musicMap;

    private void Awake()
    {
        Debug.Log("Pinga");
        // A duplicate returns here, before any sources are created or Instance is changed.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        InitSources();
        InitMusicMap();

        ApplyInitialVolumes();
        DebugMixerParams();
        DebugRouting("After InitSources");

        // Writes the initial volumes to the mixers again one frame after Awake, overriding
        // whatever was written in between.
        StartCoroutine(ApplyInitialVolumesNextFrame());
    }

    private IEnumerator ApplyInitialVolumesNextFrame()
    {
        yield return null;
        ApplyInitialVolumes();
    }

    private void ApplyInitialVolumes()
    {
        SetSfxVolume(initialSfxVolume);
        SetMusicVolume(initialMusicVolume);
    }

    private void InitSources()
    {
        if (musicSource == null)
        {
            musicSource = gameObject.AddComponent<AudioSource>();
        }

        musicSource.playOnAwake = false;
        musicSource.loop = true;
        musicSource.outputAudioMixerGroup = musicGroup;

        // The minimum of one source keeps the modulo in NextSfxSource from dividing by zero.
        sfxSources = new AudioSource[Mathf.Max(1, sfxPolyphony)];

        for (int i = 0; i < sfxSources.Length; i++)
        {
            AudioSource src = gameObject.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.loop = false;
            src.outputAudioMixerGroup = sfxGroup;
            sfxSources[i] = src;
        }

        sfxIndex = 0;
    }

    private void InitMusicMap()
    {
        musicMap = new Dictionary<MusicType, ClipList>
        {
            { MusicType.Menu, menu },
            { MusicType.InGame, inGame },
            { MusicType.Death, death }
        };
    }

    /// <summary>
    /// With 12 sources, the thirteenth call gets the first source again, and PlayOneShotRandom cuts
    /// off whatever it is still playing.
    /// </summary>
    private AudioSource NextSfxSource()
    {
        AudioSource src = sfxSources[sfxIndex];
        sfxIndex = (sfxIndex + 1) % sfxSources.Length;
        return src;
    }

    public void PlayOneShotRandom(ClipList list, float volumeMul = 1f)
    {
        // A null or empty list returns before a pool slot is consumed.
        if (list == null || list.clips == null || list.clips.Count == 0)
            return;

        AudioClip c = list.clips[Random.Range(0, list.clips.Count)];
        if (c == null) return;

        AudioSource src = NextSfxSource();

        // corta SOLO el propio SFX anterior en ese mismo source del pool
        src.Stop();

        src.clip = c;
        src.pitch = Random.Range(list.pitchMin, list.pitchMax);
        // The product is clamped, so list volume 0.8 with volumeMul 2 plays at 1.
        src.volume = Mathf.Clamp01(list.volume * volumeMul);
        src.loop = false;
        src.Play();

        // Only the latest source per list is remembered; earlier sources still playing the same
        // list cannot be stopped through StopSfx.
        activeSfx[list] = src;
    }

    /// <summary>
    /// Switches clips immediately, with no fade. If the random pick is the clip already playing, it
    /// returns and the track continues uninterrupted.
    /// </summary>
    public void PlayMusic(MusicType type, bool loop = true)
    {
        if (musicMap == null)
        {
            InitMusicMap();
        }

        if (!musicMap.TryGetValue(type, out ClipList list))
        {
            return;
        }

        if (list == null || list.clips == null || list.clips.Count == 0)
        {
            return;
        }

        AudioClip next = list.clips[Random.Range(0, list.clips.Count)];

        if (next == null)
        {
            return;
        }

        if (musicSource != null && musicSource.clip == next && musicSource.isPlaying)
        {
            return;
        }

        musicSource.Stop();
        musicSource.clip = next;
        musicSource.loop = loop;
        musicSource.pitch = 1f;
        // The list's volume is applied on the AudioSource, separately from the mixer parameter
        // that SetMusicVolume controls.
        musicSource.volume = list.volume;
        musicSource.Play();

        DebugRouting("PlayMusic");
    }

    public void StopMusic()
    {
        if (musicSource == null)
        {
            return;
        }

        musicSource.Stop();
        musicSource.clip = null;
    }

    public bool IsMusicPlaying()
    {
        return musicSource != null && musicSource.isPlaying;
    }

    public void SetSfxVolume01(float v01)
    {
        SetMixerVolume01(sfxMixer, sfxVolumeParam, v01);
    }

    public void SetMusicVolume01(float v01)
    {
        SetMixerVolume01(musicMixer, musicVolumeParam, v01);
    }

    /// <summary>
    /// Converts v01 with 20·log10: 1 gives 0 dB, 0.5 gives about -6.02 dB and 0.1 gives -20 dB.
    /// Values at or below 0.0001 map to -80 dB, the same value log10 gives at that point.
    /// </summary>
    private void SetMixerVolume01(AudioMixer mixer, string param, float v01)
    {
        if (mixer == null || string.IsNullOrEmpty(param))
        {
            return;
        }

        v01 = Mathf.Clamp01(v01);

        float dB = v01 <= 0.0001f ? -80f : Mathf.Log10(v01) * 20f;
        mixer.SetFloat(param, dB);
    }

    // =========================
    // SFX que esperas (en vez de vuduo)
    // =========================

    public void PlayBichiAtaque()
    {
        PlayOneShotRandom(bichiAtaque);
    }

    public void PlayPatricioAtaque()
    {
        PlayOneShotRandom(patricioAtaque);
    }

    public void PlayDonHugoAtaque()
    {
        PlayOneShotRandom(donHugoAtaque);
    }

    public void PlayDonHugoSpecial()
    {
        PlayOneShotRandom(donHugoSpecial);
    }

    public void PlayLucreSpecial()
    {
        PlayOneShotRandom(lucreSpecial);
    }

    public void PlayLucreAttack()
    {
        PlayOneShotRandom(lucreAttack);
    }

    public void PlayBalaDisparo()
    {
        PlayOneShotRandom(balaDisparo);
    }

    public void PlayBalaDaño()
    {
        PlayOneShotRandom(balaDaño);
    }

    public void PlayRemolino()
    {
        PlayOneShotRandom(remolino);
    }

    public void PlayMuerte1()
    {
        PlayOneShotRandom(muerte1);
    }

    public void PlayMuerte2()
    {
        PlayOneShotRandom(muerte2);
    }

    public void PlayMuerte3()
    {
        PlayOneShotRandom(muerte3);
    }

    public void PlayBichiSalto()
    {
        PlayOneShotRandom(bichiSalto);
    }

    public void PlayFXUI1()
    {
        PlayOneShotRandom(fxUI1);
    }

    public void PlayFXUI2()
    {
        PlayOneShotRandom(fxUI2);
    }

    public void PlayBichiMuerte()
    {
        PlayOneShotRandom(bichiMuerte);
    }

    public void PlayBobinoideRush()
    {
        PlayOneShotRandom(bobinoideRush);
    }

    public void StopSfx(ClipList list)
    {
        if (list == null)
            return;

        // If the pool has since reused the source for another list's clip, the Contains check
        // fails and that other sound keeps playing.
        if (activeSfx.TryGetValue(list, out AudioSource src))
        {
            if (src != null && src.isPlaying && list.clips.Contains(src.clip))
                src.Stop();
        }
    }

    public void StopBobinoideRush()
    {
        StopSfx(bobinoideRush);
    }

    // API opcional por si algo al rato lo quieres usar directamente
    public void SetSfxVolume(float value01)
    {
        SetMixerVolume01(sfxMixer, sfxVolumeParam, value01);
    }

    public void SetMusicVolume(float value01)
    {
        SetMixerVolume01(musicMixer, musicVolumeParam, value01);
    }

    /// <summary>
    /// Unmuting sets the volume to full (1), not back to the level before muting.
    /// </summary>
    public void MuteSfx(bool mute)
    {
        SetMixerVolume01(sfxMixer, sfxVolumeParam, mute ? 0f : 1f);
    }

    public void MuteMusic(bool mute)
    {
        SetMixerVolume01(musicMixer, musicVolumeParam, mute ? 0f : 1f);
    }
    /// <summary>
    /// Inverts the decibel conversion: 0 dB gives 1, -6.02 dB about 0.5 and -80 dB 0.0001. It
    /// returns 1 when the mixer or parameter name is missing, or when GetFloat finds no such
    /// exposed parameter.
    /// </summary>
    public float GetSfxVolume01()
    {
        if (sfxMixer == null || string.IsNullOrEmpty(sfxVolumeParam))
        {
            return 1f;
        }

        if (sfxMixer.GetFloat(sfxVolumeParam, out float dB))
        {
            return Mathf.Pow(10f, dB / 20f);
        }

        return 1f;
    }

    public float GetMusicVolume01()
    {
        if (musicMixer == null || string.IsNullOrEmpty(musicVolumeParam))
        {
            return 1f;
        }

        if (musicMixer.GetFloat(musicVolumeParam, out float dB))
        {
            return Mathf.Pow(10f, dB / 20f);
        }

        return 1f;
    }
    
    /// <summary>
    /// Logs whether each exposed parameter can be read, its current dB value, and whether both
    /// mixer groups are assigned.
    /// </summary>
    private void DebugMixerParams()
    {
        if (musicMixer != null)
        {
            bool ok = musicMixer.GetFloat(musicVolumeParam, out float v);
            Debug.Log($"Music param ok={ok} name={musicVolumeParam} db={v}");
        }
        else Debug.Log("MusicMixer is null");

        if (sfxMixer != null)
        {
            bool ok = sfxMixer.GetFloat(sfxVolumeParam, out float v);
            Debug.Log($"Sfx param ok={ok} name={sfxVolumeParam} db={v}");
        }
        else Debug.Log("SfxMixer is null");

        Debug.Log($"MusicGroup={(musicGroup != null)} SfxGroup={(sfxGroup != null)}");
    }

    /// <summary>
    /// Logs the music source's clip, volume and actual output group next to the expected group, so
    /// a source routed away from musicGroup shows up in the log.
    /// </summary>
    private void DebugRouting(string tag)
    {
        AudioMixerGroup outMusic = musicSource != null ? musicSource.outputAudioMixerGroup : null;

        Debug.Log(
            $"{tag} " +
            $"musicSource={(musicSource != null)} " +
            $"clip={(musicSource != null && musicSource.clip != null ? musicSource.clip.name : "null")} " +
            $"srcVol={(musicSource != null ? musicSource.volume.ToString() : "null")} " +
            $"outGroup={(outMusic != null ? outMusic.name : "null")} " +
            $"expectedMusicGroup={(musicGroup != null ? musicGroup.name : "null")}"
        );
    }
}
