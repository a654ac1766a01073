/*
 * Forwards a start request to the GameManager component on the assigned object.
 */
using UnityEngine;

public class GameStart : MonoBehaviour
{
    public GameObject GameManager;
	// Use this for initialization
	void Start () {
	
	}
    public void StartGame()
    {
         GameManager.GetComponent<GameManager>().GameStart();

    }
}
