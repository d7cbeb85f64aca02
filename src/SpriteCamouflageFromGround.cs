/*
 * Tints this object's SpriteRenderer to match the ground directly beneath it. A downward raycast
 * finds the ground, and the ground's material is read for a colour. That colour is scaled by
 * colorMultiplier and assigned to the sprite. The tint is applied once at Start, then repeatedly
 * in Update at up to updatesPerSecond.
 */
using UnityEngine;

public class SpriteCamouflageFromGround : MonoBehaviour
{
    [Header("Raycast")]
    public float rayDistance = 10f;
    public LayerMask groundLayer = ~0;

    [Header("Sampling")]
    public bool updateEveryFrame = true;
    public float updatesPerSecond = 20f;
    public bool useBilinear = true;

    [Header("Result")]
    public Color colorMultiplier = Color.white;

    [Header("Debug")]
    public bool debugLogs = false;

    private SpriteRenderer sr;
    private float nextTime;

    void Awake()
    {
        // Every other step returns early while this is null, so an object without a SpriteRenderer
        // keeps running without any effect.
        sr = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        ApplyOnce();
    }

    void Update()
    {
        if (!updateEveryFrame)
            return;

        // A non-positive rate gives an interval of zero, so sampling runs every frame; 20 gives
        // 0.05 seconds.
        float interval = updatesPerSecond <= 0 ? 0f : 1f / updatesPerSecond;
        // nextTime starts at zero, so the first Update always samples.
        if (Time.time < nextTime)
            return;

        nextTime = Time.time + interval;
        ApplyOnce();
    }

    private void ApplyOnce()
    {
        if (sr == null)
            return;

        RaycastHit hit;
        if (!Physics.Raycast(transform.position, Vector3.down, out hit, rayDistance, groundLayer, QueryTriggerInteraction.Ignore))
        {
            if (debugLogs)
                Debug.Log("No ground hit");
            return;
        }

        Color sampled;
        if (!TrySampleExactColor(hit, out sampled))
        {
            if (debugLogs)
                Debug.Log("Hit ground but could not sample texture color: " + hit.collider.name);
            return;
        }

        sr.color = MultiplyColor(sampled, colorMultiplier);
    }

    private bool TrySampleExactColor(RaycastHit hit, out Color color)
    {
        color = Color.white;

        // The renderer is looked up on the hit collider first, then on its parents, then on its
        // children, so a collider on a child or parent object still finds its mesh.
        Renderer rend = hit.collider.GetComponent<Renderer>();
        if (rend == null)
            rend = hit.collider.GetComponentInParent<Renderer>();
        if (rend == null)
            rend = hit.collider.GetComponentInChildren<Renderer>();
        if (rend == null)
            return false;

        Material mat = rend.sharedMaterial;
        if (mat == null)
            return false;

        Texture2D tex;
        // Unity fills textureCoord only for mesh colliders, so other collider types sample at UV
        // (0,0).
        Vector2 uv = hit.textureCoord;

        if (TryGetTexture2D(mat, "_BaseMap", out tex))
        {
            if (TrySampleTexture(tex, ApplyTilingOffset(mat, "_BaseMap", uv), out color))
                return true;
        }

        if (TryGetTexture2D(mat, "_MainTex", out tex))
        {
            uv = ApplyTilingOffset(mat, "_MainTex", uv);
            if (TrySampleTexture(tex, uv, out color))
                return true;
        }

        // Flat colour properties are used only when neither texture property gives a readable
        // Texture2D.
        if (mat.HasProperty("_BaseColor"))
        {
            color = mat.GetColor("_BaseColor");
            return true;
        }

        if (mat.HasProperty("_Color"))
        {
            color = mat.GetColor("_Color");
            return true;
        }

        return false;
    }

    private bool TryGetTexture2D(Material mat, string prop, out Texture2D tex)
    {
        tex = null;

        if (!mat.HasProperty(prop))
            return false;

        Texture t = mat.GetTexture(prop);
        tex = t as Texture2D;

        return tex != null;
    }

    private Vector2 ApplyTilingOffset(Material mat, string prop, Vector2 uv)
    {
        Vector2 scale = mat.GetTextureScale(prop);
        Vector2 offset = mat.GetTextureOffset(prop);

        uv.x = uv.x * scale.x + offset.x;
        uv.y = uv.y * scale.y + offset.y;

        // Wraps into [0,1) so tiled textures repeat. For example, uv 0.6 with scale 2 and offset
        // 0.1 gives 1.3, then 0.3; -0.2 becomes 0.8.
        uv.x = uv.x - Mathf.Floor(uv.x);
        uv.y = uv.y - Mathf.Floor(uv.y);

        return uv;
    }

    private bool TrySampleTexture(Texture2D tex, Vector2 uv, out Color color)
    {
        color = Color.white;

        try
        {
            if (useBilinear)
            {
                color = tex.GetPixelBilinear(uv.x, uv.y);
                return true;
            }

            // The clamp keeps uv 1.0 inside the texture: 1.0 × 256 = 256 → 255.
            int x = Mathf.Clamp(Mathf.FloorToInt(uv.x * tex.width), 0, tex.width - 1);
            int y = Mathf.Clamp(Mathf.FloorToInt(uv.y * tex.height), 0, tex.height - 1);
            color = tex.GetPixel(x, y);
            return true;
        }
        catch
        {
            if (debugLogs)
                Debug.Log("Texture not readable: " + tex.name);
            return false;
        }
    }

    private Color MultiplyColor(Color a, Color b)
    {
        // Component-wise product, so the default white multiplier leaves the sampled colour
        // unchanged.
        return new Color(
            a.r * b.r,
            a.g * b.g,
            a.b * b.b,
            a.a * b.a
        );
    }
}
