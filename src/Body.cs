// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A character rig: the bones that head, clothing and weapons attach to.
/// </summary>
public class Body : MonoBehaviour
{
    public Transform bodyPivot;
    public Transform headPivot;
    public Transform legsPivot;

    public void RigHead(Head head) { throw new System.NotImplementedException("SKELETON"); }

    public void SetHead(Head head) { throw new System.NotImplementedException("SKELETON"); }

    public void RigAimUpPivot() { throw new System.NotImplementedException("SKELETON"); }

    public void RigWeapon(Weapon weapon) { throw new System.NotImplementedException("SKELETON"); }

    public void RigClothing(Clothing item, bool purgeExistingItems, bool verticalOffset) { throw new System.NotImplementedException("SKELETON"); }

    public void ClearClothing() { throw new System.NotImplementedException("SKELETON"); }
}
