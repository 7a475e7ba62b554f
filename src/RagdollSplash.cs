/*
 * Splashes once when a ragdoll collider enters the Water layer. Particles appear only when the AR
 * cull test passes and are destroyed after three seconds, but the sound and the splashed flag are
 * set either way.
 */
using UnityEngine;

public class RagdollSplash : MonoBehaviour {
  [SerializeField] private GameObject splashEffect = null;
  private bool splashed;

  public void OnTriggerEnter(Collider other)
  {
    if (this.splashed) return;

    if (other.gameObject.layer == LayerMask.NameToLayer("Water")) {
      if (PlayAreaWall.ArCullTest(this.transform.position)) {
        var particles = GameObject.Instantiate(splashEffect, this.transform.position, Quaternion.identity);
        GameObject.Destroy(particles, 3f);
      }
      this.splashed = true;
      SoundManager.PlaySoundAt(GameSound.Gameplay_Water_Splash, this.transform.position);
    }
  }
}
