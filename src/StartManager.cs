/*
 * Loads a scene in the background with activation held back, then fills a progress bar over
 * LoadDelay seconds and activates the scene. ActivateScene sets startProgress and lastTime, which
 * Update reads to scale the bar's x axis from its starting scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartManager : MonoBehaviour
{
	public string SceneToLoad = "Main";                     /// The name of the scene to load
	public float LoadDelay = 2f;                            /// The duration (in seconds) over which to load the scene
	public float Progress;
	public Transform ProgressBar;
	Vector3 scale;
	AsyncOperation op;
	float lastTime;
	bool startProgress;

	void Start()
	{
		scale = ProgressBar.localScale;
		StartCoroutine(LoadRoutine());
	}

	IEnumerator LoadRoutine()
	{
		op = SceneManager.LoadSceneAsync(SceneToLoad);
		op.allowSceneActivation = false;

		// While activation is held back, Unity stops progress at 0.9, so this loop ends there and
		// never waits for 1.
		while (op.progress < 0.9f)
        {
			Progress = op.progress;
			yield return null;
        }

		yield return StartCoroutine(ActivateScene());
	}

	IEnumerator ActivateScene()
    {
		startProgress = true;
		lastTime = Time.time;
		yield return new WaitForSeconds(LoadDelay);
		op.allowSceneActivation = true;
	}

    private void Update()
    {
		if (startProgress)
        {
			// With LoadDelay at 2, one second after activation starts this gives 0.5.
			Progress = (Time.time - lastTime) / LoadDelay;
			scale.x = Progress;
			ProgressBar.localScale = scale;
		}
    }
}
