using UnityEngine;

/// <summary>
/// Game-over screen buttons. Each button plays the click sound if one is assigned, then leaves this
/// scene.
/// </summary>
public class GameOver : MonoBehaviour {
    public AudioSource audioSourceEffect;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
    }

    public void OnClickHome() {
        // play sound
        if (audioSourceEffect) {
            audioSourceEffect.Play();
        }

        // back to hall
        PopCrashManager.Instance.LoadScene("Hall", true);
    }

    public void OnClickAD() {
        // play sound
        if (audioSourceEffect) {
            audioSourceEffect.Play();
        }

        Debug.Log("TODO");
        PopCrashManager.Instance.LoadScene("Hall", true);
    }

    public void OnClickRetry() {
        // play sound
        if (audioSourceEffect) {
            audioSourceEffect.Play();
        }

        // Loads the next game scene in the rotation, not the scene that just ended.
        PopCrashManager.Instance.EnterGame();
    }

}
