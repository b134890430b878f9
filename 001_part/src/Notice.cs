/*
 * Shows one timed notice panel at a time. view(true, ...) dismisses any current panel, creates the
 * prefab and sets a countdown of t seconds. Update counts it down each frame, rewrites the text
 * and calls view(false) once it drops below zero. OnDisable then destroys the panel object.
 */
using UnityEngine;

public class Notice : MonoBehaviour
{
	public static Notice instance = null;
	
	public UIPanel 	panel;
	public SpriteText txt;
	public string send_msg = string.Empty;
	//================================================================================
	private float time_display;
	public static void view(bool isflag, string str, float t) {
		if (isflag) {
			if (instance != null) {
				// The old panel goes first, so instance always points at the newest notice.
				view(false, null, 0);
			}
			GameObject go 	= (GameObject) Instantiate(Resources.Load("panel/notice"));
			instance 		= go.transform.Find("script").GetComponent<Notice>();
			instance.send_msg			= str;
			instance.time_display 		= 0;
			instance.time_display 		= t;
			instance.panel.BringIn();
		}
		else if(instance != null)
		{
			instance.panel.Dismiss();
			instance = null;
		}
	}
	void OnDisable() {
		Destroy(panel.gameObject);
	}
	void Update()
	{
		this.time_display -= Time.deltaTime;
		txt.Text = this.send_msg;
		if (this.time_display < 0){
			view(false, null, 0);
		}
	}
}
