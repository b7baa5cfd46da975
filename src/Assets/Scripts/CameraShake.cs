/*
 * Jitters a transform around the local position it had in Awake. ShakeCamera sets a shake value
 * that both scales the random offset and counts down at decreaseFactor per second. With shake 1
 * and shakeAmount 0.7, offsets start at up to 0.7 units and shrink to nothing over one second;
 * after that the position is pinned back every frame.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

	public Transform camTransform;
	public float shakeAmount = 0.7f;
	public float decreaseFactor = 1.0f;

	Vector3 originalPos;
	float shake;
	void Awake () {
		if (camTransform == null) {
			camTransform = GetComponent (typeof(Transform)) as Transform;
		}
		originalPos = camTransform.localPosition;
	}

	public void ShakeCamera (float time) {
		shake = time;
	}
	void Update () {
		if (shake > 0) {
			camTransform.localPosition = originalPos + Random.insideUnitSphere * (shakeAmount * shake);
			shake -= Time.deltaTime * decreaseFactor;
		} else {
			shake = 0f;
			camTransform.localPosition = originalPos;
		}
	}
}
