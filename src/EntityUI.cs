using UnityEngine;

public class EntityUI : MonoBehaviour {
    public Transform target;
    public Vector3 offset = new Vector3(0, 1f, 0);
    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if (target!=null)
        {
            // The position goes through WorldToScreenPoint, so this transform is assumed to sit in
            // screen space. The offset lifts the anchor above the target's pivot.
            this.transform.position = Camera.main.WorldToScreenPoint(target.position + offset);        
        }
    }
}
