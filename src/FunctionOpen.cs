using UnityEngine;
using UnityEngine.SceneManagement;

public class FunctionOpen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Loads the scene named "Function" by name, so the scene must be in the build settings.
    /// </summary>
    public void PushFunctionButton()
    {
        SceneManager.LoadScene("Function");
    }
}
