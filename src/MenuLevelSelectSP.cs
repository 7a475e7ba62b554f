using UnityEngine;

/// <summary>
/// Handles the menu for Single-Player level selection
/// </summary>
public class MenuLevelSelectSP : Menu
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
