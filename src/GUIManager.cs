/*
 * Drives the game's menus, death screen and camera moves by reacting to game events and UI button
 * presses, using DOTween animations. Start subscribes the handlers to EventManager, sets planet
 * buttons from DifficultyManager and ScoreManager, and scales the main menu in from zero. Button
 * methods raise events, and the handlers run timed sequences that move the camera, fade
 * Time.timeScale and pop UI elements. Nearly every tween is set to unscaled time because Awake
 * stops time, so animations must run while the game is frozen. The startFlag and shopFlag fields
 * block repeated presses until the running sequence ends.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using TMPro;

public class GUIManager : MonoBehaviour {
    /// <summary>
    /// TextMeshPro rich text template; SetText puts the numeric argument in place of {0} at 75%
    /// size.
    /// </summary>
    private const string BEST_TEXT = "Best\n<size=75%>{0}</size>";
    private const string SCORE_TO_OPEN_TEXT = "<size=75%>Rich</size>\n<size=125%>{0}</size>\n<size=75%>On previous</size>";
    public static GUIManager Instance;

    public TMP_Text BestInMenu;
    public TMP_Text CurInMenu;
    public Text CurrentScore, Crystals;
    public CanvasGroup DeathScreen, StartScreen;

    /// <summary>
    /// Static and true from the start, set false when a camera sequence finishes and true again on
    /// death.
    /// </summary>
    public static bool isCameraBusy = true;
    private bool startFlag = true;
    private bool shopFlag = true;
    private Transform mainCam;

    [Header("Death Screen"), Space]

    public RectTransform SecChanceBtn;
    public RectTransform RestartBtn, HomeBtn;

    public PlanetInterface[] PlanetButtons;
    public Image[] Planets;
    public Image BGButton;
    public Transform SkinPreview;
    public TMP_Text[] ShareBest;
    public Camera PreviewCam;

    public Transform[] MainMenuElements;
    public Transform[] ShopElements;
    public Transform[] DeathScreenElements;

    [Serializable]
    public struct PlanetInterface {
        public Button btn;
        public GameObject blocker;
        public Transform InfoBubble, BestBubble;
        public TMP_Text BestText, ScoreToOpenText;
        public int scoreToOpen;
        public bool isUnlocked;
    }

    private void Awake() {
        Instance = Instance ?? this;
        mainCam = Camera.main.transform;
        // The game starts frozen behind the menu, and OnGameStart or OnRestart tweens timeScale
        // back to 1.
        Time.timeScale = 0;
    }

    private void Start() {
        CurrentScore.enabled = false;

        EventManager.OnGameStart += OnGameStart;
        EventManager.OnGameOver += OnGameOver;
        EventManager.OnDeath += OnDeath;
        EventManager.OnRestart += OnRestart;
        EventManager.OnSecondChance += OnRestart;

        RefreshPlanetButtons();
        SetStartValues();
        ShowMenu(MainMenuElements, true);
    }

    /// <summary>
    /// Scales each element to 1 or 0, with element i starting at delay * i. For example, four
    /// elements at 0.05 start at 0, 0.05, 0.1 and 0.15 s, and the last ends at 0.65 s. Only the
    /// last tween's completion sets shopFlag back to true and, if asked, hides the skin preview.
    /// </summary>
    private void ShowMenu(Transform[] objects, bool show, float delay = 0.05f, bool hidePreview = false) {
        var CurSeq = DOTween.Sequence().SetUpdate(true);

        for(int i = 0; i < objects.Length; i++) {
            if(i != objects.Length - 1)
                CurSeq.Insert(delay * i, objects[i].DOScale(show ? 1 : 0, 0.5f).SetEase(show ? Ease.OutBack : Ease.InBack));
            else
                CurSeq.Insert(delay * i, objects[i].DOScale(show ? 1 : 0, 0.5f).SetEase(show ? Ease.OutBack : Ease.InBack).OnComplete(() => {
                    shopFlag = true;
                    if(hidePreview)
                        ShowPreview(false);
                }));
        }
    }

    private void ShowPreview(bool show) {
        PreviewCam.gameObject.SetActive(show);
        SkinPreview.gameObject.SetActive(show);
    }

    public void PopElement(bool show, float time = 0.8f, params Transform[] objects) {
        foreach(var curObj in objects)
            curObj.DOScale((show ? 1 : 0), time).SetUpdate(true).SetEase(show ? Ease.OutBack : Ease.InBack);
    }

    private void SetStartValues() {
        for(int i = 0; i < PlanetButtons.Length; i++) {
            if(PlanetButtons[i].ScoreToOpenText != null) {
                PlanetButtons[i].ScoreToOpenText.SetText(SCORE_TO_OPEN_TEXT, PlanetButtons[i].scoreToOpen);
            }
        }

        // Menus start at scale zero so that ShowMenu's OutBack scale-up grows them from nothing.
        foreach(var obj in MainMenuElements)
            obj.localScale = Vector2.zero;

        foreach(var obj in ShopElements)
            obj.localScale = Vector2.zero;
    }

    public void RefreshPlanetButtons() {
        for(int i = 0; i < PlanetButtons.Length; i++) {
            PlanetInterface curPlanet = PlanetButtons[i];
            curPlanet.isUnlocked = DifficultyManager.Instance.UnlockedPlanets[i];
            // ShareBest must have at least as many entries as PlanetButtons, because the same
            // index is used in both.
            RefreshMenuScores(i);

            // The blocker is shown exactly when the planet is not unlocked in DifficultyManager.
            if(DifficultyManager.Instance.UnlockedPlanets[i])
                curPlanet.blocker.SetActive(false);
            else
                curPlanet.blocker.SetActive(true);
        }
    }

    private void RefreshMenuScores(int num) {
        PlanetButtons[num].BestText.SetText(BEST_TEXT, ScoreManager.GetBestScore(num));
        ShareBest[num].SetText(BEST_TEXT, ScoreManager.GetBestScore(num));
    }

    private void OnSecondChance() {
        ShowDeathMenu(false);
    }

    public void ChangeCrystals(string text) {
        Crystals.text = text;
    }

    private void OnRestart() {
        // Kills tweens on this component's own transform before the restart sequence starts.
        transform.DOKill();
        ShowDeathMenu(false);

        var CurSeq = DOTween.Sequence().SetUpdate(true);
        CurSeq.Append(mainCam.DOLocalMoveZ(0, 2).SetEase(Ease.OutBack));
        // Runs alongside the 2 s camera return, restoring timeScale to 1 within the first second
        // with an OutCubic ease.
        CurSeq.Join(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, 1).SetUpdate(true).SetEase(Ease.OutCubic));

        // Prepended, so the camera is released as soon as the sequence starts, not after the move.
        CurSeq.PrependCallback(() => {
            isCameraBusy = false;
        });
    }

    private void OnDeath() {
        DeathScreen.interactable = true;
        isCameraBusy = true;
        var CurSeq = DOTween.Sequence().SetUpdate(true);

        ShowDeathMenu(true);

        // Pulls the camera back to z = -8 over 1 s while timeScale falls to 0 in 0.5 s, freezing
        // play behind the death screen.
        CurSeq.Append(mainCam.DOLocalMoveZ(-8, 1));
        CurSeq.Join( DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0, 0.5f));
    }

    private void OnGameOver() {
        ShowPreview(true);
        CurrentScore.enabled = false;
        RefreshMenuScores(DifficultyManager.Instance.ChoosedPlanetNum);

        var CurSeq = DOTween.Sequence().SetUpdate(true);

        // Timeline: pull back to z = -15 over 0.5 s, then move to z = -10 and x = 1 with a 90° yaw
        // over the next 0.5 s. The death screen hides at 0.2 s, and the main menu and preview pop
        // in at 1.0 s.
        CurSeq.Append(mainCam.DOLocalMoveZ(-15, 0.5f)).SetEase(Ease.Linear);
        CurSeq.Append(mainCam.DOLocalMoveZ(-10, 0.5f));
        CurSeq.Join(mainCam.DOLocalMoveX(1, 0.5f));
        CurSeq.Join(mainCam.DOLocalRotate(Vector3.up * 90f, 0.5f));
        CurSeq.InsertCallback(0.2f, () => {
            ShowDeathMenu(false);
        });
        CurSeq.AppendCallback(() => {
            ShowMenu(MainMenuElements, true);
            PopElement(true, 0.8f, SkinPreview);
        });
    }

    private void OnGameStart() {
        CurrentScore.enabled = true;

        var CurSeq = DOTween.Sequence().SetUpdate(true);

        // Hides both menus and the preview at once, then waits 0.8 s for their scale-out to play
        // before the camera moves.
        CurSeq.AppendCallback(() => {
            ShowMenu(MainMenuElements, false, 0.05f, true);
            ShowMenu(ShopElements, false);
            PopElement(false, 0.8f, SkinPreview);
        });
        CurSeq.AppendInterval(0.8f);
        CurSeq.Append(mainCam.DOLocalMoveX(0, 0.5f));
        CurSeq.Join(mainCam.DOLocalMoveZ(-15, 0.5f));
        CurSeq.Join(mainCam.DOLocalRotate(Vector3.zero, 0.5f));
        CurSeq.Append(mainCam.DOLocalMoveZ(0, 1));
        // Fires at 2.3 s (0.8 + 0.5 + 1). Only here does StartButton become usable again, and
        // timeScale then reaches 1 at 3.3 s.
        CurSeq.AppendCallback(() => {
            isCameraBusy = false;
            startFlag = true;
        });
        CurSeq.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, 1).SetEase(Ease.OutCubic));
    }

    private void ShowDeathMenu(bool show) {
        if(show)
            DeathScreenElements[0].gameObject.SetActive(GameManager.Instance.CanUseSecondChance);

        PopElement(show, 0.3f, DeathScreenElements);
    }

    private void Update() {
        // Rewritten every frame from ScoreManager, even while the label is disabled.
        CurrentScore.text = ScoreManager.CurrentScore.ToString();
    }

    /// <summary>
    /// Stores the choice in DifficultyManager, grows the chosen planet's best-score bubble and
    /// shrinks all the others.
    /// </summary>
    public void ChoosePlanet(int num) {
        DifficultyManager.Instance.ChoosedPlanetNum = num;
        for(int i = 0; i < PlanetButtons.Length; i++) {
            if(i != num)
                PlanetButtons[i].BestBubble.DOScale(0, 0.3f).SetUpdate(true);
            else
                PlanetButtons[i].BestBubble.DOScale(1, 0.3f).SetUpdate(true);
        }
    }

    /// <summary>
    /// Skips planets without an info bubble. BGButton is enabled only for an index above 0.
    /// </summary>
    public void ChoosePlanetBlocker(int num) {
        for(int i = 0; i < PlanetButtons.Length; i++) {
            if(PlanetButtons[i].InfoBubble == null)
                continue;

            if(i != num)
                PlanetButtons[i].InfoBubble.DOScale(0, 0.3f).SetUpdate(true);
            else
                PlanetButtons[i].InfoBubble.DOScale(1, 0.3f).SetUpdate(true);
        }
        if(num > 0)
            BGButton.enabled = true;
        else
            BGButton.enabled = false;
    }

    /// <summary>
    /// Fades a CanvasGroup with unscaled time, so it works at timeScale 0. Input is switched on or
    /// off before the fade. With time = 0.5, t grows by 2 × frame time and ends after about 0.5 s,
    /// and Lerp clamps any overshoot past 1. A time of 0 sets alpha at once and avoids the
    /// division.
    /// </summary>
    private IEnumerator ShowCG(CanvasGroup CG, bool dir, float time) {
        float startAlpha = dir ? 0 : 1;
        float targetAlpha = dir ? 1 : 0;
        CG.interactable = dir;
        CG.blocksRaycasts = dir;
        if(time == 0) {
            CG.alpha = targetAlpha;
            yield break;
        }

        float t = 0f;
        while(t < 1) {
            t += Time.unscaledDeltaTime * (1 / time);
            CG.alpha = Mathf.Lerp(startAlpha, targetAlpha, t);
            yield return new WaitForEndOfFrame();
        }
    }

    private void ShowCanvasGroup(bool show = true, float time = 0f, params CanvasGroup[] group) {
        foreach(CanvasGroup curCG in group)
            StartCoroutine(ShowCG(curCG, show, time));
    }

    public void StartButton() {
        if(!startFlag)
            return;

        // Hides the preview after 0.64 s per main-menu element, for example 3.2 s with five
        // elements.
        DOTween.Sequence().SetUpdate(true).InsertCallback(0.8f * MainMenuElements.Length * 0.8f, () => {
            ShowPreview(false);
        });

        EventManager.GameStart();
        // Cleared after raising the event, so further presses are ignored until OnGameStart's
        // sequence sets the flag back.
        startFlag = false;
    }

    public void HomeButton() {
        EventManager.GameOver();
        // Stops the death screen taking input while the transition plays, and OnDeath turns it on
        // again.
        DeathScreen.interactable = false;
    }

    public void RestartButton() {
        EventManager.Restart();
        DeathScreen.interactable = false;
    }

    public void SecondChanceButton() {
        EventManager.SecondChance();
        DeathScreen.interactable = false;
    }

    public void GarageButton(bool back) {
        // Ignores presses while a menu swap is still animating, and ShowMenu's final completion
        // reopens it.
        if(!shopFlag)
            return;

        shopFlag = false;

        var CurSeq = DOTween.Sequence().SetUpdate(true);

        // Opening the garage hides the main menu at once and shows the shop at 1 s. Going back
        // hides the shop and shows the main menu at 0.8 s.
        if(!back) {
            CurSeq.AppendCallback(() => {
                ShowMenu(MainMenuElements, back);
            });
            CurSeq.InsertCallback(1f, () => {
                ShowMenu(ShopElements, !back);
            });
            ShopManager.Instance.UpdateSelectButton();
        }
        else {
            CurSeq.AppendCallback(() => {
                ShowMenu(ShopElements, !back);
            });
            CurSeq.InsertCallback(0.8f, () => {
                ShowMenu(MainMenuElements, back);
            });
            ShopManager.Instance.BackButton();
        }
    }

    public void RateButton() {
        // Opens the game's store page through Application.OpenURL.
        Application.OpenURL("market://details?id=com.example.spacegame");
    }
}
