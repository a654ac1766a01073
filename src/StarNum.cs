using UnityEngine;
using UnityEngine.UI;

public class StarNum : MonoBehaviour
{
    public Text num;
    public string startNum;

    // Use this for initialization
    void Start()
    {
        // Resets the shown count to 0, overwriting any value set in the Inspector.
        startNum = "0";
        num.text = startNum;
    }
    public void SetStarNum(string starCount)
    {
        num.text = starCount;
    }
    // Update is called once per frame
    void Update()
    {
    }
}
