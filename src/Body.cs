using UnityEngine;

/// <summary>
/// A character rig: the bones that head, clothing and weapons attach to.
/// </summary>
public class Body : MonoBehaviour
{
    // Upper body that aims, head bone, and legs that face the walking direction.
    public Transform bodyPivot;
    public Transform headPivot;
    public Transform legsPivot;

    [SerializeField]
    private bool male = true;

    // Bones that clothing parts are fitted to (see Clothing.Rig).
    [SerializeField]
    private Transform headParent;
    [SerializeField]
    private Transform headParent_A;
    [SerializeField]
    private Transform headParent_B;
    [SerializeField]
    private Transform bodyParent;
    [SerializeField]
    private Transform rightArmParent;
    [SerializeField]
    private Transform leftArmParent;
    [SerializeField]
    private Transform rightLegParent;
    [SerializeField]
    private Transform leftLegParent;

    // The hand that holds the weapon, where a weapon's backpack part goes, and the raised-arm pivot.
    [SerializeField]
    private Transform weaponParent;
    [SerializeField]
    private Transform backpackParent;
    [SerializeField]
    private Transform aimUpPivot;

    private Head head;

    /// <summary>
    /// Places the head on the head bone with a zeroed local transform.
    /// </summary>
    public void RigHead(Head head)
    {
        this.head = head;
        Place(head.transform, headParent);
    }

    /// <summary>
    /// Swaps the head: a different head already on the body is destroyed.
    /// </summary>
    public void SetHead(Head head)
    {
        if (this.head != null && this.head != head)
        {
            Destroy(this.head.gameObject);
        }
        RigHead(head);
    }

    /// <summary>
    /// Moves the weapon hand onto the aim-up pivot, so a held weapon follows the raised-arm pose.
    /// </summary>
    public void RigAimUpPivot()
    {
        if (aimUpPivot != null && weaponParent != null)
        {
            weaponParent.SetParent(aimUpPivot, false);
        }
    }

    /// <summary>
    /// Puts the weapon in the hand in its slot rotation, and its backpack part (if any) on the back.
    /// </summary>
    public void RigWeapon(Weapon weapon)
    {
        Place(weapon.transform, weaponParent);
        weapon.transform.localRotation = weapon.SlotRotation();
        weapon.RigClothing(backpackParent, male);
    }

    public void RigClothing(Clothing item, bool purgeExistingItems, bool verticalOffset)
    {
        item.Rig(headParent, headParent_A, headParent_B, bodyParent, rightArmParent, leftArmParent, rightLegParent, leftLegParent, male, purgeExistingItems, verticalOffset);
    }

    /// <summary>
    /// Returns every worn item to its pool.
    /// </summary>
    public void ClearClothing()
    {
        foreach (Clothing item in GetComponentsInChildren<Clothing>())
        {
            item.Recycle();
        }
    }

    private static void Place(Transform t, Transform parent)
    {
        t.SetParent(parent);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }
}
