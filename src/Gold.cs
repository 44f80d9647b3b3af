/*
 * A falling item of the red-packet game: type 1 a red packet or coin worth money, 0 an explosion
 * charm, 2 a bomb. It falls straight down and is removed once it is below bottom.
 */
using UnityEngine;

public class Gold : MonoBehaviour {

	public int type;
	public float money;
	public float speed = 200;
	public float bottom;

	void Update () {
		transform.position += Vector3.down * speed * Time.deltaTime;
		if (transform.position.y < bottom) {
			Destroy (gameObject);
		}
	}
}
