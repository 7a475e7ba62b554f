// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The ridden dinosaur model and its attack data.
/// </summary>
public class BaseDinosaur : MonoBehaviour
{
    public float startingHealth;
    public float turnRate;
    public float attackReach;
    public float attackCloseBreadth;
    public float attackFarBreadth;
    public float attackDamage;
    public float attackPeriod;
    public float attackAnimationDelay;
    public float lungeDistance;
    public float lungeSpeed;
    public E_EFFECTTYPE attackImpactEffect;

    public bool CanAttack() { throw new System.NotImplementedException("SKELETON"); }

    public void MatchAnimations(Animator worldAnimator, bool dismount) { throw new System.NotImplementedException("SKELETON"); }
}
