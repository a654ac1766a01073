/*
 * Keeps a screen-space object over a world object by projecting its position plus an offset
 * through the main camera each frame. Show can start a countdown that hides it again.
 */
using UnityEngine;

public class PosByWorld : MonoBehaviour
{
    public Vector3 offset = new Vector3(0, 3, 0);
    public GameObject people;

    // Use this for initialization
    void Start()
    {
    }
    private void GetGameObjectName()
    {

    }

    float _autoHideTime = -1.0f;
    /// <summary>
    /// A positive autoHideTime starts a countdown in seconds. Zero or negative, the default, leaves
    /// it shown until Hide is called.
    /// </summary>
    public void Show(float autoHideTime = -1.0f)
    {
        _autoHideTime = autoHideTime;
        gameObject.SetActive(true);//激活物体
        if (people != null) {
            // Placed right away so the first shown frame is already in position, before Update
            // runs.
            Vector3 ppos = Camera.main.WorldToScreenPoint(people.transform.position + offset);
            transform.position = ppos;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);//隐藏物体
    }


    // Update is called once per frame
    void Update()
    {
        if (people != null) {
            Vector3 ppos = Camera.main.WorldToScreenPoint(people.transform.position + offset);
            transform.position = ppos;

            // The countdown runs only while people is set, so without a target it never hides on
            // its own.
            if (_autoHideTime > 0)
            {
                _autoHideTime -= Time.deltaTime;
                if (_autoHideTime <= 0)
                {
                    Hide();
                }
            }
        }
    }
}
