/*
 * Random roaming for a NavMeshAgent: when within 2 units of its current goal, it picks a random
 * point in the x–z bounds. It moves only to the spot where a nav mesh raycast toward that point is
 * stopped.
 */
using UnityEngine;
using UnityEngine.AI;

public class Wander : MonoBehaviour
{
    public float speed = 5.0f;
    public float xmin;
    public float zmin;
    public float xmax = 1000;
    public float zmax = 1000;

    private NavMeshAgent navMeshAgent;


    // Use this for initialization
    void Start ()
    {
        navMeshAgent = this.GetComponent<NavMeshAgent>();
    }
	
	// Update is called once per frame
	void Update ()
    {
	    // Runs every frame while the agent is near its goal, trying a new point until one is
	    // accepted.
	    if (navMeshAgent.remainingDistance <2)
        {
            // Bounds are inclusive on both ends, and y is fixed at 0.
            var pos = new Vector3(Random.Range(xmin, xmax),0, Random.Range(zmin,zmax));
            NavMeshHit hit;
            // NavMeshAgent.Raycast returns true only when the straight path is blocked. The
            // destination then becomes that blocking point, and an open path sets nothing this
            // frame.
            if (navMeshAgent.Raycast(pos,out hit))
            {
                navMeshAgent.SetDestination(hit.position);
            }
        }
    }

}
