using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Pauses by setting timeScale to 0 and restores the previous value on resume.
/// </summary>
public class PauseController : MonoBehaviour
{
    [Header("Tecla para pausar")]
    public Key pauseKey = Key.Escape;   

    [Header("Canvas del menu de pausa")]
    public GameObject pauseMenuRoot;
    private bool isPaused;
    private float previousTimeScale = 1f;

    private void Start()
    {

        // isPaused starts false, so this returns at once and has no effect.
        ResumeGame(); // para asegurar que empieze sin pausa

        if (pauseMenuRoot != null)
        {
            pauseMenuRoot.SetActive(false);  // estar apagado
        }
        isPaused = false;
        // A scene loaded while timeScale was 0 keeps 0 here; PauseGame overwrites it before it is
        // used.
        previousTimeScale = Time.timeScale; //guarda timescale para no romper nada
    }

    private void Update()
    {
        if (Keyboard.current != null && Keyboard.current[pauseKey].wasPressedThisFrame)
            TogglePause();
    }

    public void TogglePause() //Metodo que llama el boton UI
    {
        if (isPaused)
            ResumeGame();
        else
            PauseGame();
    }

    public void PauseGame()
    {
        if (isPaused) return;
        isPaused = true;

        previousTimeScale = Time.timeScale; // guarda timescale de antes de pausar
        Time.timeScale = 0f;

        if (pauseMenuRoot != null)
            pauseMenuRoot.SetActive(true); //mostrar panel de pausa
    }

    public void ResumeGame()
    {
        if (!isPaused) return; 

        isPaused = false;

        // A saved value of 0 would leave the game frozen, so it falls back to 1.
        Time.timeScale = previousTimeScale <= 0f ? 1f : previousTimeScale;// restaurar el timescale que tenia

        if (pauseMenuRoot != null)
            pauseMenuRoot.SetActive(false); //ocultar menu de pausa 
    }

    /// <summary>
    /// Unlike ResumeGame, ignores the current state and the saved scale and always sets 1.
    /// </summary>
    public void ForceResume()
    {

        isPaused = false;
        Time.timeScale = 1f;

        if (pauseMenuRoot != null)
            pauseMenuRoot.SetActive(false);
    }

    private void OnDisable()
    {
        // Keeps a disabled or destroyed controller from leaving the game frozen.
        if (isPaused)
            ForceResume(); // si se apaga el objeto, restaurar time scale
    }
}
