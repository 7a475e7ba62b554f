using UnityEngine;

/// <summary>
/// Multiplayer level select; currently only the base Menu behaviour applies.
/// </summary>
public class MenuLevelSelectMP : Menu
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
