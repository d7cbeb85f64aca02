/*
 * Scatters randomly chosen prefabs over the footprint of this object's BoxCollider when the scene
 * starts, and can optionally brighten them. Awake caches the collider and one
 * MaterialPropertyBlock. Start then calls SpawnAleatorio, which places each instance at a random
 * X/Z inside the collider's world bounds, just under its bottom face, with identity rotation. When
 * aplicarBrillo is on, ApplyBrightness scales each renderer's base colour and optional emission
 * through that property block. The shared material assets are left untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabSpawnerVolume : MonoBehaviour
{
    [Header("Configuracion de Spawn")]
    public int cantidadAInstanciar = 10;
    [Tooltip("Offset hacia abajo para evitar clipping")]
    public float offsetY = 0.01f;

    [Header("Coleccion de Prefabs")]
    public List<GameObject> prefabsDisponibles;

    [Tooltip("Multiplica el color base del material. 1 = igual, 2 = mas brillante")]
    [Range(0.1f, 10f)]
    public float brilloMultiplicador = 1f;

    [Tooltip("Multiplica emission. 0 = sin emission extra, 1+ aumenta")]
    [Range(0f, 20f)]
    public float emissionMultiplicador = 1f;

    [Header("Brillo (opcional)")]
    public bool aplicarBrillo;

    [Tooltip("Si esta activo, tambien aplica emission para que se vea mas brillante")]
    public bool aplicarEmission;

    /// <summary>
    /// Must be on this same GameObject; without it Awake logs an error and SpawnAleatorio returns
    /// immediately.
    /// </summary>
    private BoxCollider box;

    // URP por defecto suele usar _BaseColor, no pierde los mapas (textura/normal) porque solo cambio property block
    private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
    private static readonly int ColorId = Shader.PropertyToID("_Color"); // por compatibilidad
    private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

    /// <summary>
    /// One block is reused for every renderer; ApplyBrightness refills it from each renderer before
    /// writing, so values from one renderer are not carried over to the next.
    /// </summary>
    private MaterialPropertyBlock mpb;

    private void Awake()
    {
        box = GetComponent<BoxCollider>();

        if (box == null)
        {
            Debug.LogError("PrefabSpawnerVolume necesita un BoxCollider");
        }

        mpb = new MaterialPropertyBlock();
    }

    private void Start()
    {
        SpawnAleatorio();
    }

    public void SpawnAleatorio()
    {
        if (box == null)
        {
            return;
        }

        if (prefabsDisponibles == null || prefabsDisponibles.Count == 0)
        {
            return;
        }

        if (cantidadAInstanciar <= 0)
        {
            return;
        }

        // These are world-space, axis-aligned bounds, so a rotated box spawns over the
        // axis-aligned rectangle that encloses it.
        Bounds bounds = box.bounds;

        float minX = bounds.min.x;
        float maxX = bounds.max.x;
        float minZ = bounds.min.z;
        float maxZ = bounds.max.z;

        float spawnY = bounds.min.y - offsetY;

        for (int i = 0; i < cantidadAInstanciar; i++)
        {
            Vector3 randomPosition = new Vector3(
                Random.Range(minX, maxX),
                spawnY,
                Random.Range(minZ, maxZ)
            );

            // The int overload of Random.Range excludes its upper bound, so the index always falls
            // within 0 to Count-1.
            GameObject randomPrefab = prefabsDisponibles[Random.Range(0, prefabsDisponibles.Count)];
            // Instances are created without a parent, at scene root.
            GameObject go = Instantiate(randomPrefab, randomPosition, Quaternion.identity);

            if (aplicarBrillo)
            {
                ApplyBrightness(go);
            }
        }
    }

    private void ApplyBrightness(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Passing true also collects renderers on inactive children, so they are brightened as
        // well.
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);

        if (renderers == null || renderers.Length == 0)
        {
            return;
        }

        for (int r = 0; r < renderers.Length; r++)
        {
            Renderer ren = renderers[r];

            if (ren == null)
            {
                continue;
            }

            // mantenemos todo lo demas: textura/normal/etc, solo sobreescribimos props por instancia
            ren.GetPropertyBlock(mpb);

            // URP Lit: el color se guarda en _BaseColor
            // Respetamos el color original del material multiplicando sobre el color actual.
            // Si no existe _BaseColor, intentamos _Color (caso estandar/otros shaders).
            bool didWriteColor = false;

            // _BaseColor takes precedence and _Color is written only when no material has
            // _BaseColor. For example, base (0.5, 0.4, 0.2, 1) with brilloMultiplicador 2 becomes
            // (1, 0.8, 0.4, 1).
            if (HasPropertyInAnyMaterial(ren, BaseColorId))
            {
                Color current = GetCurrentColor(ren, BaseColorId, Color.white);
                mpb.SetColor(BaseColorId, MultiplyRGB(current, brilloMultiplicador));
                didWriteColor = true;
            }

            if (!didWriteColor && HasPropertyInAnyMaterial(ren, ColorId))
            {
                Color current = GetCurrentColor(ren, ColorId, Color.white);
                mpb.SetColor(ColorId, MultiplyRGB(current, brilloMultiplicador));
            }

            // Emission, opcional (solo si el material lo soporta)
            if (aplicarEmission && emissionMultiplicador > 0f && HasPropertyInAnyMaterial(ren, EmissionColorId))
            {
                // Black is the fallback, so a renderer with no emission value produces zero here
                // and takes the base-colour branch below.
                Color currentEmission = GetCurrentColor(ren, EmissionColorId, Color.black);
                Color emissionValue = MultiplyRGB(currentEmission, emissionMultiplicador);

                // si el material venia con emission=0, como minimo lo subimos a algo visible
                if (emissionValue.maxColorComponent <= 0.0001f)
                {
                    // como ultimo recurso, usamos el color base respetado
                    Color baseFallback = Color.white;

                    // GetCurrentColor reads the property block first, which already holds the
                    // brightened base colour written above. For example, (1, 0.8, 0.4) with
                    // emissionMultiplicador 3 gives emission (3, 2.4, 1.2).
                    if (HasPropertyInAnyMaterial(ren, BaseColorId))
                    {
                        baseFallback = GetCurrentColor(ren, BaseColorId, Color.white);
                    }
                    else if (HasPropertyInAnyMaterial(ren, ColorId))
                    {
                        baseFallback = GetCurrentColor(ren, ColorId, Color.white);
                    }

                    emissionValue = MultiplyRGB(baseFallback, emissionMultiplicador);
                }

                mpb.SetColor(EmissionColorId, emissionValue);
            }

            // The block applies to the renderer as a whole, so every material slot on it receives
            // the same overridden values.
            ren.SetPropertyBlock(mpb);
        }
    }

    /// <summary>
    /// True as soon as any non-null shared material declares the property; null slots are skipped.
    /// </summary>
    private bool HasPropertyInAnyMaterial(Renderer r, int propId)
    {
        Material[] mats = r.sharedMaterials;

        if (mats == null)
        {
            return false;
        }

        for (int i = 0; i < mats.Length; i++)
        {
            Material m = mats[i];

            if (m == null)
            {
                continue;
            }

            if (m.HasProperty(propId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The property block is checked first, but a value that is zero in all four channels counts as
    /// unset and falls through. The result then comes from the first material that has the
    /// property, otherwise the fallback. A colour deliberately set to transparent black in the
    /// block is therefore ignored.
    /// </summary>
    private Color GetCurrentColor(Renderer r, int propId, Color fallback)
    {
        // prioridad: si por alguna razon ya habia MPB seteado antes, lo leemos de ahi
        if (mpb != null)
        {
            Color fromMpb = mpb.GetColor(propId);

            // si el MPB viene vacio, lo ignoramos
            if (fromMpb.a != 0f || fromMpb.r != 0f || fromMpb.g != 0f || fromMpb.b != 0f)
            {
                return fromMpb;
            }
        }

        Material[] mats = r.sharedMaterials;

        if (mats != null)
        {
            for (int i = 0; i < mats.Length; i++)
            {
                Material m = mats[i];

                if (m == null)
                {
                    continue;
                }

                if (m.HasProperty(propId))
                {
                    return m.GetColor(propId);
                }
            }
        }

        return fallback;
    }

    /// <summary>
    /// Alpha is kept as is, so transparency never changes; the RGB values can go above 1, which HDR
    /// colours accept.
    /// </summary>
    private Color MultiplyRGB(Color c, float mult)
    {
        // multiplica rgb sin tocar alpha
        return new Color(c.r * mult, c.g * mult, c.b * mult, c.a);
    }
}
