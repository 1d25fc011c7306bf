/*
 * Starts loading build scene initialSceneIndex, by default 1, in the background as soon as this
 * object starts, and lets it activate once loaded.
 */
using UnityEngine;

public class SceneIndexLoader : MonoBehaviour {

    AsyncOperation levelLoading;
    
    [SerializeField] int initialSceneIndex = 1;
    
    void Start()
    {
        levelLoading = Application.LoadLevelAsync(initialSceneIndex);
        levelLoading.allowSceneActivation = true;
    }    

}
