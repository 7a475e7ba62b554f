/*
 * Unity component that stores one serialized string, prefabPath, on its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArLayoutElement : MonoBehaviour {
  public string prefabPath;
}
