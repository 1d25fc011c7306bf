/*
 * Swaps a model for one textured quad that faces the camera once the main camera is far enough
 * away, and re-renders the quad's texture only when the view has changed enough. Start checks the
 * setup and the platform. SetupImpostor then records the active children and the renderer objects,
 * measures the combined renderer bounds and builds a hidden child quad that uses a shared static
 * mesh. Each LateUpdate measures the distance and direction to the bounds centre, switches between
 * model and quad, and marks the texture dirty from view error or object rotation. RenderImpostor
 * then captures the model with a temporary camera into a per-instance render texture and sizes the
 * quad to match.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Performs an impostor on the game object this component is placed on.
/// Impostor is a simplified version of the model which is basically a
/// camera facing alpha-blended "frame" that is lit as expected.
/// The impostor replaces the whole model when the it is far enough.
/// </summary>
public class Impostor : MonoBehaviour
{
    /// <summary>
    /// Layer that the model's renderer objects move to while in impostor mode; the temporary
    /// capture camera draws only this layer.
    /// </summary>
    const int ImpostorLayer = 31;

    // -------------------------------------------------------------------------
    // PUBLIC

    /// <summary>
    /// The world space object aligned bounds for reference.
    /// </summary>
    public Bounds Bounds
    {
        // Union of all renderer bounds, taken once in SetupImpostor, or a zero-size box at the
        // object's position when there are no renderers.
        get { return bounds; }
    }

    // -------------------------------------------------------------------------
    // PRIVATE

    [Tooltip("The only platforms that this will be performed on.")]
    [SerializeField]
    private RuntimePlatform[] usedPlatforms;

    /// <summary>
    /// Read only when usedPlatforms is empty; a match here removes the component in Start.
    /// </summary>
    [Tooltip("The platforms to ignore this for. This is only used if usedPlatforms is empty.")]
    [SerializeField]
    private RuntimePlatform[] ignorePlatforms;

    /// <summary>
    /// When set and running in the editor, both platform lists are skipped.
    /// </summary>
    [Tooltip("If the impostor always is active in the editor for debugging purposes.")]
    [SerializeField]
    private bool activeInEditor;

    [Tooltip("The material used for the impostor.")]
    [SerializeField]
    private Material material;

    /// <summary>
    /// CalculateBounds raises this to at least 1.1 times the bounding radius, so the camera is
    /// outside the bounding sphere whenever the quad is shown.
    /// </summary>
    [Tooltip("The distance in which the object will become an impostor beyond.")]
    [SerializeField]
    private float impostorBeyondDistance;

    /// <summary>
    /// Compared against the larger of the angular and distance errors in LateUpdate; the default
    /// 0.0001 matches a view turn of about 0.8 degrees.
    /// </summary>
    [Tooltip("The maximum allowed impostor error before re-rendering the impostor.")]
    [SerializeField]
    private float maximumAllowedImpostorError = 0.0001f;

    /// <summary>
    /// Copied once to the _ZTestOffset property of the material copy.
    /// </summary>
    [Tooltip("The ZTest offset.")]
    [SerializeField]
    private float zTestOffset;

    /// <summary>
    /// Child quad created in SetupImpostor; it is inactive while the model shows.
    /// </summary>
    GameObject impostorObj;
    Transform impostorTransform;

    /// <summary>
    /// Direct children that were active at setup; they are toggled together when switching and
    /// during capture.
    /// </summary>
    GameObject[] modelObjects;
    /// <summary>
    /// Parallel arrays: each distinct object that carries a Renderer, and its original layer at the
    /// same index, so SwitchToRegular can restore the layer.
    /// </summary>
    GameObject[] modelRendererObjects;
    int[] modelRendererLayers;

    MeshFilter impostorFilter;
    MeshRenderer impostorRenderer;
    /// <summary>
    /// Per-instance copy of material, so each impostor holds its own texture; destroyed in
    /// OnDestroy.
    /// </summary>
    Material impostorMaterial;
    /// <summary>
    /// Square capture target, replaced only when SelectResolution asks for a different size.
    /// </summary>
    RenderTexture impostorTexture;

    Bounds bounds = new Bounds();
    /// <summary>
    /// World offset from the transform position to the bounds centre; the camera distance is
    /// measured to this point, and the quad sits there.
    /// </summary>
    Vector3 boundsOffset = Vector3.zero;
    /// <summary>
    /// Half-width of the quad at the bounds-centre distance, recomputed on each capture.
    /// </summary>
    float billboardRadius;
    /// <summary>
    /// Half the diagonal of the bounds box, so it is the radius of a sphere that encloses the box.
    /// </summary>
    float boundingRadius;

    bool isImpostor;

    /// <summary>
    /// Starts true so the first impostor frame captures a texture and sets lastDistance before any
    /// error is divided by it.
    /// </summary>
    bool isDirty = true;
    /// <summary>
    /// Camera position, direction and distance from the last capture; the errors in LateUpdate are
    /// measured against these.
    /// </summary>
    Vector3 lastCameraPos = Vector3.zero;
    Vector3 lastDirection = Vector3.forward;
    Quaternion lastRotation = Quaternion.identity;
    float lastDistance;

    /// <summary>
    /// One quad mesh for all instances, built by the first instance that sets up.
    /// </summary>
    static Mesh s_impostorMesh = null;

    // -------------------------------------------------------------------------

    void Start()
    {
        if (HasValidSetup() && PlatformEvaluate())
        {
            SetupImpostor();
        }
        else
        {
            // Only this component is removed; the model keeps rendering as before.
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        // Frees the material copy and the render texture this instance made; the shared quad mesh
        // stays for other instances.
        if (impostorMaterial != null)
        {
            Destroy(impostorMaterial);
            impostorMaterial = null;
        }

        if (impostorTexture != null)
        {
            Destroy(impostorTexture);
            impostorTexture = null;
        }
    }

    void LateUpdate()
    {
        Camera cam = Camera.main;
        if (cam != null)
        {
            Transform camTransform = cam.transform;
            Vector3 camWorldPos = camTransform.position;

            // Measures to the bounds centre rather than the pivot, so models whose pivot is
            // off-centre switch at the intended distance.
            Vector3 camToObject = (transform.position + boundsOffset) - camWorldPos;
            float camToObjectDistance = camToObject.magnitude;
            // Skips the normalisation when the camera sits exactly on the centre.
            if (camToObjectDistance > 0)
            {
                camToObject /= camToObjectDistance;
            }

            // A distance equal to the threshold counts as far.
            if (camToObjectDistance >= impostorBeyondDistance)
            {
                if (!isImpostor)
                {
                    SwitchToImpostor();
                }

                if (!isDirty)
                {
                    // Relative change in distance, scaled by 0.01. Going from 100 to 110 units
                    // gives 0.01 * 0.1 = 0.001, which is above the default limit of 0.0001, so the
                    // texture is captured again.
                    float distanceError = 0.01f * (Mathf.Abs(camToObjectDistance - lastDistance) / lastDistance);
                    // Angular error is 0 when the view direction is unchanged and grows towards 1
                    // as it turns 90 degrees, and 2 as it turns right round.
                    float angleError = 1f - Vector3.Dot(lastDirection, camToObject);
                    float errorRate = Mathf.Max(angleError, distanceError);

                    if (errorRate >= maximumAllowedImpostorError)
                    {
                        isDirty = true;
                    }
                }

                // A change of rotation alters the model's look even from the same view, so it also
                // forces a capture; the new rotation is stored here for the next comparison.
                if (!isDirty && transform.rotation != lastRotation)
                {
                    isDirty = true;
                    lastRotation = transform.rotation;
                }

                if (isDirty)
                {
                    // Stores this frame's view before RenderImpostor, which builds its camera from
                    // these values.
                    isDirty = false;

                    lastDirection = camToObject;
                    lastDistance = camToObjectDistance;
                    lastCameraPos = camWorldPos;

                    RenderImpostor();
                }

                // Points the quad's +Z along the camera-to-object direction every frame, even with
                // no new capture, so the quad keeps facing the camera.
                impostorTransform.rotation = Quaternion.LookRotation(camToObject);
            }
            else if (isImpostor)
            {
                // Closer than the threshold: the model comes back, and the texture is kept for
                // later.
                SwitchToRegular();
            }
        }
    }

    bool HasValidSetup()
    {
        if (material == null)
        {
            Debug.LogError("The material has not been set for impostor!", this);
            return false;
        }

        return true;
    }

    bool PlatformEvaluate()
    {
        if (activeInEditor && Application.isEditor)
        {
            // always performing in eidtor
            return true;
        }

        RuntimePlatform platform = Application.platform;
        // A non-empty usedPlatforms acts as an allow list, and ignorePlatforms is then not read;
        // when both are empty, every platform passes.
        if (usedPlatforms != null && usedPlatforms.Length > 0)
        {
            for (int i = 0; i < usedPlatforms.Length; ++i)
            {
                if (usedPlatforms[i] == platform)
                {
                    return true;
                }
            }

            return false;
        }
        else if (ignorePlatforms != null && ignorePlatforms.Length > 0)
        {
            for (int i = 0; i < ignorePlatforms.Length; ++i)
            {
                if (ignorePlatforms[i] == platform)
                {
                    return false;
                }
            }
        }

        return true;
    }

    void GenerateImpostorMesh()
    {
        // The quad spans -1..1 in X and Y at Z = 0, so a local scale of billboardRadius gives it
        // that half-width; DontSave keeps it out of saved scenes.
        s_impostorMesh = new Mesh();
        s_impostorMesh.hideFlags = HideFlags.DontSave;
        s_impostorMesh.name = "ImpostorPlane";
        s_impostorMesh.vertices = new Vector3[]
        {
            new Vector3(-1, -1, 0),
            new Vector3( 1, -1, 0),
            new Vector3( 1,  1, 0),
            new Vector3(-1,  1, 0)
        };
        // The corners map to the texture corners, so the whole render texture covers the quad.
        s_impostorMesh.uv = new Vector2[]
        {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(1, 1),
            new Vector2(0, 1)
        };
        // Both triangles are clockwise when seen from -Z, which is the side that faces the camera
        // once LateUpdate points +Z away from it.
        s_impostorMesh.triangles = new int[]
        {
            0, 2, 1,
            0, 3, 2
        };
    }

    void CalculateBounds(Renderer[] modelRenderers)
    {
        // With no renderers the radius is 0, so the distance threshold stays as it was set.
        if (modelRenderers.Length > 0)
        {
            Bounds b = modelRenderers[0].bounds;
            for (int i = 1; i < modelRenderers.Length; ++i)
            {
                Bounds cb = modelRenderers[i].bounds;

                b.Encapsulate(cb);
            }

            bounds = b;
            boundsOffset = b.center - transform.position;

            // Example: a 2 x 2 x 2 box has a diagonal of about 3.46, so the radius is about 1.73
            // and the threshold below becomes at least about 1.91.
            boundingRadius = b.size.magnitude * 0.5f;
        }
        else
        {
            bounds = new Bounds(transform.position, Vector3.zero);
            boundsOffset = Vector3.zero;
            boundingRadius = 0f;
        }

        // adjust the distance beyond which we replace the model with impostor
        impostorBeyondDistance = Mathf.Max(impostorBeyondDistance, boundingRadius * 1.1f);
    }

    void SetupImpostor()
    {
        if (s_impostorMesh == null)
        {
            GenerateImpostorMesh();
        }

        // Only the direct children that are active now are collected; children that are already
        // inactive are never switched on here.
        List<GameObject> modelObjList = new List<GameObject>(transform.childCount);
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject go = transform.GetChild(i).gameObject;
            if (go.activeSelf)
            {
                modelObjList.Add(go);
            }
        }

        modelObjects = modelObjList.ToArray();

        // Also returns renderers on this object and on deeper descendants; an object with several
        // renderers is kept once, so its layer is saved and restored once.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        List<GameObject> renderObjList = new List<GameObject>(renderers.Length);
        List<int> renderLayerList = new List<int>(renderers.Length);
        for (int i = 0; i < renderers.Length; ++i)
        {
            GameObject go = renderers[i].gameObject;
            if (!renderObjList.Contains(go))
            {
                renderObjList.Add(go);
                renderLayerList.Add(go.layer);
            }
        }

        modelRendererObjects = renderObjList.ToArray();
        modelRendererLayers = renderLayerList.ToArray();

        CalculateBounds(renderers);

        impostorObj = new GameObject("Impostor");
        impostorTransform = impostorObj.transform;
        // Starts with an identity local transform; RenderImpostor later sets its local position
        // and scale.
        impostorTransform.parent = transform;
        impostorTransform.localPosition = Vector3.zero;
        impostorTransform.localRotation = Quaternion.identity;
        impostorTransform.localScale = Vector3.one;

        impostorFilter = impostorObj.AddComponent<MeshFilter>();
        impostorFilter.sharedMesh = s_impostorMesh;

        impostorMaterial = new Material(material);
        // Cleared so that nothing shows until the first capture assigns the render texture.
        impostorMaterial.mainTexture = null;
        impostorMaterial.SetFloat("_ZTestOffset", zTestOffset);

        impostorRenderer = impostorObj.AddComponent<MeshRenderer>();
        impostorRenderer.sharedMaterial = impostorMaterial;

        impostorObj.SetActive(false);
    }

    void SwitchToImpostor()
    {
        isImpostor = true;

        Debug.Log("Switched to impostor!");
        // Hides the model; the layer move makes the renderer objects visible to the capture
        // camera's mask.
        for (int i = 0; i < modelObjects.Length; ++i)
        {
            modelObjects[i].SetActive(false);
        }

        for (int i = 0; i < modelRendererObjects.Length; ++i)
        {
            modelRendererObjects[i].layer = ImpostorLayer;
        }

        impostorObj.SetActive(true);
    }

    void SwitchToRegular()
    {
        isImpostor = false;

        Debug.Log("Switched to regular!");
        for (int i = 0; i < modelObjects.Length; ++i)
        {
            modelObjects[i].SetActive(true);
        }

        for (int i = 0; i < modelRendererObjects.Length; ++i)
        {
            modelRendererObjects[i].layer = modelRendererLayers[i];
        }

        impostorObj.SetActive(false);
    }

    int SelectResolution(float screenSpace)
    {
        // Picks a power-of-two side from the ratio of billboard half-size to distance, with
        // thresholds mostly 2.5 times apart: 0.75 gives 1024, 0.01 gives 32, and anything at or
        // below 0.002048 gives 8.
        if (screenSpace > 1)
            return 2048;
        else if (screenSpace > 0.5f)
            return 1024;
        else if (screenSpace > 0.2f)
            return 512;
        else if (screenSpace > 0.08f)
            return 256;
        else if (screenSpace > 0.032f)
            return 128;
        else if (screenSpace > 0.0128f)
            return 64;
        else if (screenSpace > 0.00512f)
            return 32;
        else if (screenSpace > 0.002048f)
            return 16;

        return 8;
    }

    void RenderImpostor()
    {
        // Uses the sphere of radius R = boundingRadius around the centre at distance D =
        // lastDistance, where D > R. lhs = sqrt((D-R)^2 + 2(D-R)R) = sqrt(D^2 - R^2) is the
        // tangent length from the camera to the sphere, so cosAlpha is the cosine of the
        // half-angle of the cone that touches the sphere.
        float surfaceDistance = lastDistance - boundingRadius;
        float lhs = Mathf.Sqrt(surfaceDistance * surfaceDistance + 2f * surfaceDistance * boundingRadius);
        float cosAlpha = lhs / lastDistance;
        // sinAlpha is the length along the tangent's slope to the near plane at D - R, and
        // halfHeight = (D-R)·tan(alpha) is the frustum half-size at that plane.
        float sinAlpha = surfaceDistance / cosAlpha;
        float halfHeight = Mathf.Sqrt(sinAlpha * sinAlpha - surfaceDistance * surfaceDistance);

        // billboardRadius = D·tan(alpha), the cone's half-size at the centre distance. Example: R
        // = 3 and D = 5 give lhs 4, cosAlpha 0.8, halfHeight 1.5, billboardRadius 3.75 and
        // screenSpace 0.75, which selects a 1024 texture.
        float lhsBill = lastDistance / cosAlpha;
        billboardRadius = Mathf.Sqrt(lhsBill * lhsBill - lastDistance * lastDistance);

        float screenSpace = billboardRadius / lastDistance;
        int texSize = SelectResolution(screenSpace);

        // A texture of the right size is reused; otherwise the old one is destroyed before a new
        // one is made.
        if (impostorTexture != null)
        {
            if (impostorTexture.width != texSize || impostorTexture.height != texSize)
            {
                Destroy(impostorTexture);
                impostorTexture = null;
            }
        }

        if (impostorTexture == null)
        {
            impostorTexture = new RenderTexture(
                texSize, texSize, 24, RenderTextureFormat.ARGB32);
            impostorTexture.useMipMap = false;
            impostorTexture.autoGenerateMips = false;
            impostorTexture.filterMode = FilterMode.Bilinear;
            impostorTexture.wrapMode = TextureWrapMode.Clamp;
            impostorTexture.Create();
        }

        // A symmetric frustum whose near and far planes touch the front and back of the bounding
        // sphere and whose sides touch the cone, so the model fills the texture.
        Matrix4x4 orthoPersp = MatrixPerspectiveOffCenter(
            -halfHeight, halfHeight, -halfHeight, halfHeight,
            lastDistance - boundingRadius,
            lastDistance + boundingRadius);

        // Placed where the main camera was and aimed at the bounds centre, so the texture matches
        // the view the quad is seen from.
        GameObject kamGO = new GameObject("_ImpostorCamera_",
            typeof(Camera));
        kamGO.transform.position = lastCameraPos;
        kamGO.transform.rotation = Quaternion.LookRotation(lastDirection);

        Camera impostorCam = kamGO.GetComponent<Camera>();
        // Draws layer 31 only; the quad stays on its default layer and so is not captured into its
        // own texture.
        impostorCam.cullingMask = 1 << ImpostorLayer;
        // Clears to transparent, so the areas outside the model have alpha 0 on the quad.
        impostorCam.clearFlags = CameraClearFlags.SolidColor;
        impostorCam.backgroundColor = Color.clear;
        impostorCam.renderingPath = RenderingPath.Forward;
        impostorCam.useOcclusionCulling = false;
        impostorCam.targetTexture = impostorTexture;
        impostorCam.depthTextureMode = DepthTextureMode.Depth;
        impostorCam.projectionMatrix = orthoPersp;

        // enable the model object
        for (int i = 0; i < modelObjects.Length; ++i)
        {
            // The model is active only for this one render.
            modelObjects[i].SetActive(true);
        }

        Graphics.SetRenderTarget(impostorTexture.colorBuffer, impostorTexture.depthBuffer);
        impostorCam.Render();

        // disable the model object
        for (int i = 0; i < modelObjects.Length; ++i)
        {
            modelObjects[i].SetActive(false);
        }

        // Detaches the texture before the camera object is destroyed.
        impostorCam.targetTexture = null;
        Graphics.SetRenderTarget(null);
        Destroy(kamGO);

        impostorMaterial.mainTexture = impostorTexture;

        // calc
        Vector3 lossyScale = transform.lossyScale;

        // Divides the world offset by lossyScale, component by component, to put the quad at the
        // bounds centre in local units.
        impostorTransform.localPosition = new Vector3(
            boundsOffset.x / lossyScale.x,
            boundsOffset.y / lossyScale.y,
            boundsOffset.z / lossyScale.z);

        // X and Y come out as billboardRadius in world units after the parent's scale; Z stays 1
        // because the quad is flat.
        impostorTransform.localScale = new Vector3(
            billboardRadius / lossyScale.x,
            billboardRadius / lossyScale.y,
            1);
    }

    // make it dirty manually in case you need it sooner than it is now
    public void SetDirty()
    {
        // Forces a capture on the next LateUpdate in which the object is far enough away.
        isDirty = true;
    }

    // -------------------------------------------------------------------------
    // from http://docs.unity3d.com/ScriptReference/Camera-projectionMatrix.html

    static Matrix4x4 MatrixPerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        // Off-centre perspective matrix; with the symmetric bounds used here, a and b are 0, and e
        // = -1 moves view-space -z into w for the perspective divide.
        float x = 2.0f * near / (right - left);
        float y = 2.0f * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0f * far * near) / (far - near);
        float e = -1.0F;
        return new Matrix4x4()
        {
            [0, 0] = x, [0, 1] = 0, [0, 2] = a, [0, 3] = 0,
            [1, 0] = 0, [1, 1] = y, [1, 2] = b, [1, 3] = 0,
            [2, 0] = 0, [2, 1] = 0, [2, 2] = c, [2, 3] = d,
            [3, 0] = 0, [3, 1] = 0, [3, 2] = e, [3, 3] = 0
        };
    }

    // -------------------------------------------------------------------------
}
