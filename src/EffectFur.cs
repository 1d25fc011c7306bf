/*
 * Each frame, Update watches clothingReference for a change in its length or in the name held by
 * any slot. On a change it merges the clothing pieces into one skinned mesh on a new sibling
 * object. It then rebuilds the body mesh without the triangles that any piece's subtract map marks
 * as covered, and rebuilds the fur. The fur is a second sibling skinned mesh made of shellsAmount
 * copies of the current body mesh, so it follows the trimmed body. ClothingUpdate fills
 * cutVertexCharacter, which IndiceRemoveTriangles reads, and backupTriangles lets every trim start
 * from the full triangle list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectFur : MonoBehaviour {
	// Assigned by user
	public Material shellsMaterial;
	/// <summary>
	/// Sampled at each body vertex's UV by FurUpdate: red and blue go into the fur vertex colors,
	/// and blue equal to 0 removes the triangle from the fur.
	/// </summary>
	public Texture2D vertexMap;
	/// <summary>
	/// One material for the whole merged clothing mesh; without it only a log line is written.
	/// </summary>
	public Material clothingAtlasMaterial;
	/// <summary>
	/// Each non-null slot should be a root object with exactly one child holding a
	/// SkinnedMeshRenderer with a mesh; an EffectCloth with indicesSubtractMap on the root is
	/// optional.
	/// </summary>
	public GameObject[] clothingReference;

	// Reference to monitor arrays
	private string[] clothingElementsLast;

	// Backups
	private int[] backupTriangles;

	// Body mesh built last, destroyed when the next one replaces it
	private Mesh bodyMesh;

	// Clothing vertexes references
	private bool[] cutVertexCharacter;
	private bool[] cutVertexFur;

	// Monitor clothing array
	private int clothingReferenceLengthLast;

	// Clothing objects
	private GameObject clothChild;
	private SkinnedMeshRenderer clothChildSkinnedMesh;

	// Init check
	private bool isInitDone;

	// Monitor for fur
	public bool isFurActive = true;
	/// <summary>
	/// A byte, so 0 to 255 shells; 0 leaves the fur object without a mesh.
	/// </summary>
	public byte shellsAmount=5;

	// Bank for meshes
	private CombineInstance[] bankMesh;

	// Checks if mesh fur is finished
	private bool isMeshInit;

	// Fur object
	private GameObject furChild;
	/// <summary>
	/// The combined fur mesh, kept so the next FurUpdate can destroy it and so the shell trimming
	/// can edit it.
	/// </summary>
	private Mesh furMesh;

	/// <summary>
	/// A slot swapped for another object with the same name is not seen as a change.
	/// </summary>
	private void ClothingCheck() {
		if(clothingReference.Length != clothingReferenceLengthLast) {
			// Set new reference length
			clothingReferenceLengthLast = clothingReference.Length;

			// Update clothing array
			ClothingElementsLast();

			// Update
			ClothingUpdate();
		}

		// The length check above runs first, so clothingElementsLast has the same length as
		// clothingReference before it is indexed here.
		for(int i=0; i<clothingReference.Length; i++) {
			if((clothingReference[i]!=null && clothingReference[i].name!=clothingElementsLast[i]) || (clothingReference[i]==null && clothingElementsLast[i]!=null)) {
				// Update clothing array
				ClothingElementsLast();

				// Update
				ClothingUpdate();
				// One rebuild covers every changed slot, so scanning stops at the first one.
				break;
			}
		}
	}

	/// <summary>
	/// Null slots stay null here, so a slot that later becomes null differs from a stored name and
	/// triggers a rebuild.
	/// </summary>
	private void ClothingElementsLast() {
		// Add all clothing in list to string array
		clothingElementsLast = new string[clothingReference.Length];
		for(int i=0; i<clothingReference.Length; i++) {
			if(clothingReference[i]) {
				clothingElementsLast[i] = clothingReference[i].name;
			}
		}
	}

	/// <summary>
	/// Does nothing when the array is null, which is the state before any clothing object has been
	/// created.
	/// </summary>
	private void PopulateCutArray(bool[] array, bool value) {
		if(array != null) {
			for(int i=0; i<array.Length; i++) {
				array[i] = value;
			}
		}
	}

	/// <summary>
	/// Builds a fresh mesh from the current vertex data plus backupTriangles, so each trim starts
	/// from the full triangle list and cuts from earlier clothing do not add up.
	/// </summary>
	private void IndiceOptimizeCharacter() {
		// Create mesh
		Mesh mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
		Mesh trimmedMesh = new Mesh();
		trimmedMesh.vertices = mesh.vertices;
		trimmedMesh.triangles = backupTriangles;
		trimmedMesh.uv = mesh.uv;
		trimmedMesh.normals = mesh.normals;
		trimmedMesh.bindposes = mesh.bindposes;
		trimmedMesh.boneWeights = mesh.boneWeights;
		trimmedMesh.name = "body";

		// Remove triangles
		trimmedMesh.triangles = IndiceRemoveTriangles(trimmedMesh.triangles);

		// Update                                			
		GetComponent<SkinnedMeshRenderer>().sharedMesh = trimmedMesh;
		GetComponent<SkinnedMeshRenderer>().quality = SkinQuality.Bone4;
		// Releases only the previous mesh built here; the mesh the body started with is never
		// stored in bodyMesh.
		Destroy(bodyMesh);
		bodyMesh = trimmedMesh;
	}		

	/// <summary>
	/// Drops every triangle with at least one cut vertex. Example: [0,1,2, 2,3,4] with vertex 3 cut
	/// gives [0,1,2]. Walking from the last triangle down keeps the positions of unvisited
	/// triangles valid after RemoveRange.
	/// </summary>
	private int[] IndiceRemoveTriangles(int[] triangles) {
		// Nothing to cut when no clothing has been applied yet
		if(cutVertexCharacter == null) {
			return triangles;
		}

		List<int> list = new List<int>(triangles);

		// Reverse mechanism to avoid offset errors
		int n = list.Count/3;
		for (int i = (n-1); i >= 0; --i) {
			bool b0 = cutVertexCharacter[list[i*3]];
			bool b1 = cutVertexCharacter[list[i*3+1]];
			bool b2 = cutVertexCharacter[list[i*3+2]];
			if(b0 || b1 || b2) {
				list.RemoveRange(i*3, 3);
			}
		}            
		return list.ToArray();
	}

	private void ClothingUpdate() {
		// Destroy current
		if(clothChild) {
			// The code-built mesh is destroyed on its own, because destroying the GameObject below
			// leaves a mesh created in code alive.
			Destroy(clothChildSkinnedMesh.sharedMesh);
		}
		Destroy(clothChild);

		// Flag
		bool isClothing = false;

		// Clear bank
		bankMesh = new CombineInstance[clothingReference.Length];

		// SubstractMask
		PopulateCutArray(cutVertexCharacter, false);

		//
		// Backup
		//	
		if(!isInitDone) {
			isInitDone = true;
			// Taken once, before IndiceOptimizeCharacter has ever replaced the mesh, so it holds
			// the untrimmed triangles.
			backupTriangles = GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles;
		}

		//
		// Loop through clothing objects
		//
		if(clothingReference.Length > 0) {
			// Create pieces
			int pieces = 0;

			// Bones reference as dictionary
	        Dictionary<string, int> bonesDict = new Dictionary<string, int>();
	        Transform[] transformArray = GetComponent<SkinnedMeshRenderer>().bones;
	        for (int i=0; i<transformArray.Length; i++) {
	            // Bone names must be unique; Dictionary.Add throws on a duplicate.
	            bonesDict.Add(transformArray[i].name, i);
	        }

			GameObject target;
			for(int i=0; i<clothingReference.Length; i++) {				
				// Return if no object is assigned
				if(!clothingReference[i]) {
					// Null slots get no bankMesh entry; pieces counts only the entries filled.
					continue;
				}
				target = clothingReference[i];

				//
				// Create clothing child object
				//					
				if(!isClothing) {
					// Created only at the first non-null slot; when every slot is null there is no
					// clothing object, and the cut map stays all false, so the body is restored in
					// full.
					isClothing = true;

					clothChild = new GameObject();
					clothChild.name = "__" + name + "_clothing";
					// Placed as a sibling under the same parent, not as a child of this object.
					clothChild.transform.parent = transform.parent;
					clothChild.AddComponent<SkinnedMeshRenderer>();
					clothChild.GetComponent<Renderer>().castShadows=false;
					clothChild.GetComponent<Renderer>().receiveShadows=false;           
					clothChild.GetComponent<Renderer>().useLightProbes=false;           
					clothChildSkinnedMesh=clothChild.GetComponent<SkinnedMeshRenderer>();
					// Shares the body's bone transforms, so the clothing weights are remapped to
					// the body's bone indices below.
					clothChildSkinnedMesh.bones = GetComponent<SkinnedMeshRenderer>().bones;
					clothChildSkinnedMesh.quality = SkinQuality.Bone4;  

					// Create clothChild vertex map
					cutVertexCharacter = new bool[GetComponent<SkinnedMeshRenderer>().sharedMesh.vertexCount];	

					// Set material
					if(clothingAtlasMaterial) {
						clothChild.GetComponent<Renderer>().material=clothingAtlasMaterial;
					} else {
						Debug.Log("No clothing material found in " + name + ", clothes will be pink");
					}
				}

				//
				// UV map cutting
				//	
				Texture2D subtractMap = null;
				if(target.GetComponent<EffectCloth>() != null) {
					if(target.GetComponent<EffectCloth>().indicesSubtractMap != null) {
						// Texture encapsulated in EffectCloth script
						subtractMap = (Texture2D)target.GetComponent<EffectCloth>().indicesSubtractMap;

						// Get UV map
						Vector2[] uvmap = GetComponent<SkinnedMeshRenderer>().sharedMesh.uv;

						// Cut UV
						for(int j=0; j<cutVertexCharacter.Length; j++) {
							if(subtractMap) {
								// A body vertex whose UV samples blue exactly 0 in this piece's
								// map is marked as cut; marks from several pieces add up.
								if(subtractMap.GetPixelBilinear(uvmap[j].x, uvmap[j].y).b == 0f) {
									cutVertexCharacter[j] = true;
								}								
							}
						}						
					} else {
						Debug.Log("No Texture was found in EffectCloth-component for " + target.name + ", unable to gain optimization");
					}					
				} else {
					Debug.Log("No EffectCloth-component was found in root of " + target.name + ", unable to gain optimization. Is it really a prefab?");
				}

				//
				// Append piece
				//
				if(target.transform.childCount > 0) {
					SkinnedMeshRenderer skinRend = new SkinnedMeshRenderer();

					byte count = 0;
					Matrix4x4 zeroMatrix = GetZeroMatrix();
					for(var j=0 ; j<target.transform.childCount; j++) {
						// skinRend keeps the last qualifying child; count tells whether there was
						// exactly one.
						if(target.transform.GetChild(j).GetComponent<SkinnedMeshRenderer>() && target.transform.GetChild(j).GetComponent<SkinnedMeshRenderer>().sharedMesh) {
							skinRend = target.transform.GetChild(j).GetComponent<SkinnedMeshRenderer>();
							count+=1;
						}
					}

					// Zero or several skinned children both skip the piece.
					if(count==1) {
						// Get vertices
						Vector3[] vertices = skinRend.sharedMesh.vertices;

						// Triangles
						int[] triangles = skinRend.sharedMesh.triangles;

						// UVs
						Vector2[] uv = skinRend.sharedMesh.uv;

						// Normals
						Vector3[] normals = skinRend.sharedMesh.normals;

						// Get BoneWeights
						BoneWeight[] weights = skinRend.sharedMesh.boneWeights;

						// Bindposes
						Matrix4x4[] bindposes = GetComponent<SkinnedMeshRenderer>().sharedMesh.bindposes;

						// Map indexes of cloth bones to those of the original character model, as well as save body proportions
						for(int j=0; j<weights.Length; j++) {
							// Clothing bone indices are translated by bone name; a bone the body
							// lacks makes the dictionary lookup throw.
							string boneName0 = skinRend.bones[weights[j].boneIndex0].name;
							string boneName1 = skinRend.bones[weights[j].boneIndex1].name;
							string boneName2 = skinRend.bones[weights[j].boneIndex2].name;
							string boneName3 = skinRend.bones[weights[j].boneIndex3].name;
							weights[j].boneIndex0 = bonesDict[boneName0];
							weights[j].boneIndex1 = bonesDict[boneName1];
							weights[j].boneIndex2 = bonesDict[boneName2];
							weights[j].boneIndex3 = bonesDict[boneName3];
						}

						// Save mesh
						Mesh mesh = new Mesh();
						mesh.vertices = vertices;
						mesh.triangles = triangles;
						mesh.uv = uv;
						mesh.normals = normals;
						mesh.bindposes = bindposes;
						mesh.boneWeights = weights;
						// bankMesh has one slot per clothingReference entry but is filled from
						// index 0, so skipped slots leave empty entries at the end.
						bankMesh[pieces].mesh = mesh;
						// The identity matrix from GetZeroMatrix makes CombineMeshes keep the
						// vertices unchanged.
						bankMesh[pieces].transform = zeroMatrix;

						pieces+=1;
					} else {
						Debug.Log("To many children with skin in " + target.name + ", skipping piece");
					}	
				} else {
					Debug.Log("Clothing feature requires a/the skinned mesh to be inside a child, skipping " + target.name);
				}
			}

			//
			// Consume bank
			//
			if(pieces > 0) {
				// Add to instances
				CombineInstance[] combine = new CombineInstance[pieces];

				// Add mesh pieces to instances
				for(int i=0; i<pieces; i++) {
					// Only the filled entries are copied, so the empty trailing bank entries never
					// reach CombineMeshes.
					combine[i]=bankMesh[i];
				}

				// Clear combined mesh
				clothChildSkinnedMesh.sharedMesh = new Mesh();
				clothChildSkinnedMesh.sharedMesh.name = "clothes";

				// Combine pieces
				clothChildSkinnedMesh.sharedMesh.CombineMeshes(combine);
				for(int i=0; i<pieces; i++) {
					// The per-piece meshes are no longer needed once they have been merged.
					Destroy(combine[i].mesh);
				}

				// Check number of vertices and notify user in errors
				if(clothChildSkinnedMesh.sharedMesh.vertexCount > 65536){
					Debug.Log("<UInt16>::max() --> To many vertices in [" + clothChild.name + "], use less clothes");
				}

				// Copy bindposes
				clothChildSkinnedMesh.sharedMesh.bindposes = GetComponent<SkinnedMeshRenderer>().sharedMesh.bindposes;

				// Compress weights to avoid wrong shader binding of bones being higher than bindposes
				int bindposesLength = clothChildSkinnedMesh.sharedMesh.bindposes.Length;
				BoneWeight[] weights = clothChildSkinnedMesh.sharedMesh.boneWeights;
				for(int i = 0; i < weights.Length; i++) {			
					// Wraps each index into the bindpose range: with 40 bindposes, index 42
					// becomes 2.
					weights[i].boneIndex0 = weights[i].boneIndex0 % bindposesLength;
					weights[i].boneIndex1 = weights[i].boneIndex1 % bindposesLength;
					weights[i].boneIndex2 = weights[i].boneIndex2 % bindposesLength;
					weights[i].boneIndex3 = weights[i].boneIndex3 % bindposesLength;
				}            			
				clothChildSkinnedMesh.sharedMesh.boneWeights = weights;                 
			}
		}

		//
		// Reduce mesh in character
		//
		IndiceOptimizeCharacter();

		// Reapply fur
		FurUpdate();
	}

	/// <summary>
	/// A new root object sits at the origin with unit scale and no rotation, so its matrix is the
	/// identity.
	/// </summary>
	private Matrix4x4 GetZeroMatrix() {
		GameObject dummy = new GameObject("dummy");
		Matrix4x4 ret = dummy.transform.localToWorldMatrix;
		Destroy(dummy);
		return ret;
	}

	/// <summary>
	/// isMeshInit stops a rebuild every frame; clearing isFurActive destroys the fur and resets the
	/// flag, so turning it back on builds new fur.
	/// </summary>
	private void FurCheck() {
		// Mesh
		if(isFurActive && !isMeshInit && GetComponent<SkinnedMeshRenderer>() != null) {
			FurUpdate();
		}

		// Check if mesh is untoggled
		if(!isFurActive && furChild) {
			Destroy(furChild);
			isMeshInit = false;
		}
	}

	private void FurUpdate() {
		// Destroy previous
		Destroy(furChild);
		Destroy(furMesh);

		// Set before building, so FurCheck does not rebuild the fur when ClothingUpdate has just
		// done it.
		isMeshInit = true;

		//
		// Create child
		//
		string name = "__" + this.name + "_fur";

		furChild = new GameObject(name);
		furChild.transform.parent = transform.parent;
		furChild.AddComponent<SkinnedMeshRenderer>();
		furChild.GetComponent<Renderer>().material = shellsMaterial;
		furChild.GetComponent<SkinnedMeshRenderer>().bones = GetComponent<SkinnedMeshRenderer>().bones;
		// Shadows and light probes are turned off on the body renderer as well as on the fur.
		GetComponent<Renderer>().castShadows=false;
		GetComponent<Renderer>().receiveShadows=false;           
		GetComponent<Renderer>().useLightProbes=false; 

		furChild.GetComponent<Renderer>().castShadows=false;
		furChild.GetComponent<Renderer>().receiveShadows=false;           
		furChild.GetComponent<Renderer>().useLightProbes=false;   

		//
		// Create shellsAmount using CombineInstance
		//
		CombineInstance[] combine = new CombineInstance[shellsAmount];		
		if(shellsAmount > 0) {
			Matrix4x4 zeroMatrix = GetZeroMatrix();
			// After a clothing rebuild this is the trimmed body mesh, so covered areas get no fur.
			Mesh mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
			Vector3[] vertices = mesh.vertices;
			int vertexCount = mesh.vertexCount;
			int[] triangles = mesh.triangles;
			Vector2[] uv = mesh.uv;
			Vector3[] normals = mesh.normals;
			Color[] colors = new Color[vertexCount];
			BoneWeight[] weights = mesh.boneWeights;
			Matrix4x4[] bindposes = mesh.bindposes;

			for (int i=0; i<shellsAmount; i++) {
				Mesh shellMesh = new Mesh();
				shellMesh.vertices = vertices;
				shellMesh.triangles = triangles;
				shellMesh.uv = uv;
				shellMesh.normals = normals;

				for (int j = 0; j < vertexCount; j++) {
					Color col = Color.white;
					if(vertexMap!=null) {
						col = vertexMap.GetPixelBilinear(uv[j].x, uv[j].y);
					} else {
						// Default values
						col.r=0f; col.g=1f; col.b=0f;
					}

					// Force to always be green
					col.g=1f;

					// Calculate alpha/z-axis
					float alpha = ((i+1) * (col.g/shellsAmount));
					colors[j] = new Color(col.r,col.g,col.b,alpha);
				}

				shellMesh.colors = colors;
				shellMesh.boneWeights = weights;
				shellMesh.bindposes = bindposes;

				combine[i].mesh = shellMesh;
				combine[i].transform=zeroMatrix;
			}

			furChild.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
			furChild.GetComponent<SkinnedMeshRenderer>().sharedMesh.name = "fur";
			// With the default merge, all shells end up in a single submesh drawn with
			// shellsMaterial.
			furChild.GetComponent<SkinnedMeshRenderer>().sharedMesh.CombineMeshes(combine);  
			for (int i=0; i<shellsAmount; i++) {
				Destroy(combine[i].mesh);
			}

			// Cache mesh
			furMesh = furChild.GetComponent<SkinnedMeshRenderer>().sharedMesh;

			// Copy bindposes
			Mesh meshOut = furChild.GetComponent<SkinnedMeshRenderer>().sharedMesh;
			meshOut.bindposes = bindposes;

			// Control bindweights indexes
			BoneWeight[] bWeights = meshOut.boneWeights;
			for(int i = 0; i < bWeights.Length; i++) {
				// Same wrapping into the bindpose range as for the clothing mesh.
				bWeights[i].boneIndex0 = bWeights[i].boneIndex0 % bindposes.Length;
				bWeights[i].boneIndex1 = bWeights[i].boneIndex1 % bindposes.Length;
				bWeights[i].boneIndex2 = bWeights[i].boneIndex2 % bindposes.Length;
				bWeights[i].boneIndex3 = bWeights[i].boneIndex3 % bindposes.Length;
			}
			meshOut.boneWeights=bWeights;

			// Level of optimization
			furChild.GetComponent<SkinnedMeshRenderer>().quality = SkinQuality.Bone2;	

			// Notify user if wrong settings is detected
			if(GetComponent<SkinnedMeshRenderer>().bones.Length != bindposes.Length) {
				Debug.Log("bones vs bindposes missmatch, expose all bones.");
			}
			// Example: 15000 vertices × 5 shells = 75000, over the limit, so a log line is
			// written; the mesh is still used.
			if(vertexCount*shellsAmount>65536) {
				Debug.Log("<UInt16>::max() --> To many vertices in [" + name + "], lower shell amount.");
			}
		}

		// No shells, no fur mesh to optimize
		if(shellsAmount == 0) {
			return;
		}

		//
		// Optimize shells by map
		//
		Color[] colorsShell = furMesh.colors;
		// The indices refer to the combined mesh, and every shell carries the same blue values, so
		// a body triangle is removed from all shells at once.
		List<int> list = new List<int>(furMesh.triangles);

		// Reverse mechanism to avoid offset errors
		int n = list.Count/3;
		for (int i = (n-1); i >= 0; --i) {
			Color col0 = colorsShell[list[i*3]];
			Color col1 = colorsShell[list[i*3+1]];
			Color col2 = colorsShell[list[i*3+2]];

			// Disregard all pixels lower than 1
			if(col0.b==0f || col1.b==0f || col2.b==0f) {
				list.RemoveRange(i*3, 3);
			}
		}

		// Update
		furMesh.triangles = list.ToArray();
	}

	/// <summary>
	/// ClothingUpdate rebuilds the fur even when isFurActive is false; FurCheck, running after it,
	/// then destroys that fur in the same frame.
	/// </summary>
	void Update() {
		ClothingCheck();
		FurCheck();
	}
}
