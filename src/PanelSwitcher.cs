/*
 * Hides panelToHide and shows panelToShow when Switchpanel is called; either may be left empty,
 * and an empty one is skipped.
 */
using UnityEngine;

public class PanelSwitcher : MonoBehaviour
{
    [Header("Panel a ocultar (el actual)")]
    public GameObject panelToHide;

    [Header("Panel a mostrar")]
    public GameObject panelToShow;

    public void Switchpanel()
    {
        if (panelToHide != null)
        {
            panelToHide.SetActive(false);
        }

        if (panelToShow != null)
        {
            panelToShow.SetActive(true);
        }
    }
}
