/*
 * Quits the application when a UI event calls ExitGame, logging first.
 */
using UnityEngine;

public class ExitButton : MonoBehaviour
{
    public void ExitGame()
    {
        Debug.Log("[ExitButton] Cerrando el juego...");
        Application.Quit();
    }
}
