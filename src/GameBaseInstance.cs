using UnityEngine;

public class GameBaseInstance : MonoBehaviour {
        
	/// <summary>
	/// Instance of this object.
	/// </summary>
	private static GameBaseInstance instance = null;

    /// <summary>
    /// Instance of this object that should be accessed by others.
    /// </summary>
	public static GameBaseInstance Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Called when this object is first instantiated (only once).
	/// </summary>
	void Awake() {
		// The first instance wins and survives scene loads; any later copy destroys its whole
		// GameObject at once.
		if(instance == null) {
			instance = this;
		}

		if(instance == this) {
			DontDestroyOnLoad(this.gameObject);
		} else {
			DestroyImmediate(this.gameObject);
		}
	}
}
