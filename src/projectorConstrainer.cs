/*
 * Each frame, places this object at its parent's world position plus offsetX, shadowSize and
 * offsetZ, pointed straight down at 90 degrees about X and turned by the parent's yaw plus
 * offsetYrot, so it needs a parent. The setters, including OffsetY for the yaw offset, change
 * these values at runtime.
 */
using UnityEngine;

public class projectorConstrainer : MonoBehaviour {
    [SerializeField]
    private float offsetZ;
    public float OffsetZ
    {
        set { this.offsetZ = value; }
    }

    [SerializeField]
    private float offsetX;
    public float OffsetX
    {
        set { this.offsetX = value; }
    }

    [SerializeField]
    private float shadowSize = 0.7f;
    public float ShadowSize
    {
        set { this.shadowSize = value; }
    }

    [SerializeField]
    private float offsetYrot = 90f;
    public float OffsetY
    {
        set { this.offsetYrot = value; }
    }

    void Update()
    {
        float posX = transform.parent.position.x + offsetX;
        float posY = transform.parent.position.y + shadowSize;
        float posZ = transform.parent.position.z + offsetZ;
        float rotY = transform.parent.eulerAngles.y + offsetYrot;

        transform.eulerAngles = new Vector3(90f, rotY, 0f);
        transform.position = (new Vector3(posX, posY, posZ));
    }

}
