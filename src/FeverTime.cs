using UnityEngine;

public class FeverTime : MonoBehaviour
{
    private Animator anim;
    public GameObject sec;
    public GameObject fever_time;
    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Shows the seconds object at once, then turns on the fever banner two seconds later through
    /// Invoke by method name.
    /// </summary>
    public void FeverTimeGo() {
        sec.SetActive(true);
        Invoke("Fever", 2);
    }

    void Fever()
    {
        fever_time.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
