using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CastleSceneManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Loads Function directly with no fade, unlike the debug panel's scene changes.
    /// </summary>
    public void PushFunctionButton()
    {
        SceneManager.LoadScene("Function");
    }
}
