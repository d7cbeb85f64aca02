/*
 * Keeps one instance as a singleton that hides itself at Start and, on activarpanelmuerte,
 * reactivates and fades its CanvasGroup from 0 to 1 over 1.5 seconds. Input stays blocked until
 * the fade ends, and a repeated call restarts the fade.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class activarpanel : MonoBehaviour
{
    public static activarpanel Instance;

    private CanvasGroup _canvasGroup;
    private Coroutine _fadeRoutine;

    private void Awake()
    {
        if (Instance != null && Instance != this) 
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        _canvasGroup = GetComponent<CanvasGroup>();
    }
    private void Start()
    {
        gameObject.SetActive(false);
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }

    public void activarpanelmuerte()
    {
        gameObject.SetActive(true);
        if (_fadeRoutine != null) StopCoroutine(_fadeRoutine);
        _fadeRoutine = StartCoroutine(FadeIn(1.5f));
    }

    private IEnumerator FadeIn(float duration)
    {
        float t = 0f;
        _canvasGroup.alpha = 0f;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;

        while(t<duration)
        {
            // Uses scaled deltaTime, so with Time.timeScale at 0 the fade does not advance.
            t += Time.deltaTime;
            _canvasGroup.alpha = Mathf.Lerp(0f, 1f, t/duration);
            yield return null;
        }

        _canvasGroup.alpha = 1f;
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;
    }
}
