using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The round's HUD: score, time, bullets and the reload hint, timed messages, and the pause and
/// finish menus.
/// </summary>
public class UIManagerScript : MonoBehaviour
{
    public static UIManagerScript Instance;

    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI timeText;
    [SerializeField] private GameObject[] bulletIcons;
    [SerializeField] private GameObject reloadText;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private GameObject finishMenu;
    [SerializeField] private TextMeshProUGUI finalScoreText;
    [SerializeField] private TextMeshProUGUI bestScoreText;

    private Color defaultMessageColor;
    private Coroutine messageCoroutine;

    private void Awake()
    {
        Instance = this;
        defaultMessageColor = messageText.color;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void UpdateScore(string score)
    {
        scoreText.text = score;
    }

    public void UpdateLevelTime(string time)
    {
        timeText.text = time;
    }

    public void ToggleTimerColor(Color color)
    {
        timeText.color = color;
    }

    /// <summary>
    /// Shows one icon per bullet left; an empty magazine shows the reload hint.
    /// </summary>
    public void Shoot(int bulletsLeft)
    {
        for (int i = 0; i < bulletIcons.Length; i++)
        {
            bulletIcons[i].SetActive(i < bulletsLeft);
        }
        reloadText.SetActive(bulletsLeft == 0);
    }

    public void OnReload()
    {
        foreach (GameObject icon in bulletIcons)
        {
            icon.SetActive(true);
        }
        reloadText.SetActive(false);
    }

    public void TogglePauseMenu(bool show)
    {
        pauseMenu.SetActive(show);
    }

    /// <summary>
    /// lastBestScore is the best from before this round, so the player sees what was beaten.
    /// </summary>
    public void ShowFinishMenu(int score, int lastBestScore)
    {
        pauseMenu.SetActive(false);
        finalScoreText.text = score.ToString();
        bestScoreText.text = lastBestScore.ToString();
        finishMenu.SetActive(true);
    }

    /// <summary>
    /// Shows the message for time seconds. While one is still showing, a new one replaces it only
    /// when replaceCurrent is set. The default colour is used unless a colour is given.
    /// </summary>
    public void ShowMessage(string message, float time, bool replaceCurrent = false, Color color = default(Color))
    {
        if (messageCoroutine != null)
        {
            if (!replaceCurrent)
            {
                return;
            }
            StopCoroutine(messageCoroutine);
        }

        messageText.text = message;
        messageText.color = color == default(Color) ? defaultMessageColor : color;
        messageCoroutine = StartCoroutine(HideMessage(time));
    }

    private IEnumerator HideMessage(float time)
    {
        messageText.gameObject.SetActive(true);
        yield return new WaitForSeconds(time);
        messageText.gameObject.SetActive(false);
        messageCoroutine = null;
    }
}
