using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;
using System;

public class GameController : MonoBehaviour
{
    #region SERIALIZED FIELDS VARIABLES
    public GameObject ballPrefab;  // Holds the prefab of the player ball GameObject
    public GameObject barPrefab;   // Holds the prefab of the bar GameObject
    public GameObject planeBackground;  // Holds the reference for the plane background
    public ParticleSystem backgroundParticles;  // Holds the reference for the background particle system

    public int maxBarCount; // Define how many bars main bars to be rendered in our game. This does not take account to the bars that have been destroyed
    public float distanceBetweenBars;   // Define the distance between bars to be rendered
    #endregion

    #region HOLDER VARIABLES
    private int barCount;   // Holder variable for the number of bars that is currently rendered in the game
    private int barLevel;   // Holder variable for the level of the stack in the game. This variable determines how many bars have ever been rendered during gameplay
    private bool isSecondLife;  // Holder variable if the player has already been revived
    private bool isRewarded;    // Holder variable if the player is rewarded by AdMob
    #endregion

    #region GAMEOBJECT VARIABLES
    private GameObject ball;    // Holds the reference to the ball GameObject
    private GameObject topBar;  // Holds the reference to top bar GameObject
    private GameObject topBarDup;   // Holds the reference to top bar duplicate GameObject
    #endregion

    #region ADMOB VARIABLES
    private BannerView adMobBannerView;
    private InterstitialAd adMobInterstitial;
    private RewardBasedVideoAd adMobRewardBasedVideo;
    private const string adMobAppId = "ca-app-pub-0000000000000000~0000000000";
    private string adMobAdUnitId_Banner;
    private string adMobAdUnitId_Interstitial;
    private string adMobAdUnitId_Rewarded;
    #endregion

    #region VECTOR VARIABLES
    private float ballInitialHeight = 3.0f; // Initial height of the ball to be rendered when new game starts
    private Vector3 initialBarPosition = new Vector3(0.0f, -2.0f, 0.0f);    // Initial position of the first bar on the first render
    #endregion

    #region GAME PROPERTIES
    public static GameController Instance { get; private set; }
    public GameUI GameUI { get; private set; }  // Helper for the GameUI

    public bool IsGameActive { get; private set; }   // Determines if the game is currently active

    public int GameScore { get; private set; }   // Determines the score the player got
    private int BestScore
    {
        // The default of 1 is what a new player sees before any game is saved. A first score must
        // be above 1 to count as a new best.
        get => PlayerPrefs.GetInt("BestScore", 1);
        set => PlayerPrefs.SetInt("BestScore", value);
    }

    public bool Sfx
    {
        get
        {
            return PlayerPrefs.GetInt("SfxSetting", 1) == 0 ? false : true;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("SfxSetting", 1);
            else
                PlayerPrefs.SetInt("SfxSetting", 0);
        }
    }

    public bool IsAdRemovedPaid 
    {
        get
        {
            return PlayerPrefs.GetInt("AdRemovePaid", 0) == 0 ? false : true;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("AdRemovePaid", 1);
            else
                PlayerPrefs.SetInt("AdRemovePaid", 0);
        }
    }

    #endregion

    #region MONOBEHAVIOUR METHODS

    void Awake()
    {
        Instance = this;
        GameUI = GetComponent<GameUI>();
    }

    // Start is called before the first frame update
    void Start()
    {
        IsGameActive = false;   // Set the game active flag to false at the first loading of this script. This means on start the player will be in the game's main menu

        if (Application.platform == RuntimePlatform.Android)
        {
            adMobAdUnitId_Banner = "ca-app-pub-0000000000000000/0000000001";
            adMobAdUnitId_Interstitial = "ca-app-pub-0000000000000000/0000000002";
            adMobAdUnitId_Rewarded = "ca-app-pub-0000000000000000/0000000003";

            MobileAds.Initialize(adMobAppId);
            
            adMobRewardBasedVideo = RewardBasedVideoAd.Instance;
            adMobRewardBasedVideo.OnAdRewarded += AdMobRewardBasedVideo_OnAdRewarded;
            adMobRewardBasedVideo.OnAdClosed += AdMobRewardBasedVideo_OnAdClosed;
            adMobRewardBasedVideo.OnAdLoaded += AdMobRewardBasedVideo_OnAdLoaded;
            RequestRewardBasedVideoAd();            

            // Banner and interstitial are requested only when ad removal has not been bought. The
            // rewarded video is requested either way because it is what enables the revive.
            if (IsAdRemovedPaid ==  false)
            {
                RequestBannerAd();
                RequestInterstitialAd();
            }
        }

        // StartGame runs after the ad setup, so the first round begins even while ads are still
        // loading.
        StartGame();  // Initialized the game by calling this method         
    }

    void RequestBannerAd()
    {
        // One banner at a time: the store's restore at start asks again for the one Start showed.
        if (Application.platform == RuntimePlatform.Android && adMobBannerView == null)
        {
            adMobBannerView = new BannerView(adMobAdUnitId_Banner, AdSize.Banner, AdPosition.Bottom);
            adMobBannerView.OnAdLoaded += AdMobBannerView_OnAdLoaded;

            AdRequest request = new AdRequest.Builder().Build();
            adMobBannerView.LoadAd(request);
        }        
    }

    void RequestInterstitialAd()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            adMobInterstitial = new InterstitialAd(adMobAdUnitId_Interstitial);

            AdRequest request = new AdRequest.Builder().Build();
            adMobInterstitial.LoadAd(request);
        }
    }

    void RequestRewardBasedVideoAd()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The revive text is shown as unavailable until OnAdLoaded reports that a video is
            // ready.
            GameUI.UpdateReviveTextColor(false);

            // An exception while loading is ignored, so revive simply stays shown as unavailable.
            try
            {
                AdRequest request = new AdRequest.Builder().Build();
                adMobRewardBasedVideo.LoadAd(request, adMobAdUnitId_Rewarded);
            }
            catch (Exception) { }
        }
    }

    private void AdMobBannerView_OnAdLoaded(object sender, EventArgs e)
    {
        adMobBannerView.Show();        
    }

    private void AdMobRewardBasedVideo_OnAdRewarded(object sender, Reward e)
    {
        isRewarded = true;
    }

    /// <summary>
    /// A new rewarded video is requested right after the old one closes, so one is ready for the
    /// next revive. isRewarded is set by OnAdRewarded and only read here, so closing the video
    /// early does not revive the player.
    /// </summary>
    private void AdMobRewardBasedVideo_OnAdClosed(object sender, EventArgs e)
    {
        RequestRewardBasedVideoAd();

        // The ad SDK may raise this callback off Unity's main thread; Unity calls are safe here
        // only if the SDK forwards it to the main thread.
        if (isRewarded)
        {
            // This starts the coroutine from the ad callback. isRewarded is then cleared so a
            // later close without a reward does not revive again.
            StartCoroutine(Revive());
            isRewarded = false;
        }
    }

    private void AdMobRewardBasedVideo_OnAdLoaded(object sender, EventArgs e)
    {
        GameUI.UpdateReviveTextColor(true);
    }

    public void AdRemovePurchased(bool success)
    {
        if (success)
        {   
            IsAdRemovedPaid = true;
            GameUI.HideAdRemoveButton();  

            // A banner exists only if one was requested earlier, hence the null check.
            if (Application.platform == RuntimePlatform.Android && adMobBannerView != null)
            {
                adMobBannerView.Hide();
                adMobBannerView.Destroy();
            }
        }
        else
        {
            // If the purchase failed, ads stay on: a banner is requested, and an interstitial if
            // Start skipped it because ad removal was saved as paid.
            IsAdRemovedPaid = false;
            RequestBannerAd();
            if (adMobInterstitial == null)
                RequestInterstitialAd();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape (the Android back button) goes back home only when no round is being played.
        if (Input.GetKeyDown(KeyCode.Escape) && !IsGameActive)
        {
            BackToHome();
        }

        // If game is active, call the following methods:
        if (IsGameActive)
        {
            UpdateBars();   // Checks if a bar should be currently rendered depending on the level of the player on the bars

            if (ball && topBar && topBarDup)
            {
                // The ball has passed a bar once its y is at or below that bar's y. Bars are
                // created downward, each one distanceBetweenBars lower than the last.
                if (ball.transform.position.y <= topBar.transform.position.y)
                {
                    DestroyTopBar();    // Destroys the current top bar to be rendered if the ball passes it                    
                }
            }
        }
    }

    #endregion

    #region GAME METHODS

    /**
     * Use this method to start or restart the game back to normal without loading the scene from the build settings
     * unlike LoadScene from the SceneManager which triggers a new loading of the Main.unity scene
     */
    public void StartGame()
    {
        planeBackground.GetComponent<Renderer>().material.color = UnityEngine.Random.ColorHSV(0f, 1f, 0f, 1f, 1f, 1f);   // Randomize the backgound color
        backgroundParticles.Play(); // Start the particle system        
        // Keeps the screen from dimming while playing.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;  // Let the screen be awake all time since we still don't have functionality for stopping game function

        CreateBall();   // Creates the player ball initially unrendered beforehand   

        // While the bar count is lesser than the max bar count, draw a new bar.
        while (barCount < maxBarCount)
        {
            CreateBar();
        }        

        GameUI.UpdateBestScoreText(BestScore);  //Update the best score UI        

        GameUI.HideShareText();
        GameUI.HideGameOverText();  // Hide the game over text UI
        GameUI.HideReviveText();
        GameUI.HideRestartText();
        GameUI.HideRateText();
        GameUI.HideBackground();

        if (IsAdRemovedPaid)
        {
            GameUI.HideAdRemoveButton();
        }

        // Set game to active:
        IsGameActive = true;
    }

    /**
     * Creates the player's ball from the prefab. This method calls the GameObject.Instantiate
     * which creates a game object in the scene.
     */
    void CreateBall()
    {
        ball = Instantiate(ballPrefab, new Vector3(0.0f, ballInitialHeight, 0.0f), Quaternion.identity); // Creates a new player's ball. This ball is referred in the Main.unity scene
        ball.name = "Ball"; // Changes the game object name. This name is referred in the Main.unity scene
        ball.tag = "Ball";  // Changes the game object tag which can be used for collider's conditions, etc.
    }

    /**
     * Creates a new bar on the top bar if the top bar exist. Otherwise it will create one on the initial point.
     */
    void CreateBar()
    {
        // The most recently created bar, so the new bar can be stacked one distanceBetweenBars
        // below it.
        GameObject lastBar = GameObject.Find("Bar" + barLevel);  // Find the GameObject that is on the highest top point. This bar should always the bar from the highest barLevel. For example: Bar1 from barLevel = 1, Bar2 from barLevel = 2, etc.

        GameObject bar; // Potential bars that are currently rendered
        if (lastBar != null)
        {
            // If the top bar exists, that means there are bars that is currently rendered. Just continue it as it is increasing its distance from the one of the top.
            Vector3 newBarPosition = new Vector3(UnityEngine.Random.Range(-3.0f, 3.0f), lastBar.transform.position.y - distanceBetweenBars, 0.0f);  // Create a random x-axis based on the top bar minus the distance of each bar

            // Create a new bar
            bar = Instantiate(barPrefab, newBarPosition, Quaternion.identity);                    
        }
        else
        {
            // Perform the same procedures but without distance in the y-axis since it is updated by initialBarPosition
            Vector3 dynamicBarPosition = new Vector3(1.0f, 0.0f, 0.0f);
            bar = Instantiate(barPrefab, initialBarPosition + dynamicBarPosition, Quaternion.identity);
        }

        // The pre-increment happens before the name is built, so the first bar is named "Bar1",
        // never "Bar0". UpdateBars relies on this 1-based numbering.
        bar.name = "Bar" + ++barLevel;  // Name the newly created bar and update its barLevel
        bar.tag = "Bar";    // Tag the newly created bar

        barCount++; // Increment the number of bars rendered by 1
    }

    /**
     * Destroys the top bar that was passed by the ball and creates a new bar at the top.
     */
    void DestroyTopBar()
    {
        // Destroy takes effect at the end of the frame, so the bar can still be found by name
        // until then. Update only calls this when both references are non-null.
        Destroy(topBar);    // Destroy the top bar
        Destroy(topBarDup); // Destroy its duplicate for the other side

        // Lowering barCount before CreateBar keeps the count at maxBarCount and raises barLevel by
        // one. Together these raise GameScore by one.
        barCount--; // Decrement the number of bars by 1

        CreateBar();    // Create a new bar

        if (Sfx)
            FindObjectOfType<AudioManager>().Play("Scored");    // Play the sound
    }

    /**
     * Any custom update methods here
     */
    void UpdateBars()
    {
        // Each bar the ball passes is destroyed and replaced, so barLevel grows while barCount
        // stays at maxBarCount. The difference is the number of bars passed. With maxBarCount 5
        // and barLevel 12, the score is 7.
        GameScore = barLevel - barCount;    // Player gets 1 point every bar he passes
        GameUI.UpdateGameScore(GameScore);  // Update the game score display
        
        // Bars are named "Bar1", "Bar2" and so on in creation order, so after passing GameScore
        // bars the next one is Bar(GameScore + 1). If that object is not in the scene, Find
        // returns null and Update skips the pass check.
        topBar = GameObject.Find("Bar" + (GameScore + 1));    // The top bar should based on the players score + 1 since we are rendering atleast 1 bar on the top of the player        
        topBarDup = GameObject.Find("Bar" + (GameScore + 1) + "_dup");    // Duplicate of top bar
    }

    public void BackToHome()
    {
        // The banner and interstitial exist only when ads were not removed at Start. This assumes
        // nothing changed since then.
        if (IsAdRemovedPaid == false && Application.platform == RuntimePlatform.Android)
        {
            adMobBannerView.Destroy();
            adMobInterstitial.Destroy();

            adMobBannerView.OnAdLoaded -= AdMobBannerView_OnAdLoaded;
        }

        // RewardBasedVideoAd.Instance is shared across scene loads, so handlers are removed before
        // the reload. Otherwise the next controller would receive its own events plus this old
        // one's.
        if (Application.platform == RuntimePlatform.Android && adMobRewardBasedVideo != null)
        {
            adMobRewardBasedVideo.OnAdRewarded -= AdMobRewardBasedVideo_OnAdRewarded;
            adMobRewardBasedVideo.OnAdClosed -= AdMobRewardBasedVideo_OnAdClosed;
            adMobRewardBasedVideo.OnAdLoaded -= AdMobRewardBasedVideo_OnAdLoaded;
        }        

        // Reloading the scene builds a new controller, which re-runs Start and resets all round
        // state.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void GameOver()
    {   
        Debug.Log("GameOver!");
        IsGameActive = false;   // Set game to inactive

        GameUI.ShowBackground();   // Show the blur background

        if (GameScore > BestScore)
        {
            BestScore = GameScore;
            GameUI.UpdateBestScoreText(BestScore);
            GameUI.UpdateGameOverText("New Best!");
        }
        else
        {
            GameUI.UpdateBestScoreText(BestScore);
            GameUI.UpdateGameOverText("Game Over!");
        }

        GameUI.ShowBestScoreText();        
        GameUI.ShowGameOverText();
        CompleteGameOver();
    }

    /// <summary>
    /// The revive option is shown only while isSecondLife is false. Revive sets it to true, and the
    /// flag is not reset in this class; it returns to false only when BackToHome reloads the scene
    /// and a fresh controller is created.
    /// </summary>
    private void CompleteGameOver()
    {
        // If player is not revived yet:
        if (!isSecondLife)
        {                
            if(Application.platform == RuntimePlatform.Android)
            {
                // The revive text colour shows whether a rewarded video is ready to play.
                GameUI.UpdateReviveTextColor(adMobRewardBasedVideo.IsLoaded());
            }

            if (Application.isEditor)
            {
                // The editor has no ads, so the revive option is always shown as available there.
                GameUI.UpdateReviveTextColor(true);
            }                                    

            GameUI.ShowReviveText();
        }        

        GameUI.ShowRestartText();   // Show the restart text
        GameUI.ShowRateText();

        if (Application.platform == RuntimePlatform.Android && !IsAdRemovedPaid)
        {
            if (adMobInterstitial.IsLoaded())
            {
                adMobInterstitial.Show();
            }
        }
    }

    public void OnRevive()
    {
        // Show the AdMob rewarded video as a double life for the player
        if (Application.platform == RuntimePlatform.Android && adMobRewardBasedVideo.IsLoaded())
        {
            adMobRewardBasedVideo.Show();            
        }

        // In the editor the player revives straight away without an ad.
        if (Application.isEditor)
        {
            StartCoroutine(Revive());
        }
    }

    public IEnumerator Revive()
    {
        Debug.Log("Revived");
        
        isSecondLife = true;
        GameUI.HideBackground();
        GameUI.HideBestScoreText();
        GameUI.HideGameOverText();
        GameUI.HideRateText();
        GameUI.HideReviveText();
        GameUI.HideRestartText();

        // Waits one second after the overlays are hidden before the ball comes back.
        yield return new WaitForSeconds(1);

        if (IsAdRemovedPaid == false)
        {
            // A new interstitial is requested here because the one shown at game over may already
            // have been used.
            RequestInterstitialAd();
        }
        

        // Remove the current bars to make some space for the ball
        topBar.transform.GetChild(0).gameObject.SetActive(false);
        topBarDup.transform.GetChild(0).gameObject.SetActive(false);

        // Re-render the ball and play particle system
        ball.GetComponent<Renderer>().enabled = true;
        ParticleSystem[] fadeParticleSystems = ball.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in fadeParticleSystems)
        {
            if (ps.name == "Fade")
                ps.Play();
        }

        // Reset the ball's y coordinate and make it jump
        Rigidbody2D rb = ball.GetComponent<Rigidbody2D>();
        // The body is set back to Dynamic and its vertical velocity to zero, so the upward force
        // gives the same jump whatever the ball was doing before.
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.velocity = new Vector2(rb.velocity.x, 0.0f);
        rb.AddForce(new Vector2(0.0f, 350.0f));

        //after revive the game is active
        IsGameActive = true;
    }

    public void RateAndReview()
    {
        // Use this with your Google Play App URL
        string appUrl = "market://details?id=com.talneno.jumpballinfinity";
        Application.OpenURL(appUrl);
        Debug.Log("Rate: " + appUrl);
    }

    public void Share()
    {
        Debug.Log("Share");
    }

    #endregion
}
