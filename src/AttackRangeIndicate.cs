using UnityEngine;

/// <summary>
/// Builds the fire-range fan on this object's MeshFilter: the centre and segments+1 points on an
/// arc of the given angle and radius about forward.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class AttackRangeIndicate : MonoBehaviour
{
    float _distance;

    public void SetMeshFan(float angle, float distance, int segments)
    {
        _distance = distance;
        Vector3[] vertices = new Vector3[segments + 2];
        int[] triangles = new int[segments * 3];
        vertices[0] = Vector3.zero;
        for (int i = 0; i <= segments; i++)
        {
            float a = -angle / 2 + angle * i / segments;
            vertices[i + 1] = Quaternion.Euler(0, a, 0) * Vector3.forward * distance;
        }
        for (int i = 0; i < segments; i++)
        {
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = i + 2;
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        GetComponent<MeshFilter>().mesh = mesh;
    }

    // Rebuilds only when the distance changed.
    public void UpdateFan(float angle, float distance, int segments)
    {
        if (distance != _distance)
            SetMeshFan(angle, distance, segments);
    }
}
