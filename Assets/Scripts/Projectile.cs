/*
 * Stays still until move sets mustMove, then travels along its local up axis at speed. It destroys
 * itself once no camera renders it, or on any collision, after sending "die" to whatever it hit.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
	bool mustMove = false;
	public float speed = 0;
	
	void Start () {
		
	}
	
	void Update () {
		if (mustMove) {
			transform.Translate(Vector3.up*Time.deltaTime*speed);
			if (renderer.isVisible == false) {
				Destroy(gameObject);
			}
		}
	}
	
	private void move() {
		mustMove = true;
	}
	
	void OnCollisionEnter(Collision collision) {
		// DontRequireReceiver means objects without a die method raise no error.
		collision.gameObject.SendMessage("die", SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
