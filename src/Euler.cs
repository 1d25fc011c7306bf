/*
 * Three mutable angles, read together as a Vector3 through xyz.
 */
using UnityEngine;

struct Euler {
	public float x;
	public float y;
	public float z;
	public Vector3 xyz {
		get {
			return new Vector3(x,y,z);
		}
	}
}
