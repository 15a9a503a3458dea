/*
 * Relays the game's phase changes as static events: each method raises its event and does nothing
 * when no handler is subscribed, and the managers subscribe in Awake.
 */
using System;

public static class EventManager {
    public static event Action OnGameStart, OnGameOver, OnDeath, OnRestart, OnSecondChance;

    public static void GameStart() {
        OnGameStart?.Invoke();
    }

    public static void GameOver() {
        OnGameOver?.Invoke();
    }

    // The player's crash calls it.
    public static void Death() {
        OnDeath?.Invoke();
    }

    public static void Restart() {
        OnRestart?.Invoke();
    }

    public static void SecondChance() {
        OnSecondChance?.Invoke();
    }
}
