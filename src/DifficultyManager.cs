using UnityEngine;

public class DifficultyManager : MonoBehaviour {
    public static DifficultyManager Instance;

    public int ChoosedPlanetNum;

    // Planet 0 is always open; planet i once the best on planet i - 1 reaches its scoreToOpen.
    public bool[] UnlockedPlanets {
        get {
            var planets = GUIManager.Instance.PlanetButtons;
            var unlocked = new bool[planets.Length];
            for(int i = 0; i < planets.Length; i++)
                unlocked[i] = i == 0 || ScoreManager.GetBestScore(i - 1) >= planets[i].scoreToOpen;
            return unlocked;
        }
    }

    private void Awake() {
        Instance = this;
    }
}
