using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// First instance wins; later duplicates destroy themselves in Awake.
    /// </summary>
    public static GameManager Instance { get; private set; }
    [SerializeField] private PauseController pauseController;

    [Header("UI")]
    [SerializeField] private activarpanel gameOverPanel;
    private bool _gameOver;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

    }

    /// <summary>
    /// Needs pauseController assigned in the inspector.
    /// </summary>
    public void Pause() // esto es para pasarle el script de PauseController a GameManager
    {
        pauseController.TogglePause();
    }

    public void GameOver()
    {
        // Makes repeated deaths run the panel fade only once.
        if (_gameOver)
            return;

        _gameOver = true;

        // Si no pusiste referencia en el inspector, intenta con el singleton
        if (gameOverPanel == null && activarpanel.Instance != null)
            gameOverPanel = activarpanel.Instance;

        if (gameOverPanel != null)
        {
            gameOverPanel.activarpanelmuerte(); // activa y hace fade in
        }
        else
        {
            Debug.LogWarning("GameOver panel no asignado.");
        }
    }

    public bool IsGameOver => _gameOver;
}
