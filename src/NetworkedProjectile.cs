/*
 * Spawns a projectile through Photon, launches it on every client in step, and removes it on a hit
 * or after a timeout. The owner calls Fire, which sends FireRPC to all clients with the sender's
 * network time. Remote clients shift the fire time by an offset from their timeline. They then
 * either wait and launch, or place the projectile as far along its path as it should already be.
 * Only the owner's trigger handling reports hits or explosions.
 */
using UnityEngine;
using System.Collections;

public class NetworkedProjectile: Photon.MonoBehaviour {
	public SphereCollider sphereCollider;

	private Rigidbody rb;
	private Timeline<Vector3> timeline;

	[SerializeField]
	private float speed = 3.0f;

	public static NetworkedProjectile Create() {
		GameObject projectileGO = PhotonNetwork.Instantiate(
			"Prefabs/NetworkedProjectile",
			new Vector3(0, -2.0f, 0),
			Quaternion.identity,
			0);

		return projectileGO.GetComponent<NetworkedProjectile>();
	}

	public void Fire(Vector3 position, Quaternion rotation, double fireTime) {
		photonView.RPC("FireRPC", PhotonTargets.All, position, rotation, fireTime, PhotonNetwork.time);
		// Flushes the RPC now instead of waiting for the next send tick, which keeps the delay
		// that remote clients must make up small.
		PhotonNetwork.SendOutgoingCommands();
	}

	[PunRPC]
	void FireRPC(Vector3 position, Quaternion rotation, double fireTime, double timeStamp) {
		if (!photonView.isMine) {
			// After this offset, a negative fireTime means the launch is already in the past on
			// this client.
			fireTime += timeline.RelativeTime(timeStamp);
		}

		if (fireTime >= 0) {
			StartCoroutine(WaitThenFire(position, rotation, (float)fireTime));
		} else {
			// Set where the projectile is for the current time
			transform.position = position;
			transform.rotation = rotation;
			// Moves the projectile forward by the distance it has lost; for example, speed 3 and
			// fireTime -0.5 put it 1.5 units ahead.
			transform.position += transform.forward * speed * (float)-fireTime;
			// Set projectile to be in motion
			rb.velocity = transform.forward * speed;
		}
	}

	IEnumerator WaitThenFire(Vector3 position, Quaternion rotation, float waitTime) {
		yield return Util.WaitForSeconds(waitTime, 0.1f);
		transform.position = position;
		transform.rotation = rotation;
		// Set projectile to be in motion
		rb.velocity = transform.forward * speed;
	}

	[PunRPC]
	void Explode() {
		Destroy(gameObject);
	}

	void Awake() {
		timeline = new Timeline<Vector3>();
		rb = GetComponent<Rigidbody>();
		if (photonView.isMine) {
			Collider collider = GetComponent<Collider>();
			if (collider != null) {
				collider.enabled = true;
			}
		}
        //我们的子弹不一定会打中，时间一到就自动击毁子弹，防止一直存在
		Destroy(gameObject, 3.0f);
	}

	void OnTriggerEnter(Collider c) {
		if (!photonView.isMine) {
			return;
		}

		NetworkedPlayer player = c.gameObject.GetComponent<NetworkedPlayer>();
		if (player != null && !player.photonView.isMine) {
			// Check on the others to detect hit
            // photonView.viewID 实例化 PhotonNetwork.Instantiate() 返回的物体的 获取自己的 viewID
            // 将本地物体触发后的结果让所有视图去检查是否命中
			player.photonView.RPC("HitCheck", PhotonTargets.All, transform.position, photonView.viewID);
            // 忽略子弹和运动员的碰撞检测  主要子弹会朝之前的发射方向飞行；但由于网络原因可能会穿进 运动员的胶囊碰撞体；
			Physics.IgnoreCollision(sphereCollider, c, true);
        } else {
			// Any contact other than a remote player, including the owner's own player, destroys
			// the projectile on every client.
			photonView.RPC("Explode", PhotonTargets.All);
		}
		PhotonNetwork.SendOutgoingCommands();
	}
}
