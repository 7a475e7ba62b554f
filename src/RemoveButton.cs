/*
 * Exposes an OnPressed handler for a UI button; calling it changes no state.
 */
using UnityEngine;

public class RemoveButton : MonoBehaviour 
{
  public void OnPressed()
  {
  }
}
