using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component has no behaviour of its own.
/// </summary>
public class SignInButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
