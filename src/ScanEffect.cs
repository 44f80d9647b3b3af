/*
 * Sweeps the overlay down at 1000/3 units per second from local y 500, jumping back to the top
 * once it passes y -500.
 */
using UnityEngine;

public class ScanEffect : MonoBehaviour {
    Vector3 endPosition = new Vector3(0, -500f, 0);
    Vector3 startPosition = new Vector3(0, 500, 0);
    float speed = 1000f / 3;
    void OnEnable() {
        transform.localPosition = startPosition;
    }

    void OnDisable() { }

    void Update() {
        if (transform.localPosition.y < endPosition.y) {
            transform.localPosition = startPosition;
        } else {
            transform.localPosition -= new Vector3(0f, Time.deltaTime * speed, 0);
        }
    }
}
