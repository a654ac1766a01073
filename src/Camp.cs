/*
 * Component whose only data is a public integer id.
 */
using UnityEngine;

public class Camp : MonoBehaviour
{
    public int id;
}
