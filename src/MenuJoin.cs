/*
 * Menu with no additions to the shared open, close and invite handling.
 */
using UnityEngine;

public class MenuJoin : Menu
{
}
