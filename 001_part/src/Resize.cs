/*
 * Scales the object's x once in Awake to make up for the difference between the screen's aspect
 * ratio and 480x320.
 */
using UnityEngine;

public class Resize : MonoBehaviour
{
	private const float wid = 480.0f;
	private const float hei = 320.0f;
	void Awake () {
		float rwid = (float)Screen.width;
		float rhei = (float)Screen.height;
		
		// Example: on 1920x1080, (480*1080)/(320*1920) = 0.84375, so x scales by about 1.185.
		float cp_rate = (wid * rhei) / (hei * rwid);
		
		transform.localScale = new Vector3(1.0f/cp_rate, 1.0f, 1.0f);
	}
}
