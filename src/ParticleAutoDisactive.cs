using UnityEngine;

/// <summary>
/// Deactivates instead of destroying, so the object can be reused. Start runs only once, so the
/// cached system is kept across reactivation.
/// </summary>
public class ParticleAutoDisactive : MonoBehaviour {
    private ParticleSystem _particleSystem;

    // Use this for initialization
    void Start () {
        _particleSystem = GetComponent<ParticleSystem>();
    }
    
    // Update is called once per frame
    void Update () {
        if (_particleSystem.isStopped) {
            gameObject.SetActive(false);
        }
    }
}
