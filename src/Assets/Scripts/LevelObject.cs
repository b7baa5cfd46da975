using System.Collections.Generic;
using UnityEngine;

public class LevelObject : MonoBehaviour {
    #region Properties
	public bool HasLightmaps = true;
	public bool IncludeInAmbientOcclusion = true;
	public bool IsMovable = false;
	public bool IsWalkable = true;
	public bool AutoApplyMaterial = true;
	public bool AutoRemoveInternalFaces = true;
	public Vector2 SubTextureIndexTop = new Vector3( 1.0f, 1.0f );
	public Vector2 SubTextureIndexSides = new Vector3( 1.0f, 1.0f );
	public bool AllowWalkThrough = false;
	public bool IsSlope = false;
	public bool IsExit = false;
	public bool IsConveyor = false;
	public bool ForceRemoveInternalFaces = false;
	public bool OverrideInteralFaceRemoval = false;
	public bool TopFlipU = false;
	public bool TopFlipV = false;
	public bool SideFlipU = false;
	public bool SideFlipV = false;
	#endregion

	// Stored reference to the original mesh
	public Mesh OriginalMesh;

	private Vector3 ExitDir = new Vector3(0.0f, 1.0f, 0.0f);
	/// <summary>
	/// Just over half a unit, so a ray from a block's centre reaches an adjacent block.
	/// </summary>
	private const float kInternalFaceDistCheck = 0.51f;

	// Use this for initialization
	void Awake ()
	{
		// The exit direction points toward the first child; without one it stays up.
		if (IsExit && transform.childCount > 0) {
			Transform exitDirChild = transform.GetChild(0);

			ExitDir = exitDirChild.position - transform.position;
			ExitDir.Normalize();
		}
	}

	void OnLevelWasLoaded (int level)
	{
		ApplyTexture ();
	}

	public bool IsOnExit(Vector3 playerPos) {
		if (IsExit) {
			// Check the direction
			Vector3 levelDir = playerPos - transform.position;
			levelDir.Normalize();

			// A player counts as on the exit within 10 degrees of ExitDir.
			float levelAngle = Mathf.Abs(Vector3.Angle(levelDir, ExitDir));
			if (levelAngle < 10.0f) {
				return true;
			}
		}
		return false;
	}

	public void RemoveInternalFaces ()
	{
		if (ForceRemoveInternalFaces == false && AutoRemoveInternalFaces == false) {
			return;
		}

		if (GetComponent<MeshFilter> () != null) {
			// Check to see if theres faces which are on edges of other blocks
			// if so we prepare to cull them
			Mesh mesh = GetComponent<MeshFilter> ().sharedMesh;
			int layerMask = 1 << LayerMask.NameToLayer ("Walkable");

			// Only do this if the sizes differ from original mesh
			if (mesh != OriginalMesh) {
				Vector3[] normals = mesh.normals;
				int[] triangles = mesh.GetTriangles (0);
				List<int> newTriangles = new List<int> ();

				// Make sure we get the center of the collider instead of the block
				Vector3 startPos = transform.position;

				BoxCollider boxColl = GetComponent<BoxCollider> ();
				if (boxColl) {
					startPos = transform.TransformPoint (boxColl.center);
				}

				// Each triangle is tested with its first vertex's normal only.
				for (int idx = 0; idx < triangles.Length; idx += 3) {
					int normIdx = triangles [idx];
					Vector3 norm = normals [normIdx];

					// make sure we convert the normal direction to the world space
					norm = transform.TransformDirection (norm);

					bool keepTriangle = true;

					if (OverrideInteralFaceRemoval) {
						// Leave as is
					} else {
						RaycastHit hitInfo;
						if (Physics.Raycast (startPos, norm, out hitInfo, kInternalFaceDistCheck, layerMask)) {
							GameObject hitObj = hitInfo.transform.gameObject;
							if (hitObj != null) {
								LevelObject levelObj = hitObj.GetComponent<LevelObject> ();
								if (levelObj != null) {
									// Forced removal culls against any LevelObject. Otherwise a
									// face is culled against a non-slope with OriginalMesh set,
									// but kept when movability differs.
									if (ForceRemoveInternalFaces) {
										keepTriangle = false;
									} else {
										if (levelObj.OriginalMesh != null && levelObj.IsSlope == false) {
											keepTriangle = false;
										}
										if (IsMovable != levelObj.IsMovable) {
											keepTriangle = true;
										}
									}
								}
							}
						}
					}

					if (keepTriangle) {
						newTriangles.Add (triangles [idx]);
						newTriangles.Add (triangles [idx + 1]);
						newTriangles.Add (triangles [idx + 2]);
					}
				}

				// Rewrites submesh 0 of the shared mesh, so every user of this mesh sees the
				// change.
				mesh.SetTriangles (newTriangles.ToArray (), 0);
			}
		}
	}

	public void ApplyTexture ()
	{
	}
}
