// The start: plays the editor's part. Builds the Menu and Arena scenes in code as their scene files
// would (objects, components, serialized fields, prefabs, animation events, buttons' OnClick),
// reads the player's commands from standard input and runs the frames on the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.U2D.Animation;

/// <summary>A scene's start event, as the editor would wire it.</summary>
public class SceneStart : MonoBehaviour
{
    public Action onStart;
    private void Start() => onStart?.Invoke();
}

public static class Program
{
    const int Ground = 6, Obstacles = 7, Enemies = 8, Decor = 9;
    static readonly Dictionary<string, (GameObject go, Action click)> buttons = new Dictionary<string, (GameObject, Action)>();
    static readonly Dictionary<string, (GameObject go, Action<float> set)> sliders = new Dictionary<string, (GameObject, Action<float>)>();
    static readonly Dictionary<string, (GameObject go, Action<bool> set)> toggles = new Dictionary<string, (GameObject, Action<bool>)>();
    static WaveManager waves;
    static PauseController pause;
    static CanvasGroup gameOver;
    static PlayerManager players;
    static Player creature;
    static RectTransform panel;
    static bool sceneLoaded;

    static string Decibels(float v01) => $"{20f * Mathf.Log10(v01):0.#}dB";

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset(Environment.TickCount);
        Engine.SceneLoader = name =>
        {
            sceneLoaded = true;
            buttons.Clear(); sliders.Clear(); toggles.Clear();
            if (name == "Menu") Menu();
            else if (name == "Arena") Arena();
            else Debug.LogError($"Scene '{name}' is not in the build");
        };
        Engine.LoadScene("Menu");

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            int hash = line.IndexOf('#');
            var words = (hash >= 0 ? line.Substring(0, hash) : line).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string error = Command(words);
            if (error != null) Console.WriteLine($"? {error}");
        }
        Console.WriteLine(State());
    }

    static void Frame() => Engine.Step(1f / 60f);

    static string Command(string[] w)
    {
        string arg(int i) => w.Length > i ? w[i] : null;
        bool number(int i, out float v) => float.TryParse(arg(i), NumberStyles.Float, CultureInfo.InvariantCulture, out v);

        switch (w[0])
        {
            case "wait":
                if (!number(1, out float s) || s < 0) return "usage: wait SECONDS";
                Engine.Run(s);
                return null;
            case "key":
                if (!Enum.TryParse(arg(1), true, out Key key) || (arg(2) != "down" && arg(2) != "up")) return "usage: key NAME down|up (Input System key names: W, A, S, D, Escape...)";
                Engine.Key(key, arg(2) == "down");
                break;
            case "mouse":
                if (!number(1, out float x) || !number(2, out float y)) return "usage: mouse X Y (screen pixels)";
                Engine.MouseMove(x, y);
                break;
            case "click":
                if (arg(1) != "left" && arg(1) != "right") return "usage: click left|right";
                Engine.Click(arg(1) == "left");
                break;
            case "hover":
            case "leave":
            case "button":
                if (!buttons.TryGetValue(arg(1) ?? "", out var button)) return $"no button '{arg(1)}' in this scene ({string.Join(", ", buttons.Keys)})";
                if (!Clickable(button.go)) return $"button '{arg(1)}' is not shown or not interactable";
                if (w[0] == "button") button.click();
                else if (w[0] == "hover") button.go.GetComponent<ButtonTMPHover>().OnPointerEnter(new PointerEventData());
                else button.go.GetComponent<ButtonTMPHover>().OnPointerExit(new PointerEventData());
                break;
            case "slider":
                if (!sliders.TryGetValue(arg(1) ?? "", out var slider) || !number(2, out float v)) return $"usage: slider NAME VALUE ({string.Join(", ", sliders.Keys)})";
                if (!Clickable(slider.go)) return $"slider '{arg(1)}' is not shown";
                slider.set(Mathf.Clamp01(v));
                break;
            case "toggle":
                if (!toggles.TryGetValue(arg(1) ?? "", out var toggle) || (arg(2) != "on" && arg(2) != "off")) return $"usage: toggle NAME on|off ({string.Join(", ", toggles.Keys)})";
                if (!Clickable(toggle.go)) return $"toggle '{arg(1)}' is not shown";
                toggle.set(arg(2) == "on");
                break;
            case "state":
                Console.WriteLine(State());
                return null;
            case "look":
                if (arg(1) == null) return "usage: look WORD (part of an object's Parent/Name)";
                var seen = Engine.Objects.Where(go => Path(go).Contains(arg(1))).ToList();
                if (seen.Count == 0) return $"no object's path holds '{arg(1)}'";
                foreach (var go in seen) Console.WriteLine(Look(go));
                return null;
            default:
                return $"unknown command '{w[0]}' (wait, key, mouse, click, hover, leave, button, slider, toggle, state, look)";
        }
        // The frame that sees the input; a scene it loads also runs its first frame, as the engine
        // runs Start before it shows anything.
        sceneLoaded = false;
        Frame();
        if (sceneLoaded) Frame();
        return null;
    }

    // The UI only takes clicks on what is shown and on groups that are interactable.
    static bool Clickable(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.interactable) return false;
        }
        return true;
    }

    static string State()
    {
        var body = players != null && players.CurrentPlayer != null ? players.CurrentPlayer : creature != null ? creature.gameObject : null;
        var music = SoundManager.Instance != null ? SoundManager.Instance.GetComponent<AudioSource>() : null;
        bool arena = Engine.SceneName == "Arena";
        return string.Join(" ", new[] {
            $"scene={Engine.SceneName}", $"time={Time.time:F2}", $"timeScale={Time.timeScale:0.##}",
            arena ? $"wave={waves.currentWave} alive={waves.aliveEnemies.Count}" : null,
            arena ? (body != null ? $"body={body.name} health={body.GetComponent<EntityBase>().Health:0.#} at=({body.transform.position.x:F1}, {body.transform.position.z:F1})" : "body=none") : null,
            arena ? $"paused={(pause.pauseMenuRoot.activeSelf ? "yes" : "no")} gameOver={gameOver.alpha:0.##}" : null,
            $"music={(music != null && music.isPlaying ? music.clip.name : "none")}",
            SoundManager.Instance != null ? $"volume=music {Decibels(SoundManager.Instance.GetMusicVolume01())} sfx {Decibels(SoundManager.Instance.GetSfxVolume01())}" : null,
            !arena && panel != null ? $"panel={panel.anchoredPosition}" : null,
            arena ? $"countdown=\"{waves.countdownText.text}\"" : null }.Where(part => part != null));
    }

    static string Path(GameObject go) => go.transform.parent == null ? go.name : $"{Path(go.transform.parent.gameObject)}/{go.name}";

    // One object: whether it is active, where it is, a body's health and the colour it is drawn with.
    static string Look(GameObject go)
    {
        var body = go.GetComponent<EntityBase>();
        var sprite = go.GetComponent<SpriteRenderer>();
        var text = go.GetComponent<TMP_Text>();
        var renderer = go.GetComponent<Renderer>();
        Color? colour = sprite != null ? sprite.color : text != null ? text.color : (Color?)null;
        if (colour == null && renderer != null)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            var baseColor = block.GetColor(Shader.PropertyToID("_BaseColor"));
            if (!baseColor.Equals(default(Color))) colour = baseColor;
        }
        return string.Join(" ", new[] {
            Path(go), $"active={(go.activeInHierarchy ? "yes" : "no")}", $"at={go.transform.position}",
            body != null ? $"health={body.Health:0.#}" : null,
            colour != null ? $"colour={colour}" : null }.Where(part => part != null));
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Vector3 position, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = position;
        return go;
    }

    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Engine.Set(c, field, value);
        return c;
    }

    static GameObject Ui(string name, Transform parent, float x, float y, float w = 300, float h = 80)
    {
        var go = new GameObject(name);
        var rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(w, h);
        if (parent != null) rt.SetParent(parent);
        rt.anchoredPosition = new Vector2(x, y);
        return go;
    }

    static GameObject Button(string name, Transform parent, float x, float y, Action onClick)
    {
        var go = Ui(name, parent, x, y);
        Add<TextMeshProUGUI>(Ui("Text", go.transform, 0, 0), ("text", name));
        Add<ButtonTMPHover>(go);
        buttons[name] = (go, onClick);
        return go;
    }

    static GameObject SceneButton(string name, Transform parent, float x, float y, string scene)
    {
        var go = Button(name, parent, x, y, null);
        var sb = Add<SceneButton>(go, ("sceneToLoad", scene));
        buttons[name] = (go, sb.LoadScene);
        return go;
    }

    // ---- Menu ----

    static void Menu()
    {
        var sound = new GameObject("SoundManager");
        var sm = Add<SoundManager>(sound,
            ("sfxMixer", new AudioMixer("SFX")), ("musicMixer", new AudioMixer("Music")),
            ("sfxGroup", new AudioMixerGroup("SFX")), ("musicGroup", new AudioMixerGroup("Music")));
        // Each list holds one clip named after it.
        var music = new[] { "menu", "inGame", "death" };
        foreach (var f in typeof(SoundManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(SoundManager.ClipList)))
            f.SetValue(sm, new SoundManager.ClipList { clips = { new AudioClip(f.Name, music.Contains(f.Name) ? 90f : 0.5f) } });
        Add<SceneStart>(new GameObject("MenuMusic"), ("onStart", (Action)(() => SoundManager.Instance.PlayMusic(SoundManager.MusicType.Menu))));

        var canvas = Ui("Canvas", null, 960, 540, 1920, 1080);
        Add<Canvas>(canvas);
        var main = Ui("MainPanel", canvas.transform, 0, 0, 1920, 1080);
        panel = main.GetComponent<RectTransform>();
        var logo = Ui("Logo", main.transform, 0, 300, 600, 200);
        var parallax = Add<UIParallaxPanelMouse>(main, ("layers", new[] { new UIParallaxPanelMouse.Layer { target = logo.GetComponent<RectTransform>(), strength = new Vector2(40, 20) } }));
        var options = Ui("OptionsPanel", canvas.transform, 0, 0, 1920, 1080);
        options.SetActive(false);

        SceneButton("Jugar", main.transform, 0, 50, "Arena");
        var toOptions = Add<PanelSwitcher>(Button("Opciones", main.transform, 0, -50, null), ("panelToHide", main), ("panelToShow", options));
        buttons["Opciones"] = (toOptions.gameObject, toOptions.Switchpanel);
        var exit = Add<ExitButton>(Button("Salir", main.transform, 0, -150, null));
        buttons["Salir"] = (exit.gameObject, exit.ExitGame);
        var back = Add<PanelSwitcher>(Button("Volver", options.transform, 0, -300, null), ("panelToHide", options), ("panelToShow", main));
        // Volver's OnClick also recenters the main panel it shows again.
        buttons["Volver"] = (back.gameObject, () => { back.Switchpanel(); parallax.RecenterNow(); });

        sliders["Musica"] = (Ui("Musica", options.transform, 0, 100), v => SoundManager.Instance.SetMusicVolume01(v));
        sliders["Efectos"] = (Ui("Efectos", options.transform, 0, 0), v => SoundManager.Instance.SetSfxVolume01(v));
        toggles["MuteMusica"] = (Ui("MuteMusica", options.transform, 300, 100), on => SoundManager.Instance.MuteMusic(on));
        toggles["MuteEfectos"] = (Ui("MuteEfectos", options.transform, 300, 0), on => SoundManager.Instance.MuteSfx(on));
    }

    // ---- Arena ----

    static void Arena()
    {
        // Ground, walls, camera and bounds
        var tex = new Texture2D(2, 2) { name = "Pasto" };
        tex.SetPixel(0, 0, new Color(0.3f, 0.6f, 0.2f)); tex.SetPixel(1, 0, new Color(0.4f, 0.5f, 0.2f));
        tex.SetPixel(0, 1, new Color(0.5f, 0.4f, 0.2f)); tex.SetPixel(1, 1, new Color(0.3f, 0.5f, 0.3f));
        var groundMat = new Material("Suelo");
        groundMat.SetTexture("_BaseMap", tex);
        groundMat.SetColor("_BaseColor", Color.white);
        var ground = Obj("Suelo", new Vector3(0, -0.5f, 0), layer: Ground);
        Add<BoxCollider>(ground, ("size", new Vector3(60, 1, 60)));
        Add<Renderer>(ground, ("sharedMaterials", new[] { groundMat }));
        Add<BoxCollider>(Obj("Muro", new Vector3(8, 1, 0), layer: Obstacles), ("size", new Vector3(1, 2, 8)));
        Add<BoxCollider>(Obj("Muro", new Vector3(-8, 1, 6), layer: Obstacles), ("size", new Vector3(6, 2, 1)));

        var cameraGo = Obj("Main Camera", new Vector3(0, 20, 0), tag: "MainCamera");
        cameraGo.transform.rotation = Quaternion.Euler(90, 0, 0);
        var camera = Add<Camera>(cameraGo);
        var cm = Add<CinemachineCamera>(Obj("CinemachineCamera", new Vector3(0, 20, 0)));
        Add<BoxCollider>(Obj("Limites", Vector3.zero, tag: "limites"), ("isTrigger", true), ("size", new Vector3(56, 10, 56)));

        // Prefabs, kept under an inactive holder
        var prefabs = Obj("Prefabs", Vector3.zero);
        prefabs.SetActive(false);
        GameObject projectile(string name)
        {
            var go = Obj(name, Vector3.zero, prefabs.transform);
            Add<Rigidbody>(go);
            Add<SphereCollider>(go, ("isTrigger", true), ("radius", 0.2f));
            Add<Animator>(go);
            return go;
        }
        var bala = Add<Bullet>(projectile("Bala"), ("_speed", 14f), ("_damage", 10f));
        var balaBichi = Add<Bullet>(projectile("BalaBichi"), ("_speed", 14f), ("_damage", 10f), ("Tag", "Player"));
        var balaDoña = Add<Bullet_Doña>(projectile("BalaDoña"), ("_speed", 10f), ("_damage", 8f), ("_time", 4f));
        var balaRio = Add<Bullet_RaldeRio>(projectile("BalaRaldeRio"), ("_speed", 12f), ("_damage", 6f), ("_time", 3f));
        var charco = Add<Acido>(Obj("Charco", Vector3.zero, prefabs.transform), ("_damage", 5f), ("_time", 3f));
        var balaAcida = Add<Lucre_Special_Bullet>(projectile("BalaAcida"), ("_speed", 8f), ("_damage", 15f), ("_time", 5f), ("CharcoPrefab", charco));

        GameObject enemy(string name, params (string trigger, string method)[] clipEvents)
        {
            var go = Obj(name, Vector3.zero, prefabs.transform, "Enemy", Enemies);
            Add<Rigidbody>(go);
            Add<BoxCollider>(go, ("center", new Vector3(0, 0.5f, 0)));
            Add<NavMeshAgent>(go, ("speed", 3f));
            var animator = Add<Animator>(go);
            foreach (var (trigger, method) in clipEvents) animator.AddClipEvent(trigger, method);
            return go;
        }
        Transform spawnOf(GameObject go) => Obj("BulletSpawn", new Vector3(0, 1, 0), go.transform).transform;
        LayerMask sight = 1 << Obstacles;

        var hugo = enemy("DonHugo", ("Special", "AnimSpecial"));
        var rango = Obj("RangoSpecial", Vector3.zero, hugo.transform);
        Add<SphereCollider>(rango, ("isTrigger", true), ("radius", 3f));
        Add<WeaponKnockback3D>(rango, ("owner", hugo.transform));
        Add<DonHugo>(hugo, ("_maxHealth", 40f), ("ObstacleLayer", sight), ("AttackDistance", 1.5f), ("RangoSpecial", rango));

        var lucre = enemy("DonaLucre", ("Attack", "ShootAttack"), ("Special", "ShootSpecial"));
        Add<DonaLucre>(lucre, ("_maxHealth", 30f), ("_attackCooldown", 1.5f), ("ObstacleLayer", sight), ("AttackDistance", 8f),
            ("bulletSpawn", spawnOf(lucre)), ("bulletPrefab", balaDoña), ("specialPrefab", balaAcida));

        var alpha = enemy("EnemyAlpha", ("Attack", "Shoot"));
        Add<EnemyAlpha>(alpha, ("_speed", 3f), ("_maxHealth", 30f), ("ObstacleLayer", sight), ("AttackDistance", 7f),
            ("RollTime", 0.6f), ("bulletSpawn", spawnOf(alpha)), ("bulletPrefab", bala));

        var rio = enemy("RaldeRio", ("Attack", "Shoot"));
        Add<RaldeRio>(rio, ("_maxHealth", 30f), ("_attackCooldown", 1.2f), ("ObstacleLayer", sight), ("AttackDistance", 8f),
            ("bulletSpawn", spawnOf(rio)), ("bulletPrefab", balaRio));

        var rockMat = new Material("Roca");
        rockMat.SetColor("_BaseColor", new Color(0.4f, 0.4f, 0.4f));
        var roca = Obj("Roca", Vector3.zero, prefabs.transform);
        Add<Renderer>(roca, ("sharedMaterials", new[] { rockMat }));

        // UI
        var canvas = Ui("Canvas", null, 960, 540, 1920, 1080);
        Add<Canvas>(canvas);
        var countdown = Add<TextMeshProUGUI>(Ui("Countdown", canvas.transform, 0, 300));
        var pauseMenu = Ui("PauseMenu", canvas.transform, 0, 0, 1920, 1080);
        var gameOverPanel = Ui("GameOver", canvas.transform, 0, 0, 1920, 1080);
        var activar = Add<activarpanel>(gameOverPanel);
        gameOver = gameOverPanel.GetComponent<CanvasGroup>();
        SceneButton("Reintentar", gameOverPanel.transform, 0, 0, "Arena");
        SceneButton("Menu", gameOverPanel.transform, 0, -100, "Menu");

        pause = Add<PauseController>(new GameObject("PauseController"), ("pauseMenuRoot", pauseMenu));
        buttons["Continuar"] = (Button("Continuar", pauseMenu.transform, 0, 0, null), pause.TogglePause);
        var gm = Add<GameManager>(new GameObject("GameManager"), ("pauseController", pause), ("gameOverPanel", activar));
        buttons["Pausa"] = (Button("Pausa", canvas.transform, 850, 480, null), gm.Pause);

        // The creature, its controller and the managers
        var fader = Add<MusicFader>(new GameObject("MusicFader"));
        Add<SceneStart>(fader.gameObject, ("onStart", (Action)fader.FadeToInGameMusic));
        var player = Obj("Player", Vector3.zero, tag: "Player");
        Add<Rigidbody>(player);
        Add<SphereCollider>(player, ("isTrigger", true), ("center", new Vector3(0, 0.5f, 0)));
        Add<Animator>(player);
        creature = Add<Player>(player, ("_speed", 6f), ("musicFader", fader));
        Add<Weapon>(Obj("Weapon", new Vector3(0, 1, 0), player.transform), ("bulletPrefab", balaBichi));
        var controller = Add<PlayerController>(new GameObject("PlayerController"), ("body", creature));
        players = Add<PlayerManager>(new GameObject("PlayerManager"), ("initialPlayer", player), ("playerController", controller), ("cmcamera", cm));

        waves = Add<WaveManager>(new GameObject("WaveManager"), ("targetCamera", camera), ("countdownText", countdown), ("baseEnemies", 3));
        foreach (var prefab in new[] { hugo, lucre, alpha, rio })
            waves.enemyTypes.Add(new WaveManager.EnemyType { id = prefab.name, prefab = prefab });
        // Corners and sides out of view; one in view and one past the bounds are never used.
        foreach (var p in new[] { (-24, -24), (24, -24), (-24, 24), (24, 24), (-24, 0), (24, 0), (0, 5), (0, 40) })
            waves.spawnPoints.Add(Add<SpawnPoint>(Obj("SpawnPoint", new Vector3(p.Item1, 0, p.Item2))));

        // Scenery
        var decor = Obj("Decorado", new Vector3(0, 0.5f, 0), layer: Decor);
        Add<BoxCollider>(decor, ("isTrigger", true), ("size", new Vector3(40, 1, 40)));
        Add<PrefabSpawnerVolume>(decor, ("cantidadAInstanciar", 8), ("prefabsDisponibles", new List<GameObject> { roca }),
            ("aplicarBrillo", true), ("brilloMultiplicador", 1.5f));
        var bush = Obj("Arbusto", new Vector3(4, 1, 4));
        Add<SpriteRenderer>(bush);
        Add<SpriteCamouflageFromGround>(bush, ("groundLayer", (LayerMask)(1 << Ground)));
        Add<SaltoFalso>(Obj("SaltoFalso", new Vector3(6, 0, -6)), ("target", player.transform));
        Add<SpriteLibraryWarmup>(new GameObject("SpriteLibraryWarmup"),
            ("libraries", new[] { new SpriteLibraryAsset("Bichi"), new SpriteLibraryAsset("Enemigos") }));
    }
}
