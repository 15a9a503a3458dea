/*
 * Scores a run as the whole seconds it has lasted and keeps a best score per planet in
 * PlayerPrefs. Start and restart zero the count, a second chance resumes it without zeroing, and
 * death stops it, saving only a higher score.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {
    private const string BEST_KEY = "Best";
    public static int CurrentScore;

    private float runTime;
    private bool counting;

    private void Awake() {
        EventManager.OnGameStart += OnRunStart;
        EventManager.OnRestart += OnRunStart;
        EventManager.OnSecondChance += () => counting = true;
        EventManager.OnDeath += OnDeath;
    }

    private void OnRunStart() {
        runTime = 0;
        CurrentScore = 0;
        counting = true;
    }

    private void Update() {
        // runTime keeps the fraction and only the score is truncated, so 2.99 s gives 2.
        if(counting)
            CurrentScore = (int)(runTime += Time.deltaTime);
    }

    private void OnDeath() {
        counting = false;
        int planet = DifficultyManager.Instance.ChoosedPlanetNum;
        if(CurrentScore > GetBestScore(planet)) {
            PlayerPrefs.SetInt(BEST_KEY + planet, CurrentScore);
            GUIManager.Instance.RefreshPlanetButtons();
        }
    }

    public static int GetBestScore(int planet) {
        return PlayerPrefs.GetInt(BEST_KEY + planet);
    }
}
