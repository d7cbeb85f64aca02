/*
 * Gives a UI panel and optional extra layers a mouse-driven parallax effect. Awake caches each
 * element's starting anchored position. Update turns the mouse position into a fraction from -1 to
 * 1 on each axis of the panel, then eases each element toward its start plus that fraction of its
 * strength. RecenterNow snaps the panel and each assigned layer back to the cached starts.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class UIParallaxPanelMouse : MonoBehaviour
{
    [Serializable]
    public class Layer
    {
        public RectTransform target;
        /// <summary>
        /// Filled in by Awake from the target's anchored position, so any value set here is
        /// overwritten.
        /// </summary>
        [HideInInspector] public Vector2 startPos;

        // How far this layer can move (in canvas pixels)
        public Vector2 strength = new Vector2(10f, 6f);

        // Higher = snappier, lower = smoother
        public float smooth = 12f;

        // Optional: keep UI responsive even if timescale changes
        public bool useUnscaledTime = true;
    }

    [Header("Base (panel background)")]
    [SerializeField] private Vector2 panelStrength = new Vector2(25f, 15f);
    [SerializeField] private float panelSmooth = 12f;

    [Header("Extra layers (logo, buttons, creature, etc)")]
    [SerializeField] private Layer[] layers;

    [Header("Invert")]
    [SerializeField] private bool invertX = false;
    [SerializeField] private bool invertY = false;

    private RectTransform _panel;
    private Canvas _canvas;
    private Camera _uiCam;
    private Vector2 _panelStart;

    private void Awake()
    {
        _panel = GetComponent<RectTransform>();
        _panelStart = _panel.anchoredPosition;

        _canvas = GetComponentInParent<Canvas>();
        // Overlay canvases need a null camera for the screen-to-local conversion, so _uiCam stays
        // null for them and uses the canvas's world camera otherwise.
        if (_canvas != null && _canvas.renderMode != RenderMode.ScreenSpaceOverlay)
        {
            _uiCam = _canvas.worldCamera;
        }

        // cache start positions for all layers
        if (layers != null)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                if (layers[i] != null && layers[i].target != null)
                    layers[i].startPos = layers[i].target.anchoredPosition;
            }
        }
    }

    private void Update()
    {
        Vector2 mouseScreen = GetMouseScreenPosition();
        // Both axes negative matches the (-1,-1) value GetMouseScreenPosition returns when there
        // is no mouse.
        if (mouseScreen.x < 0f && mouseScreen.y < 0f) return; // no mouse/pointer

        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_panel, mouseScreen, _uiCam, out local))
            return;

        Rect r = _panel.rect;
        // local is measured from the panel's pivot, so with a centred pivot, width 400 and local.x
        // 100 give u = 0.5. The guard avoids dividing by zero on a collapsed rect.
        float u = (r.width <= 0.0001f) ? 0f : (local.x / (r.width * 0.5f));
        float v = (r.height <= 0.0001f) ? 0f : (local.y / (r.height * 0.5f));

        u = Mathf.Clamp(u, -1f, 1f);
        v = Mathf.Clamp(v, -1f, 1f);

        if (invertX) u *= -1f;
        if (invertY) v *= -1f;

        // panel uses unscaled time so it still works if you pause or use timescale
        float panelT = 1f - Mathf.Exp(-panelSmooth * Time.unscaledDeltaTime);
        Vector2 panelTarget = _panelStart + new Vector2(u * panelStrength.x, v * panelStrength.y);
        // t = 1 - exp(-smooth*dt) keeps easing independent of frame rate. With smooth 12 and dt
        // 1/60, t is about 0.18, closing 18% of the gap each frame.
        _panel.anchoredPosition = Vector2.Lerp(_panel.anchoredPosition, panelTarget, panelT);

        // animate extra layers
        if (layers == null) return;

        for (int i = 0; i < layers.Length; i++)
        {
            Layer layer = layers[i];
            if (layer == null || layer.target == null) continue;

            float dt = layer.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // With scaled time and timeScale 0, dt is 0, so t is 0 and this layer freezes.
            float t = 1f - Mathf.Exp(-layer.smooth * dt);

            // For example, strength (10,6) with u 0.5 and v -1 gives an offset of (5,-6).
            Vector2 target = layer.startPos + new Vector2(u * layer.strength.x, v * layer.strength.y);
            layer.target.anchoredPosition = Vector2.Lerp(layer.target.anchoredPosition, target, t);
        }
    }

    private static Vector2 GetMouseScreenPosition()
    {
        if (Mouse.current == null) return new Vector2(-1f, -1f);
        return Mouse.current.position.ReadValue();
    }

    // Call this if you toggle the menu back on and want an instant recenter
    public void RecenterNow()
    {
        // This jumps instantly, and the next Update starts easing from here again.
        _panel.anchoredPosition = _panelStart;

        if (layers == null) return;
        for (int i = 0; i < layers.Length; i++)
        {
            Layer layer = layers[i];
            if (layer == null || layer.target == null) continue;
            layer.target.anchoredPosition = layer.startPos;
        }
    }
}
