/*
 * Runs endless enemy waves: each wave shows a countdown, then spawns enemies one at a time at
 * spawn points inside the camera bounds but off screen. Spawned objects sit in aliveEnemies until
 * their EntityBase reports death or they are destroyed, and Update starts the next wave once that
 * list is empty. waveStarting and waveRunning let Update do so only after the current wave has
 * finished spawning. Enemy count and the pool of types both grow with the wave number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveManager : MonoBehaviour
{
    [Serializable]
    public class EnemyType
    {
        public string id;        // Nombre
        public GameObject prefab; // Prefab
        [Range(0, 5)] public int tier; // 3 primeros y desbloqueo luego
    }

    [Header("Enemy Types")]
    public List<EnemyType> enemyTypes = new List<EnemyType>();

    [Header("Spawn Points")]
    public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();

    [Header("Camera Anti-Spawn")]
    public Camera targetCamera;             // Si o si

    [Header("Camera Bounds")]
    public string boundsTag = "limites";    //  bordes

    [Header("Countdown UI")]
    public TMPro.TextMeshProUGUI countdownText;
    public int countdownSeconds = 3;

    [Header("Wave Settings")]
    public int currentWave = 1;             // contado desde 1
    public bool autoStart = true;           // primer wave en empezar

    [Header("Enemy Count Curve")]
    public int baseEnemies = 6;             
    public int enemiesPerWave = 1;          // extras por wave
    public int maxEnemies = 60;             // tope

    [Header("Unlock Waves")]
    public int first3OnlyUntilWave = 3;     // Wave de limitación~3 enemigos
    public int addTwoMoreAtWave = 7;        // 2 extra de Wave7+
    public int allTypesFromWave = 11;       // Tipos extra de wave 11+

    [Header("Spawn Pacing")]
    public float spawnInterval = 0.5f;      // delay de intervalo

    [Header("Debug")]
    public List<GameObject> aliveEnemies = new List<GameObject>();

    /// <summary>
    /// Null when no object carries boundsTag or it has no Collider; spawn points are then not
    /// limited by bounds.
    /// </summary>
    private Collider cameraBounds;
    private System.Random rng;
    private bool waveRunning = false;
    /// <summary>
    /// Set during the countdown and the spawning so Update cannot start a second wave while the list
    /// is still empty.
    /// </summary>
    private bool waveStarting = false;

    void Awake()
    {
        rng = new System.Random();

        // Camera.main is the enabled camera tagged MainCamera; without one ValidateSetup fails and
        // no wave spawns.
        if (targetCamera == null) targetCamera = Camera.main;

        // Buscar CameraBounds por tag
        GameObject boundsObj = GameObject.FindGameObjectWithTag(boundsTag);
        if (boundsObj != null) cameraBounds = boundsObj.GetComponent<Collider>();
        if (cameraBounds == null) Debug.LogWarning("WaveManager: CameraBounds not found or has no Collider");

        if (countdownText != null) countdownText.gameObject.SetActive(false);
    }

    void Start()
    {
        // With autoStart off, Update never begins a wave either, because waveRunning only becomes
        // true inside StartWaveRoutine.
        if (autoStart)
            StartCoroutine(StartWaveRoutine(currentWave));
    }

    void Update()
    {
        // Limpiar al morir
        CleanupNulls();

        // cuando se muere todoo "Iniciar sig Wave"
        if (waveRunning && aliveEnemies.Count == 0 && !waveStarting)
        {
            waveRunning = false;
            currentWave += 1;
            // StartCoroutine runs the routine up to its first yield at once, so waveStarting is
            // already true before the next Update check.
            StartCoroutine(StartWaveRoutine(currentWave));
        }
    }

    private void CleanupNulls()
    {
        for (int i = aliveEnemies.Count - 1; i >= 0; i--)
        {
            if (aliveEnemies[i] == null)
                aliveEnemies.RemoveAt(i);
        }
    }

    private IEnumerator StartWaveRoutine(int wave)
    {
        waveStarting = true;

        // On a failed check waveRunning stays false, so no later wave starts on its own.
        if (!ValidateSetup())
        {
            waveStarting = false;
            yield break;
        }

        // Countdown antes de iniciar la wave
        if (countdownSeconds > 0)
        {
            if (countdownText != null) countdownText.gameObject.SetActive(true);

            for (int t = countdownSeconds; t > 0; t--)
            {
                if (countdownText != null) countdownText.text = t.ToString();
                // WaitForSeconds uses scaled time, so the countdown halts while Time.timeScale is
                // 0; a value of 3 shows 3, 2, 1.
                yield return new WaitForSeconds(1f);
            }

            if (countdownText != null)
            {
                countdownText.text = "";
                countdownText.gameObject.SetActive(false);
            }
        }

        // With the defaults, wave 1 gets 6 enemies, wave 10 gets 6 + 9 = 15, and from wave 55 on
        // the count stays at 60.
        int enemyCount = Mathf.Clamp(baseEnemies + (enemiesPerWave * (wave - 1)), 1, maxEnemies);

        List<int> enabledTypeIndices = GetEnabledTypesForWave(wave);
        List<float> weights = BuildUniformWeights(enabledTypeIndices);

        // waveStarting holds until the last spawn, so an early kill that empties the list does not
        // start the next wave while this one is still spawning.
        waveRunning = true;

        yield return StartCoroutine(SpawnWaveRoutine(enemyCount, enabledTypeIndices, weights));
        waveStarting = false;
    }

    private IEnumerator SpawnWaveRoutine(int enemyCount, List<int> enabledTypeIndices, List<float> weights)
    {
        float wait = Mathf.Max(0, spawnInterval);

        for (int i = 0; i < enemyCount; i++)
        {
            int chosenIndex = WeightedPick(enabledTypeIndices, weights);
            // The picked value indexes enemyTypes directly, since the enabled indices are 0 to
            // n-1.
            GameObject prefab = enemyTypes[chosenIndex].prefab;

            SpawnEnemy(prefab);

            // No wait follows the last spawn; with the defaults, 6 enemies at 0.5 s finish 2.5 s
            // after the first. Without a wait each spawn still takes its own frame.
            if (wait > 0 && i < enemyCount - 1)
                yield return new WaitForSeconds(wait);
            else
                yield return null; // next frame
        }
    }

// ------- Spawn -------

    private void SpawnEnemy(GameObject prefab)
    {
        // A null prefab or no free spawn point drops that enemy, so a wave can hold fewer than its
        // count.
        if (prefab == null) return;

        SpawnPoint point = PickSpawnPointNotVisibleAndInsideBounds();
        if (point == null)
        {
            Debug.LogWarning("WaveManager: no valid spawn point inside CameraBounds");
            return;
        }

        Vector3 pos = point.transform.position;
        GameObject spawned = Instantiate(prefab, pos, Quaternion.identity);
        aliveEnemies.Add(spawned);

        // Cuando se murió se quita de la lista (si tiene entityBase)
        EntityBase entity = spawned.GetComponent<EntityBase>();
        if (entity != null)
            entity.OnDied += () => OnEnemyDied(spawned);
    }

    private void OnEnemyDied(GameObject enemyGO)
    {
        aliveEnemies.Remove(enemyGO);
    }

// ------- Selección de spawn -------

    private SpawnPoint PickSpawnPointNotVisibleAndInsideBounds()
    {
        List<SpawnPoint> valid = new List<SpawnPoint>();

        foreach (var sp in spawnPoints)
        {
            if (sp == null) continue;

            Vector3 p = sp.transform.position;

            // deben quedar dentro del trigger CameraBounds
            if (cameraBounds != null && !cameraBounds.bounds.Contains(p))
                continue;

            // debe estar fuera de la cámara
            if (!IsPointVisible(p))
                valid.Add(sp);
        }

        if (valid.Count > 0)
            return valid[rng.Next(0, valid.Count)];

        return null;
    }

    private bool IsPointVisible(Vector3 worldPos)
    {
        // z > 0 delante de la camara
        Vector3 v = targetCamera.WorldToViewportPoint(worldPos);
        // Viewport coordinates run 0 to 1 across the screen; e.g. (1.2, 0.5, 10) lies right of the
        // view and counts as hidden, and any point with z at or below 0 is behind the camera.
        return (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f);
    }

// ------- Validación / Pools -------

    private bool ValidateSetup()
    {
        return enemyTypes.Count > 0 && spawnPoints.Count > 0 && targetCamera != null;
    }

    private List<int> GetEnabledTypesForWave(int wave)
    {
        int total = enemyTypes.Count;
        if (total <= 0) return new List<int>();

        
        int enabledCount;

        // Defaults give waves 1-6 three types, 7-10 five, and 11 on all, each capped at the list
        // size; the first branch only changes this when first3OnlyUntilWave is at least
        // addTwoMoreAtWave.
        if (wave <= first3OnlyUntilWave)
            enabledCount = Mathf.Min(3, total);
        else if (wave < addTwoMoreAtWave)
            enabledCount = Mathf.Min(3, total); // mantenemos 3 hasta llegar a 7
        else if (wave < allTypesFromWave)
            enabledCount = Mathf.Min(5, total); // 3 + 2
        else
            enabledCount = total;               // todos

        var list = new List<int>(enabledCount);
        // Types unlock by their order in enemyTypes, so list position sets when each one appears.
        for (int i = 0; i < enabledCount; i++) list.Add(i);
        return list;
    }

    private List<float> BuildUniformWeights(List<int> enabledIndices)
    {
        
        var weights = new List<float>(enabledIndices.Count);
        for (int i = 0; i < enabledIndices.Count; i++) weights.Add(1f);
        return weights;
    }

    private int WeightedPick(List<int> enabledIndices, List<float> weights)
    {
        float total = 0f;
        for (int i = 0; i < weights.Count; i++) total += weights[i];

        float r = (float)(rng.NextDouble() * total);
        float acc = 0f;

        for (int i = 0; i < weights.Count; i++)
        {
            acc += weights[i];
            // Cumulative search: with weights 1, 1, 1 the total is 3, and r = 1.4 passes 1 and
            // stops at 2, picking the second index; the final return catches float rounding at the
            // top.
            if (r <= acc) return enabledIndices[i];
        }

        return enabledIndices[enabledIndices.Count - 1];
    }
}
