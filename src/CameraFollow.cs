/*
 * Each physics step, while a living target is set, places the camera at the target plus an offset
 * that rises and pulls back as its follower count grows, easing rather than jumping.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public state gameState;
    public enum state
    {
        start,
        run,
    }

    [HideInInspector]
    public float[] offsetY = new float[] { 20f, 22f, 24f,26f,28f,30f};
    [HideInInspector]
    public float[] offsetZ = new float[] { -14f, -16f, -18f, -20f, -22f, -24f };

    public Entity target;
    Vector3 curOffset;
    Vector3 offset;

    void Start()
    {
        gameState = state.start;
    }
    public void gameStart()
    {
        gameState = state.run;
        Debug.Log("Yes,I do");
    }

    void FixedUpdate()
    {
        if (target && !target.IsDead)
        {
           
             int n = target.followers.Count;
           
            // Counts past the table end reuse the last entry: 8 followers give index 5, so y 30
            // and z -24.
            if (n >= offsetY.Length)
            {
                n = offsetY.Length - 1; 
            }
            offset.y = offsetY[n];
            offset.z = offsetZ[n];
            
            // Each step covers a deltaTime fraction of the remaining gap, and curOffset starts at
            // zero.
            curOffset = Vector3.Lerp(curOffset,offset, Time.deltaTime);
 

            transform.position = target.transform.position + curOffset;
        }
    }

     public   void SetTarget(Entity t)
    {
        target = t;
    }
}
