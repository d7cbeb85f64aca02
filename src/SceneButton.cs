/*
 * Plays a UI sound, then loads the scene whose name in sceneToLoad must match exactly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneButton : MonoBehaviour
{
    [Header("Nombre exacto de la escena")]
    public string sceneToLoad;

    public void LoadScene()
    {
        SoundManager.Instance.PlayFXUI2();
        SceneManager.LoadScene(sceneToLoad);
    }
}
