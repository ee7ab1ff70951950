/*
 * Caches this object's PolygonCollider2D and MeshFilter in Start, also in the editor because of
 * ExecuteInEditMode. RequireComponent makes sure both lookups find a component.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class PolygonMesh2D : MonoBehaviour
{
	//
	// Protected Variables
	//
	protected PolygonCollider2D polygon;
	protected MeshFilter meshFilter;

    private int pathIndex = 0;

    public float zPosition = 0;
    
    void Start(){
		// Assign both the Polygon and MeshFilter from the object
		// this script is attached to
		polygon = gameObject.GetComponent<PolygonCollider2D>();
		meshFilter = gameObject.GetComponent<MeshFilter>();
    }
}
