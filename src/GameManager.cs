/*
 * Holds the player and allows one second chance per run: game start and restart set the flag, and
 * taking a second chance clears it.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager Instance;

    public Transform Player;
    public bool CanUseSecondChance = true;

    private void Awake() {
        Instance = this;
        EventManager.OnGameStart += () => CanUseSecondChance = true;
        EventManager.OnRestart += () => CanUseSecondChance = true;
        EventManager.OnSecondChance += () => CanUseSecondChance = false;
    }
}
