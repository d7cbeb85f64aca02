/*
 * Swaps a TMP label between normalColor and hoverColor as the pointer enters and leaves, playing a
 * UI sound on enter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class ButtonTMPHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color hoverColor = Color.yellow;

    private void Awake()
    {
        // Falls back to the first TMP_Text among the children, inactive ones included; if none is
        // found, the handlers skip the colour change but still play the sound and log.
        if (text == null)
            text = GetComponentInChildren<TMP_Text>(true);

        if (text == null)
        {
            Debug.LogError("[ButtonTMPHover] No encontré un TMP_Text hijo. Asignalo en el inspector.");
            return;
        }

        text.color = normalColor;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SoundManager.Instance.PlayFXUI1();
        if (text != null) text.color = hoverColor;
        Debug.Log("[ButtonTMPHover] PointerEnter");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (text != null) text.color = normalColor;
        Debug.Log("[ButtonTMPHover] PointerExit");
    }
}
