/*
 * Virtual joystick driven by UI drag events: a drag start fixes the origin and shows the knob
 * there, each drag step turns the pointer's offset from that origin into Horizontal and Vertical,
 * and the drag end zeroes them. Readers poll these values each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JoySticks : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler  {
    
    public float maxRadius = 100;
    public Transform joySticks;
    private Vector2 originPosition;

    private float _horizontal;
    private float _vertical;
    private bool _working;

    public float Horizontal {
        get { return _horizontal; }
    }

    public float Vertical {
        get { return _vertical; }
    }

    /// <summary>
    /// Setting this also shows or hides the knob, so visibility always follows the working flag.
    /// </summary>
    public bool IsWorking{
        get { return _working; }
        set {
            _working = value;

            if (joySticks) joySticks.gameObject.SetActive(value);
        }
    }

    // Use this for initialization
    void Start () {
        if (joySticks) joySticks.gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        IsWorking = true;

        _horizontal = 0;
        _vertical = 0;

        // The origin is where this drag began, so every drag measures from its own start point.
        originPosition = eventData.position;

        if (joySticks) joySticks.position = originPosition;
    }

    public void OnDrag(PointerEventData eventData) {
        IsWorking = true;

        Vector2 sub = (eventData.position - originPosition);

        // The offset is capped at maxRadius but not scaled down to one. With maxRadius 100,
        // dragging 150 right and 0 up gives Horizontal 100 and Vertical 0.
        float clampMagnitude = Mathf.Clamp(Vector3.Magnitude(sub), 0, maxRadius);

        Vector2 dir = sub.normalized * clampMagnitude;

        _horizontal = dir.x;
        _vertical = dir.y;

        if (joySticks) {
            joySticks.position = originPosition + dir;
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        IsWorking = false;

        _horizontal = 0;
        _vertical = 0;
    }
}
