/*
 * Shows a single invitation alert panel that carries a room id and a message and counts down ten
 * seconds. Tapping it opens a selection popup set to that room id. view(true) creates it only when
 * none exists, view(false) dismisses it, and disabling destroys the panel object.
 */
using UnityEngine;

public class UI_Alarm : MonoBehaviour {

	public UIPanel panel;
	public SpriteText text;
	public float active_time;
	
	int room_id;
	string	message;

	static UI_Alarm instance = null;
	public static void view( bool isflag,  int rid, string msg ) {

		if( isflag ) {
			if( instance != null ) return;
			GameObject o = (GameObject)Instantiate( Resources.Load("panel/lobby_invite") );
			instance = o.transform.Find("script").GetComponent<UI_Alarm>();
			instance.room_id = rid;
			instance.message = msg;

		} else {
			if( instance != null ) {
				instance.panel.Dismiss();
				instance = null;
			}
		}

	}

	void OnDisable() {
		Destroy( panel.gameObject );
	}

	void Start() {
		active_time = 10.0f; 
		panel.BringIn();
	}

	void Update() {
		text.Text = Language.getStr("INVITATION");
		active_time = Mathf.Max( 0, active_time - Time.deltaTime );
		if( active_time == 0 ) {
			if( instance != null ) {
				view( false, 0, null );
			}
			gameObject.active = false;
		}

		// Cuts the countdown to zero whenever the main UI reports no pending invite, so the alert
		// closes on the next frame.
		if( UI_Main.instance.is_Invite() == false ) {
			active_time = 0.0f;
		}

	}

	public void btn_Alarm() {

		if( instance == null ) return;

		UI_Popup.view( UI_Lobby.instance.popup_Select,"Invitation", message );
		UI_Popup.instance.set_Data( room_id );
		view( false, 0, string.Empty );
	
	}

	
}
