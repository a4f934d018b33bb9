/*
 * Drives a horizontally wrapping bar. At start it measures the visible world width, clones itself
 * one screen width away, and gives both copies matching enemy bars once the score is at least 2.
 * While the game is active, a drag with the first touch moves both copies together and hides menu
 * UI. After that, the copy farther from x = 0 is moved to sit one screen width from the nearer
 * one, so the pair keeps covering the view. The clone loses its Bar component, so only the
 * original runs this logic.
 */
using System;
using UnityEngine;

public class Bar : MonoBehaviour
{
    public Transform enemyBarPrefab;
    private Transform duplicateBar;
    private float screenWidth;

    void Start ()
    {
        Camera cam = Camera.main;
        Vector3 bottomLeft = cam.ViewportToWorldPoint(new Vector3(0, 0, transform.position.z));
        Vector3 topRight = cam.ViewportToWorldPoint(new Vector3(1, 1, transform.position.z));
        // screenWidth is the visible world width, and the two copies are always kept exactly this
        // far apart.
        screenWidth = topRight.x - bottomLeft.x;

        // Order matters: screenWidth must be set before the copy is placed, and duplicateBar must
        // exist before enemy bars are created for it.
        CreateDuplicateBar(transform);
        SetupEnemyBar();
    }

    void Update ()
    {

        if (GameController.Instance.IsGameActive)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Moved)
                {
                    // Touch delta is in pixels, so a 100-pixel drag moves 1 world unit. Both bars
                    // move by the same amount, which keeps their spacing at screenWidth.
                    transform.Translate(new Vector3(touch.deltaPosition.x * 0.01f, 0, 0));
                    duplicateBar.Translate(new Vector3(touch.deltaPosition.x * 0.01f, 0, 0));
                    HideUI();
                }
            }

            RepositionBarsToScreen(transform);
        }
    }

    void HideUI()
    {
        GameController.Instance.GameUI.HideBestScoreText();
        GameController.Instance.GameUI.HideSfxToggle();
        GameController.Instance.GameUI.HideAdRemoveButton();
    }

    /// <summary>
    /// Whichever bar is farther from x = 0 is placed one screenWidth from the nearer one, on the
    /// side the nearer one's sign points away from. With screenWidth 10, main at 1 and copy at 11,
    /// the copy jumps to 1 - 10 = -9. If the two distances are equal, neither bar moves.
    /// </summary>
    void RepositionBarsToScreen(Transform mainBar)
    {
        //Values to compare
        float mainBarDiff = Mathf.Abs(mainBar.position.x);
        float duplicateBarDiff = Mathf.Abs(duplicateBar.position.x);

        //Update bars x position when going outside camera view 
        if (mainBarDiff > duplicateBarDiff)
        {
            if (duplicateBar.position.x <= 0)
            {
                mainBar.position = new Vector3(duplicateBar.position.x + screenWidth, duplicateBar.position.y);
            }
            else
            {
                mainBar.position = new Vector3(duplicateBar.position.x - screenWidth, duplicateBar.position.y);
            }

        }
        else if (duplicateBarDiff > mainBarDiff)
        {
            if (mainBar.position.x <= 0)
            {
                duplicateBar.position = new Vector3(mainBar.position.x + screenWidth, mainBar.position.y);
            }
            else
            {
                duplicateBar.position = new Vector3(mainBar.position.x - screenWidth, mainBar.position.y);
            }
        }
    }

    void CreateDuplicateBar(Transform mainBar)
    {
        //Create duplicate
        Vector3 duplicatePosition = mainBar.position;
        if (mainBar.position.x <= 0)
        {
            duplicatePosition.x = mainBar.position.x + screenWidth;
        }
        else
        {
            duplicatePosition.x = mainBar.position.x - screenWidth;
        }
        duplicatePosition.y = mainBar.position.y;
        // Instantiate also clones children, but this runs before SetupEnemyBar, so the copy starts
        // without enemy bars.
        GameObject barDup = Instantiate(mainBar, duplicatePosition, Quaternion.identity).gameObject;
        barDup.name = mainBar.name + "_dup";
        barDup.tag = "Bar";
        duplicateBar = barDup.transform;
        // Removing Bar from the clone at once stops it from making its own copy and enemy bars and
        // from reacting to touch.
        DestroyImmediate(barDup.GetComponent<Bar>());
    }

    void CreateEnemyBar(Transform whiteBar, float barSize, bool isDuplicate)
    {
        //Set size of bar
        enemyBarPrefab.localScale = new Vector3(barSize, whiteBar.localScale.y, whiteBar.localScale.z);

        //Create bar
        GameObject ebar = Instantiate(enemyBarPrefab, whiteBar.position, Quaternion.identity).gameObject;
        ebar.tag = "Enemy";

        //Set name
        if (!isDuplicate)
        {
            // A white bar named Bar_dup becomes EnemyBar, and the duplicate branch below turns it
            // into EnemyBar_dup.
            ebar.name = whiteBar.name.Replace("Bar", "EnemyBar").Replace("_dup", string.Empty);
        }
        else
        {
            ebar.name = whiteBar.name.Replace("Bar", "EnemyBar").Replace("_dup", string.Empty) + "_dup";
        }

        //Reposition
        float maxOffset = (whiteBar.GetComponent<Collider2D>().bounds.size.x - ebar.GetComponent<Collider2D>().bounds.size.x) * 0.5f;
        float randomXPos = whiteBar.position.x - UnityEngine.Random.Range(-maxOffset, maxOffset);
        Vector3 newPos = new Vector3(randomXPos, whiteBar.position.y, whiteBar.position.z);
        ebar.transform.position = newPos;
        // Parenting makes the enemy bar move and wrap together with its white bar.
        ebar.transform.SetParent(whiteBar);
    }

    void SetupEnemyBar()
    {
        int gameScore = GameController.Instance.GameScore;
        float minBarSize = 0.1f;

        float maxBarSize = 0.1f;

        // Below a score of 2, no enemy bars are created.
        if (gameScore >= 2)
        {
            // A score of 60 gives 0.3, so sizes range from 0.2 to 0.3 of the bar's x scale. Scores
            // up to 40 use 0.1–0.2, and scores above 160 are capped at 0.7–0.8.
            float barMaxPercent = gameScore * 0.005f;
            float barMinPercent = barMaxPercent - 0.1f;

            if (barMaxPercent > 0.2f && barMaxPercent <= 0.8f)
            {
                minBarSize = transform.localScale.x * barMinPercent;
                maxBarSize = transform.localScale.x * barMaxPercent;
            }
            else if (barMaxPercent > 0.8f)
            {
                minBarSize = transform.localScale.x * 0.7f;
                maxBarSize = transform.localScale.x * 0.8f;
            }
            else
            {
                minBarSize = transform.localScale.x * 0.1f;
                maxBarSize = transform.localScale.x * 0.2f;
            }

            //Create enemy bar
            float barSize = UnityEngine.Random.Range(minBarSize, maxBarSize);

            // Both copies get the same size so they look identical while wrapping.
            CreateEnemyBar(transform, barSize, false);
            CreateEnemyBar(duplicateBar, barSize, true);
        }
    }
}
