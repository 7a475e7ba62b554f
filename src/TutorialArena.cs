/*
 * Arena subclass that adds nothing of its own.
 */
using UnityEngine;

public class TutorialArena : Arena {
	
	
}
