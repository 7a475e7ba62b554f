/*
 * Persistent singleton that rebuilds the menu display character under bodyParent each time it is
 * enabled. It does so from the selected head, with its body, head rig, aim pivot and default
 * weapon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoldierStand : MonoBehaviour
{

    [SerializeField] Transform bodyParent;

    private static SoldierStand _instance;

    public static SoldierStand Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        Repopulate();
    }

    public void Repopulate()
    {
        // Clothing is recycled before the children are destroyed, so recyclable items are handed
        // back first.
        foreach (Clothing clothing in bodyParent.GetComponentsInChildren<Clothing>())
        {
            if (clothing != bodyParent) 
            {
                clothing.Recycle();
            }
        }

        foreach (Transform child in bodyParent)
        {
            if (child != bodyParent)
            {
                // Destroy takes effect at the end of the frame, so the old body still exists while
                // the new one is built.
                Destroy(child.gameObject);
            }
        }

        // The body comes from the head, so the selected head id decides which body is shown.
        Head head = Head.Create(Head.SelectedHeadId());

        Body body = head.CreateBody();
        body.GetComponentInChildren<Animator>().SetTrigger("Menu");

        // After parenting, the local transform is reset, so the body sits at bodyParent's origin
        // at unit scale, whatever its world placement was.
        body.transform.SetParent(bodyParent);
        body.transform.localScale = Vector3.one;
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.identity;

        body.RigHead(head);
        body.RigAimUpPivot();

        Weapon weapon = Weapon.CreateFromDescriptor(Weapon.defaultDescriptor);
        body.RigWeapon(weapon);

        StartCoroutine(WaitThenChangeLayer(body));
    }

    IEnumerator WaitThenChangeLayer(Body body)
    {
        // Yielding null resumes on the next frame, and only then is the layer applied to the whole
        // body hierarchy, head and weapon included.
        yield return null;

        Util.SetLayerRecursively(body.gameObject, LayerMask.NameToLayer("UI_World"));
    }

    void Update()
    {
        
    }
}
