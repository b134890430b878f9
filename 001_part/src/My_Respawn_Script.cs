/*
 * Shows a respawn bar while the player's don't-hit time counts down and removes it once that time,
 * the play time or the main object ends.
 */
using UnityEngine;

public class My_Respawn_Script : MonoBehaviour {
	public static My_Respawn_Script instance = null;
	public UIProgressBar bar;
	public UIPanel panel;
	
	/// <summary>
	/// true builds the prefab only once; false dismisses the panel, destroys its object and clears
	/// instance so a later call can build it again.
	/// </summary>
	public static void view(bool isflag){
		if(isflag){
			if(instance != null)return;

			GameObject tmp = (GameObject)GameObject.Instantiate(Resources.Load("Particle/my_respawn"));
			
			instance = tmp.transform.Find("script").GetComponent<My_Respawn_Script>();
		}else{
			if(instance == null)return;
			
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	void Start () {
		
	}
	
	void Update () {
		float dht = Main.instance.get_Player().get_DontHitTime();
		// Without UI_Control the play time counts as zero, which hides the bar.
		float tpt = (UI_Control.instance==null)?0:UI_Control.instance.PLAY_TIME;
		bool visible = true;
		if(dht>0){
			// A full bar is 5 seconds: 2.5 remaining fills it halfway.
			bar.Value = dht / 5.0f;
		}
		if(dht<=0)	visible = false;
		if(tpt<=0)	visible = false;
		if(!Main.instance.gameObject.active) visible = false;
		
		if(!visible){
			My_Respawn_Script.view(false);
		}
	}
}
