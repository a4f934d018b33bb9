/*
 * Holds the in-game UI elements and exposes small methods that set score or message text and show
 * or hide each element by activating its GameObject. Start copies the stored sound-effects setting
 * from GameController into the toggle. Other components, such as Bar, call the Hide methods during
 * play.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    public Text scoreText;
    public Text bestScoreText;
    public Text shareText;
    public Text gameOverText;
    public Text reviveText;
    public Text restartText;
    public Text rateText;
    public Image background;
    public Toggle sfxToggle;
    public Button adRemoveButton;

    void Start ()
    {
        // Assigning isOn invokes any listeners wired to the toggle's onValueChanged.
        sfxToggle.isOn = GameController.Instance.Sfx;
    }

    /// <summary>
    /// Left empty; every change comes through the public methods.
    /// </summary>
    void Update () {
        
    }

    public void UpdateGameScore(int score)
    {
        scoreText.text = score.ToString();
    }

    public void ShowGameScoreText()
    {
        // Show and Hide switch the whole GameObject, so a hidden element keeps its text until it
        // is updated again.
        scoreText.gameObject.SetActive(true);
    }

    public void HideGameScoreText()
    {
        scoreText.gameObject.SetActive(false);
    }

    public void UpdateBestScoreText(int score)
    {
        // A score of 12 is shown as "Best Score: 12".
        bestScoreText.text = "Best Score: " + score.ToString();
    }

    public void ShowBestScoreText()
    {
        bestScoreText.gameObject.SetActive(true);
    }

    public void HideBestScoreText()
    {
        bestScoreText.gameObject.SetActive(false);
    }

    public void UpdateGameOverText(string message)
    {
        gameOverText.text = message;
    }

    public void ShowGameOverText()
    {
        gameOverText.gameObject.SetActive(true);
    }

    public void HideGameOverText()
    {
        gameOverText.gameObject.SetActive(false);
    }

    public void ShowShareText()
    {
        shareText.gameObject.SetActive(true);
    }

    public void HideShareText()
    {
        shareText.gameObject.SetActive(false);
    }

    public void UpdateReviveTextColor(bool adLoaded)
    {
        // White shows the revive option as usable when an ad is loaded; gray shows it otherwise.
        if(adLoaded)
        {
            reviveText.color = Color.white;
        }
        else
        {
            reviveText.color = Color.gray;
        }
    }

    public void ShowReviveText()
    {
        reviveText.gameObject.SetActive(true);
    }

    public void HideReviveText()
    {
        reviveText.gameObject.SetActive(false);
    }

    public void ShowRestartText()
    {
        restartText.gameObject.SetActive(true);
    }

    public void HideRestartText()
    {
        restartText.gameObject.SetActive(false);
    }

    public void ShowRateText()
    {
        rateText.gameObject.SetActive(true);
    }

    public void HideRateText()
    {
        rateText.gameObject.SetActive(false);
    }

    public void ShowSfxToggle()
    {
        sfxToggle.gameObject.SetActive(true);
    }

    public void HideSfxToggle()
    {
        sfxToggle.gameObject.SetActive(false);
    }

    public void ShowAdRemoveButton()
    {
        adRemoveButton.gameObject.SetActive(true);
    }

    public void HideAdRemoveButton()
    {
        adRemoveButton.gameObject.SetActive(false);
    }

    public void ShowBackground()
    {
        background.gameObject.SetActive(true);
    }

    public void HideBackground()
    {
        background.gameObject.SetActive(false);
    }
}
