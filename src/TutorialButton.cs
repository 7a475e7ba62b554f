/*
 * Sets isPressed while a pointer is held down on this UI element, so other code can read it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	//for input
	public bool isPressed;

	public void OnPointerDown (PointerEventData data){
		isPressed = true;
	}

	public void OnPointerUp (PointerEventData data){
		isPressed = false;
	}
}
