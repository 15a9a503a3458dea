/*
 * Keeps the skin preview in line with the skin saved under "Skin", which is 0 when none is saved.
 * BackButton shows only the saved skin, and UpdateSelectButton enables selecting only while
 * another skin is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour {
    private const string SKIN_KEY = "Skin";
    public static ShopManager Instance;

    // The skins in the preview; the one shown is active.
    public GameObject[] Skins;
    public Button SelectButton;

    private void Awake() {
        Instance = this;
    }

    public void UpdateSelectButton() {
        int shown = Array.FindIndex(Skins, skin => skin.activeSelf);
        SelectButton.interactable = shown != PlayerPrefs.GetInt(SKIN_KEY);
    }

    public void BackButton() {
        for(int i = 0; i < Skins.Length; i++)
            Skins[i].SetActive(i == PlayerPrefs.GetInt(SKIN_KEY));
    }
}
