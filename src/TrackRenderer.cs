using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws a fading track behind the object as a ring-buffer mesh of quads, one quad per pair of
/// segments, drawn each frame with Graphics.DrawMesh.
/// </summary>
[ExecuteInEditMode]
public class TrackRenderer : MonoBehaviour {
	private struct TrackVertex {
		public Vector3 position;
		public Vector2 texcoord;
		public Color32 color;
	}

	[SerializeField]
	private Material trackMaterial;
	[SerializeField]
	private float trackWidth = 0.5f;
	[SerializeField]
	private float segmentDistance = 0.1f;

	private Queue<TrackVertex> segmentQueue = new Queue<TrackVertex>();
	private List<int> indices = new List<int>();

	private Mesh trackMesh;
	private const int MeshMaximumVertexCount = 1000;
	/// <summary>
	/// 2994 is 499 quads at 6 indices each, matching the 1000-vertex ring at 4 vertices per quad.
	/// </summary>
	private const int MeshMaximumIndexCount = 2994;
	/// <summary>
	/// Four vertices, two segments of two, make up one quad pushed to the mesh.
	/// </summary>
	private const int TrackSegmentCount = 4;
	/// <summary>
	/// The 25 vertices ahead of the write head fade from 0 to 255, so the oldest track end fades
	/// out.
	/// </summary>
	private const int FadeVertexCount = 25;
	private int currentMeshVertexTail = 0;
	private int currentMeshIndexTail = 0;
	private int meshVertexCount = 0;
	private int meshIndexCount = 0;

	private Vector3 lastPosition = Vector3.zero;
	private Vector3 lastRight = Vector3.zero;
	private float currentDistance;

	/// <summary>
	/// Builds the two edge vertices for a new segment, perpendicular to the travel direction in the
	/// XZ plane.
	/// </summary>
	private TrackVertex[] CreateTrackSegment(Vector3 segmentPosition) {
		TrackVertex[] vertices = new TrackVertex[2];
		Vector3 toLast = (lastPosition - segmentPosition);
		float distance = toLast.magnitude;

		// Cross with up gives the horizontal right vector; pure vertical motion yields zero width.
		Vector3 right = Vector3.Cross(toLast, Vector3.up).normalized;
		vertices[0].position = segmentPosition + right * trackWidth * 0.5f;
		vertices[1].position = segmentPosition - right * trackWidth * 0.5f;

		Vector3 lastRightPos = lastPosition + lastRight * trackWidth * 0.5f;
		Vector3 lastLeftPos = lastPosition - lastRight * trackWidth * 0.5f;

		// An edge that would land behind the previous one, as on the inside of a turn, is clamped
		// to it to avoid folded triangles.
		if (Vector3.Dot(vertices[0].position - lastRightPos, toLast) > 0) {
			vertices[0].position = lastRightPos;
		}

		if (Vector3.Dot(vertices[1].position - lastLeftPos, toLast) > 0) {
			vertices[1].position = lastLeftPos;
		}

		// V grows with distance in track-width units; e.g. 1.2 travelled with width 0.5 gives V
		// 2.4, so the texture repeats every width.
		float texcoordV = (currentDistance + distance) / trackWidth;
		vertices[0].texcoord = new Vector2(0, texcoordV);
		vertices[1].texcoord = new Vector2(1, texcoordV);

		vertices[0].color = new Color32(255, 255, 255, 255);
		vertices[1].color = new Color32(255, 255, 255, 255);

		currentDistance += distance;
		lastRight = right;
		lastPosition = segmentPosition;
	
		return vertices;
	}

	private void Start() {
		// Starting from the current position prevents a track streak from the origin on the first
		// frame.
		lastPosition = transform.position;
		CreateMesh();
	}

	private void OnEnable() {
		if (trackMesh == null) {
			CreateMesh();
		}
	}

	private void OnDisable() {
		if (trackMesh != null) {
			// The mesh uses HideAndDontSave and is freed here; DestroyImmediate is used because
			// the component runs in edit mode too.
			DestroyImmediate(trackMesh);
			trackMesh = null;
		}
	}

	private void CreateMesh() {
		if (trackMesh != null) {
			DestroyImmediate(trackMesh);
		}

		trackMesh = new Mesh();
		trackMesh.hideFlags = HideFlags.HideAndDontSave;
		trackMesh.name = string.Format("{0}-track", gameObject.name);
		// Buffers are allocated at full size once so later pushes only overwrite entries in place.
		trackMesh.vertices = new Vector3[MeshMaximumVertexCount];
		trackMesh.uv = new Vector2[MeshMaximumVertexCount];
		trackMesh.colors = new Color[MeshMaximumVertexCount];
		trackMesh.triangles = new int[MeshMaximumIndexCount];
		trackMesh.MarkDynamic();
	}

	private void PushTrackSegment(TrackVertex[] segmentVertices) {
		Vector3[] vertices = trackMesh.vertices;
		Vector2[] uv = trackMesh.uv;
		Color32[] colors = trackMesh.colors32;

		// Bridging triangles to the previous quad are added only once more than one quad exists.
		bool hasPrevious = meshVertexCount > 2;
		int prevTail = currentMeshVertexTail;
		int[] newIndices = new int[TrackSegmentCount];

		for (int i = 0; i < TrackSegmentCount; i++) {
			newIndices[i] = currentMeshVertexTail;
			vertices[currentMeshVertexTail] = segmentVertices[i].position;
			uv[currentMeshVertexTail] = segmentVertices[i].texcoord;
			colors[currentMeshVertexTail] = segmentVertices[i].color;

			// The vertex write head wraps, overwriting the oldest track.
			currentMeshVertexTail = (currentMeshVertexTail + 1) % MeshMaximumVertexCount;
		}

		meshVertexCount += TrackSegmentCount;
		// The count stops at capacity, since after wrapping old slots are reused rather than
		// added.
		meshVertexCount = Mathf.Clamp(meshVertexCount, 0, MeshMaximumVertexCount);

		int lastVertex1 = currentMeshVertexTail - 1;
		if (lastVertex1 < 0) {
			lastVertex1 = MeshMaximumVertexCount + lastVertex1;
		}
		int lastVertex2 = currentMeshVertexTail - 2;
		if (lastVertex2 < 0) {
			lastVertex2 = MeshMaximumVertexCount + lastVertex2;
		}
		int lastVertex3 = currentMeshVertexTail - 3;
		if (lastVertex3 < 0) {
			lastVertex3 = MeshMaximumVertexCount + lastVertex3;
		}
		int lastVertex4 = currentMeshVertexTail - 4;
		if (lastVertex4 < 0) {
			lastVertex4 = MeshMaximumVertexCount + lastVertex4;
		}
		int lastVertex5 = currentMeshVertexTail - 5;
		if (lastVertex5 < 0) {
			lastVertex5 = MeshMaximumVertexCount + lastVertex5;
		}
		int lastVertex6 = currentMeshVertexTail - 6;
		if (lastVertex6 < 0) {
			lastVertex6 = MeshMaximumVertexCount + lastVertex6;
		}

		// The red channel marks the newest two vertices with 0 and the four before them with 255;
		// the fade loop below rewrites the slots ahead of the head.
		colors[lastVertex1].r = 0;
		colors[lastVertex2].r = 0;

		colors[lastVertex3].r = 255;
		colors[lastVertex4].r = 255;
		colors[lastVertex5].r = 255;
		colors[lastVertex6].r = 255;

		int colorTail = currentMeshVertexTail;
		// Fades the oldest vertices just ahead of the write head: i=0 gets alpha 0, i=24 gets
		// about 244.
		for (int i = 0; i < FadeVertexCount; i++) {
			int index = (colorTail + i) % MeshMaximumVertexCount;
			float t = i / (float) FadeVertexCount;
			byte alpha = (byte) (255 * t);
			colors[index] = new Color32(alpha, alpha, alpha, alpha);
		}

		trackMesh.vertices = vertices;
		trackMesh.uv = uv;
		trackMesh.colors32 = colors;

		int[] trackIndices = new int[6];

		// Two triangles join the previous quad's last two vertices to this quad's first two.
		if (hasPrevious) {
			int prev0 = prevTail - 2;
			if (prev0 < 0) {
				prev0 = meshVertexCount + prev0;
			}

			int prev1 = prevTail - 1;
			if (prev1 < 0) {
				prev1 = meshVertexCount + prev1;
			}

			trackIndices[0] = prev0;
			trackIndices[1] = prev1;
			trackIndices[2] = newIndices[0];

			trackIndices[3] = prev1;
			trackIndices[4] = newIndices[1];
			trackIndices[5] = newIndices[0];

			for (int i = 0; i < trackIndices.Length; i++) {
				// The index list grows until it reaches capacity, then the wrapped tail overwrites
				// old triangles.
				if (currentMeshIndexTail < indices.Count) {
					indices[currentMeshIndexTail] = trackIndices[i];
				} else {
					indices.Add(trackIndices[i]);
				}

				currentMeshIndexTail = (currentMeshIndexTail + 1) % MeshMaximumIndexCount;
			}

			meshIndexCount += 6;
		}

		// New triangle 1
		trackIndices[0] = newIndices[0];
		trackIndices[1] = newIndices[1];
		trackIndices[2] = newIndices[2];

		// New triangle 2
		trackIndices[3] = newIndices[1];
		trackIndices[4] = newIndices[3];
		trackIndices[5] = newIndices[2];

		for (int i = 0; i < trackIndices.Length; i++) {
			if (currentMeshIndexTail < indices.Count) {
				indices[currentMeshIndexTail] = trackIndices[i];
			} else {
				indices.Add(trackIndices[i]);
			}

			currentMeshIndexTail = (currentMeshIndexTail + 1) % MeshMaximumIndexCount;
		}

		meshIndexCount += 6;

		// The whole index list is uploaded every push, so its length grows by up to 12 per push
		// until it wraps.
		trackMesh.triangles = indices.ToArray();
		meshIndexCount = Mathf.Clamp(meshIndexCount, 0, MeshMaximumIndexCount);
	}

	private void Update() {
		// A zero or negative spacing would never advance, so segment emission is skipped.
		if (segmentDistance > 0) {
			Vector3 toSegment = transform.position - lastPosition;

			float sum = 0;

			// Emits evenly spaced segments up to the current position; sum caps the work after a
			// large jump, such as a teleport.
			while (toSegment.magnitude >= segmentDistance && sum < 100) {
				Vector3 newSegment = lastPosition + toSegment.normalized * segmentDistance;
				TrackVertex[] vertices = CreateTrackSegment(newSegment);

				for (int i = 0; i < vertices.Length; i++) {
					segmentQueue.Enqueue(vertices[i]);
				}

				sum += toSegment.magnitude;
				toSegment = transform.position - lastPosition;
			}
		}

		// Vertices wait in the queue until a full quad of four is ready; at most 10 quads are
		// pushed per frame.
		if (segmentQueue.Count >= TrackSegmentCount) {
			for (int j = 0; segmentQueue.Count >= TrackSegmentCount && j < 10; j++) {
				var segmentVertices = new TrackVertex[TrackSegmentCount];

				for (int i = 0; i < TrackSegmentCount; i++) {
					segmentVertices[i] = segmentQueue.Dequeue();
				}

				PushTrackSegment(segmentVertices);
			}

			trackMesh.RecalculateNormals();
			trackMesh.RecalculateBounds();
			// false keeps the mesh data readable, which the next push needs to read the arrays
			// back.
			trackMesh.UploadMeshData(false);
		}

		Graphics.DrawMesh(trackMesh, Vector3.zero, Quaternion.identity, trackMaterial, 0);
	}
}
