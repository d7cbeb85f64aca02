// Stand-in for the Unity engine: the UI pieces, TextMesh Pro text, pointer events, the Input
// System's keyboard and mouse, scenes, Cinemachine and the 2D sprite library.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Most types here are bare fields. ButtonControl stamps a press with the next Engine.frame, so
    /// wasPressedThisFrame holds only on that frame. Keys are made on first use, and LoadScene
    /// passes the name to Engine.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        // The pivot is the centre.
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        // UI positions are screen pixels.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Unlike Unity, this ignores the camera and the rectangle's rotation and scale, and
            // always returns true. Unity projects through the camera and can return false.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Escape, LeftShift, LeftArrow, RightArrow, UpArrow, DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit0, Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9
    }

    public class ButtonControl
    {
        int pressedFrame = -1;
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame => pressedFrame == Engine.frame;

        // The press is seen by the next frame.
        internal void Set(bool down)
        {
            if (down && !isPressed) pressedFrame = Engine.frame + 1;
            isPressed = down;
        }

        internal void Press() => pressedFrame = Engine.frame + 1;
    }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Keyboard
    {
        readonly ButtonControl[] keys = new ButtonControl[Enum.GetValues(typeof(Key)).Length];
        public static Keyboard current { get; internal set; } = new Keyboard();
        public ButtonControl this[Key key] => keys[(int)key] ??= new ButtonControl();
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame: every object not kept goes, then the host builds it.
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }

    public struct Scene
    {
        // False while the scene's objects are being torn down, as OnDestroy sees it on a scene change.
        public bool isLoaded { get; internal set; }
    }
}

namespace Unity.Cinemachine
{
    using UnityEngine;

    public struct CameraTarget
    {
        public Transform TrackingTarget;
    }

    public class CinemachineCamera : Behaviour
    {
        public CameraTarget Target;
    }
}

namespace UnityEngine.U2D.Animation
{
    public class SpriteLibraryAsset : ScriptableObject
    {
        public SpriteLibraryAsset(string name) { this.name = name; }
    }

    public class SpriteLibrary : Behaviour
    {
        public SpriteLibraryAsset spriteLibraryAsset { get; set; }
    }

    public class SpriteResolver : Behaviour { }
}
