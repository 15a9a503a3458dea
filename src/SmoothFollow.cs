/*
 * Each physics step, moves the camera toward the target-rotated offset and turns it to face the
 * world origin. Start, restart and second-chance events enable it and target the player, death
 * disables it, and game over clears the target.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	
	public Transform target;
	public Vector3 offset;
	
	public float smoothness = 1f;
	public float rotationSmoothness = 0.1f; 
	Vector3 velocity = Vector3.zero;

	void Awake() 
	{
	    EventManager.OnGameStart += OnGameStart;
	    EventManager.OnRestart += OnGameStart;
        EventManager.OnSecondChance += OnGameStart;
        EventManager.OnGameOver += OnGameOver;
	    EventManager.OnDeath += OnDeath;
	}
    
    public static void RefreshCam() {
    }

	void OnDeath() {
		enabled = false;
	}

	void OnGameOver() {
		target = null;
	}

	void OnGameStart()
	{
		enabled = true;
		target = GameManager.Instance.Player;
	}
	
	void FixedUpdate()
	{
		if (target == null || GUIManager.isCameraBusy) return;
		
	    // The offset is only rotated, not moved to the target's position, so the goal point is
	    // measured from the world origin.
	    Vector3 dir = target.TransformDirection(offset);
	    transform.position = Vector3.SmoothDamp(transform.position, dir, ref velocity, smoothness);
	    
	    Quaternion lookat = Quaternion.LookRotation((-transform.position.normalized), target.forward);
	    transform.rotation = Quaternion.Slerp(transform.rotation, lookat, Time.deltaTime * rotationSmoothness);
	}
}
