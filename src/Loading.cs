using UnityEngine;

/// <summary>
/// The Loading scene's script: goes on to the scene that PopCrashManager.LoadScene left in NextSceneName.
/// </summary>
public class Loading : MonoBehaviour
{
    void Start()
    {
        PopCrashManager.Instance.LoadScene(PopCrashManager.Instance.NextSceneName);
    }
}
