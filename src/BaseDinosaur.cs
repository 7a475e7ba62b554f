using UnityEngine;

/// <summary>
/// The ridden dinosaur model (the prefab a WorldDinosaur names) and its attack data.
/// </summary>
public class BaseDinosaur : MonoBehaviour
{
    // The states of the ridden model that the world model plays too.
    private static readonly string[] matchedStates = { "Idle", "Run", "Attack" };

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

    private Animator _animator;
    private Animator animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponentInChildren<Animator>();
            }
            return _animator;
        }
    }

    // A live copy is the one a rider carries.
    private void Start()
    {
        if (transform.parent != null)
        {
            Util.LogFormat("{0} rides {1}", transform.parent.name, name);
        }
    }

    /// <summary>
    /// An attack started before the rider got off (the model is then put away) is dropped.
    /// </summary>
    public bool CanAttack()
    {
        return isActiveAndEnabled;
    }

    /// <summary>
    /// Puts the world model into the state the ridden model is in, so the dinosaur does not jump
    /// pose when it changes hands; on a dismount it comes to rest.
    /// </summary>
    public void MatchAnimations(Animator worldAnimator, bool dismount)
    {
        if (worldAnimator == null)
        {
            return;
        }
        string state = matchedStates[0];
        if (!dismount && animator != null)
        {
            foreach (string s in matchedStates)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(s))
                {
                    state = s;
                }
            }
        }
        worldAnimator.Play(state);
    }
}
