/*
 * A mine that arms on its first collision with anything not tagged Ground or DriveableSurface,
 * then beeps every beepInterval seconds and explodes after fuseLength seconds. On the server the
 * trigger is also sent to each client player by RPC with the mine's network id, and each copy then
 * runs its own fuse. The explosion spawns an effect, pushes each nearby rigidbody once, upward and
 * away, and sometimes breaks a close tyre off. The recorded metadata counts mines placed and mines
 * exploded.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

public class Mine : MonoBehaviour
{
	public GameObject blinkerObj;
	public GameObject explosionPrefab;
	public float explosionForce;
	public float explosionRadius;
	public float beepInterval;
	public float fuseLength;
	
	private Transform _transform;

	private bool _triggered;
	private bool _exploded;

	private float _beepTimer;
	private float _fuseTimer;

	void Awake ()
	{
		_transform = transform;

		// Both timers start full, so the first beep comes one interval after triggering.
		_beepTimer = beepInterval;
		_fuseTimer = fuseLength;

		GameManager.Instance.EveryplayManager.metadata.minesOnField++;
	}

	private void Update()
	{
		if (_triggered && !_exploded)
		{
			_beepTimer -= Time.deltaTime;
			_fuseTimer -= Time.deltaTime;

			if (_beepTimer <= 0)
			{
				AudioManager.Instance.FXPlayOneShot("mine_beep", 0.7f, 1f, 0f);
				_beepTimer = beepInterval;
			}
			if (_fuseTimer <= 0)
			{
				Explode();
			}
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		// A mine triggers once; later hits are ignored.
		if (_triggered) { return; }

		var colliderGameObject = collision.gameObject;
		if (colliderGameObject.tag.Equals("Ground")) { return; }
		if (colliderGameObject.tag.Equals("DriveableSurface")) { return; }

		if (NetworkServer.active) {
			NetworkIdentity netID = gameObject.GetComponent<NetworkIdentity>();
			// Without a NetworkIdentity the mine triggers only on the server.
			if (netID != null) {
				MyNetworkManager.ClientPlayers.ForEach(x => x.CallRpcTriggerMine(netID.netId));
			}
			Trigger();
		} else {
			Trigger();
		}
	}

	public bool IsTriggered { get { return _triggered; } }

	public void Trigger()
	{
		blinkerObj.SetActive(true);
		_triggered = true;
		Debug.Log("Mine Triggered");
	}

	private void Explode()
	{
		GameObject explosion = Instantiate(explosionPrefab, _transform.position, Quaternion.identity);
		explosion.transform.parent = _transform.parent;
		AudioManager.Instance.FXPlayOneShot("mine_explosion3", 1, UnityEngine.Random.Range(0.7f,1f), 0f);
		Destroy(gameObject);
		_exploded = true;
		GameManager.Instance.EveryplayManager.metadata.minesExploded++;

		Vector3 pos = _transform.position;
		Collider2D[] colliders = Physics2D.OverlapCircleAll(pos, explosionRadius);
		// A body with several colliders is pushed once.
		HashSet<Rigidbody2D> pushed = new HashSet<Rigidbody2D>();

		foreach (Collider2D col in colliders)
		{
			Rigidbody2D rb = col.GetComponent<Rigidbody2D>();
			if (rb != null && pushed.Add(rb))
			{
				Vector2 explosionVector = rb.position - (Vector2)_transform.position;
				float distance = explosionVector.magnitude;
				// Moving the vector 40 units up tilts the push upward while keeping the original
				// distance, e.g. a body at (30, 0) gives (30, 40), scaled to length 30: (18, 24).
				explosionVector = new Vector2(explosionVector.x,explosionVector.y+40);
				explosionVector = explosionVector.normalized * distance;

				// Bodies closer than 50 share a divisor of 20, so at distance 30 the force is
				// explosionForce times mass, divided by the ratio of Time.fixedDeltaTime to the
				// global fixed step, then by 20; farther bodies get less force the farther they
				// are.
				float forceDistance = explosionVector.magnitude < 50 ? 20 : explosionVector.magnitude;
				float force = (explosionForce * rb.mass) / (Time.fixedDeltaTime/Utils.GlobalConstants.FixedDeltaTime) / forceDistance;

				Vector2 vector = explosionVector.normalized * force;
				rb.AddForce(vector, ForceMode2D.Impulse);

				// Integer Random.Range(0,10) returns 0 to 9, so a tyre within 50 has a one-in-ten
				// chance of losing its joint.
				if (rb.name.StartsWith("Tyre") && UnityEngine.Random.Range(0,10) == 0 && explosionVector.magnitude < 50)
				{
					TyreBehaviour tyre = rb.GetComponent<TyreBehaviour>();
					if (tyre != null)
						tyre.BreakJoint();
				}
			}
		}
	}
}
