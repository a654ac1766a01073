using UnityEngine;

/// <summary>
/// Needs a ParticleSystem on the same object. The whole object is destroyed once the system reports
/// stopped.
/// </summary>
public class ParticleAutoDestruction : MonoBehaviour {
    private ParticleSystem _particleSystem;

    // Use this for initialization
    void Start () {
        _particleSystem = GetComponent<ParticleSystem>();
    }
    
    // Update is called once per frame
    void Update () {
        if (_particleSystem.isStopped) {
            Destroy(gameObject);
        }
    }
}
