/*
 * On start, moves the particle renderer into the named sorting layer and order, using this
 * object's own ParticleSystem when none is assigned.
 */
using UnityEngine;

public class ParticleSortingLayer : MonoBehaviour {
    public ParticleSystem ps;
    public string sortingLayerName = "Particles";
    public int sortingLayerOrder = 1;

    // Use this for initialization
    void Start() {
        if(ps == null)
            ps = GetComponent<ParticleSystem>();

        ps.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        ps.GetComponent<Renderer>().sortingOrder = sortingLayerOrder;

    }

}
