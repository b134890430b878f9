/*
 * Shows a single exit confirmation panel. Start fills in the texts and hides the input field. Yes
 * closes the panel and calls UserData.Quit, and Cancel plays a sound and closes it. On the Title
 * scene the field can be revealed so that typed text can switch the server list.
 */
using UnityEngine;

public class UI_Quit : MonoBehaviour {

	public static UI_Quit instance = null;
	public static void view(bool isflag) {
		if(isflag)
		{
			if(instance != null) return;
			GameObject prefab = (GameObject) GameObject.Instantiate(Resources.Load("panel/quit"));
			instance = prefab.transform.Find("script").GetComponent<UI_Quit>();
			instance.panel.BringIn();
		}
		else
		{
			if(instance != null) {
				instance.panel.Dismiss();
				// Destroys the object holding this script, not panel's object.
				DestroyImmediate(instance.gameObject);
				instance =null;
			}
		}
	}
	public UIPanel panel;
	public UITextField tf;
	public SpriteText	txt_title;
	public SpriteText 	txt_desc;	
	

	// Use this for initialization
	void Start () {
		txt_title.Text = Language.getStr("TXT_EXIT_GAME_TITLE");
		txt_desc.Text	= Language.getStr("TXT_EXIT_GAME_INFO");		
		tf.gameObject.SetActiveRecursively(false);	
	}
	
	public void btn_Yes() {
		if(instance == null) return;
		view(false);		
		UserData.instance.Quit();
	}
	public void btn_Cancel() {
		if(instance == null) return;
		if(UI_Main.instance != null) UI_Main.instance.snd_no.Play();
		view(false);
	}
	
	public void MyCustomLogout(string message) {
		Debug.Log("My Logout : " + message);
	}
	
	public void btn_Active() {
		if(Application.loadedLevelName != "Title") return;
		tf.gameObject.SetActiveRecursively(true);
	}
	
	public void btn_Cheat() {
		// A matching entry swaps the server list and points Net.IP_LOGIN at its first address;
		// other text changes nothing.
		if(tf.Text == "tdev") {
			Constant.Servers 	= Constant.Thi_Alpa;
			Net.IP_LOGIN		= Constant.Servers[0];			
		} else if(tf.Text == "kdev") {
			Constant.Servers 	= Constant.Thi_Dev;
			Net.IP_LOGIN		= Constant.Servers[0];			
		}
	}
}
