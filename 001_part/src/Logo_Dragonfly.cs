/*
 * Shows a logo panel loaded from resources and removes it after about one second; the static view
 * call creates or destroys the one shared instance.
 */
using UnityEngine;

public class Logo_Dragonfly : MonoBehaviour {

	public UIPanel panel;

	public static Logo_Dragonfly instance = null;
	public static void view( bool flag ) {

		if( flag ) {
			if( instance != null ) return;
			GameObject o = (GameObject)Instantiate( Resources.Load("panel/logo_dragonfly") );
			instance = o.transform.Find("script").GetComponent<Logo_Dragonfly>();
			instance.panel.BringIn();
		} else {
			if( instance != null ) {
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject );
				instance = null;
			}
		}
	}

	float time_display;

	void Start() {
		panel.BringIn();
	}

	void Update() {

		time_display += Time.deltaTime;
		if( time_display >= 1.0f ) {
			view(false);
		}

	}

	public void btn() {
		// Jumps the timer to the one-second limit, so the next Update closes the logo.
		time_display = 1.0f;
	}
}
