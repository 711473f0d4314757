/*
 * Draws a Mesh asset inside a uGUI canvas by feeding its triangles to the VertexHelper. Each
 * triangle index becomes its own vertex, so no vertices are shared. Vertices are centred on the
 * mesh bounds and scaled by lol, and hoi sets how many triangle indices are emitted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent (typeof (CanvasRenderer))]
public class MeshCanvasRender : Graphic {

	public Mesh mesh;
	public int hoi;

	public Vector3 Scale = Vector3.one;

	public float lol = 1;

	public Mesh UpdateScale(){
		// Works on a copy and scales each vertex about the origin. For example, Scale (2,1,1)
		// turns (1,1,0) into (2,1,0). The scaled copy is returned and the mesh field is not
		// changed.
		Mesh mymesh = Instantiate(mesh);
		Vector3[] verticies = new Vector3[mymesh.vertices.Length];
		Matrix4x4 scaler = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Scale);
		for(int i = 0; i < verticies.Length; i++){
			Vector3 vertex = mesh.vertices[i];
			vertex = scaler.MultiplyPoint3x4(vertex);
			verticies[i] = vertex;
		}
		mymesh.vertices = verticies;
		mymesh.RecalculateBounds();
		return mymesh;
	}

	protected override void OnPopulateMesh (VertexHelper vh)
	{
		vh.Clear ();

		var verticies = mesh.vertices;
		var triangles = mesh.triangles;
		var normals = mesh.normals;
		var uv = mesh.uv;

		var quadVertexIndices = new List<UIVertex> (triangles.Length);
		// A hoi above triangles.Length throws. If hoi is not a multiple of 3, the one or two
		// trailing vertices get no triangle.
		for (int i = 0; i < hoi; i++) {
			UIVertex vertex;
			vertex = new UIVertex ();
			var index = triangles [i];
			// Centring on the bounds means a vertex at (0,2,0), with bounds centre (0,1,0) and lol
			// 2, lands at (0,2,0).
			vertex.position = (verticies [index] - mesh.bounds.center) * lol;
			vertex.uv0 = uv [index];
			vertex.normal = normals [index];
			vh.AddVert (vertex);
			// Every third vertex closes a triangle of the three just added.
			if (i % 3 == 2) {
				vh.AddTriangle (i - 2, i - 1, i);
			}
		}


	}

	 
	protected override void Awake(){
		base.Awake ();
		GetComponent<CanvasRenderer> ().SetMaterial (material, null);
	}
	
}
