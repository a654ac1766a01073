using UnityEngine;

public class AnimaCup : MonoBehaviour
{
    public GameObject  img_bg;
    // Use this for initialization
    public void BgStart() {
        // Shows the background. Nothing in this class hides it again.
        img_bg.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
