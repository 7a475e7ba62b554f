/*
 * Quits the application when this back button is pressed.
 */
using UnityEngine;

public class QuitBack : BackButton 
{
  public override void Press()
  {
    Application.Quit();
  }
}
