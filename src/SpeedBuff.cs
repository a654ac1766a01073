/*
 * Adds speedModify to the entity's MoveSpeed in Start and subtracts it on destroy. A non-negative
 * time counts down and removes the component at zero, while a negative time keeps it until
 * destroyed elsewhere.
 */
using UnityEngine;

public class SpeedBuff : MonoBehaviour
{
    public float speedModify;

    public float time = -1;

    public Entity entity;
    // Start is called before the first frame update
    void Start()
    {
        if (entity)
        {
            entity.MoveSpeed += speedModify;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (time >= 0)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                Destroy(this);
            }
        }
    }

    private void OnDestroy()
    {
        if (entity)
        {
            entity.MoveSpeed -= speedModify;
        }
    }

    /// <summary>
    /// Call before Start runs so that the added and subtracted amounts are the same.
    /// </summary>
    public void SetData(Entity entity, float speedModify, float time)
    {
        this.entity = entity;
        this.speedModify = speedModify;
        this.time = time;
    }
}
