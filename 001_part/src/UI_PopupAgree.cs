/*
 * Shows a terms agreement popup with a checkbox. Pressing OK with the box unchecked opens an info
 * popup; with it checked, OK stores a preference flag and closes the popup.
 */
using UnityEngine;

public class UI_PopupAgree : MonoBehaviour {

	public UIPanel panel;
	public UIStateToggleBtn btn_check;
	public SpriteText txt_title;
	public SpriteText txt_agree;

	public static UI_PopupAgree instance = null;
	
	public static void view(bool isflag) {

		if( isflag ) {
			if( instance != null ) return;
			GameObject o = (GameObject)Instantiate( Resources.Load("panel/popup_agree") );
			instance = o.transform.Find("script").GetComponent<UI_PopupAgree>();
			instance.panel.BringIn();

		} else {
			if( instance != null ) {
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject );
				instance = null;
			}
		}
	}

	public void btn_Ok() {

		// State 0 of the toggle is treated as unchecked, so the popup stays open until the box is
		// ticked.
		if( btn_check.StateNum == 0 ) {
			UI_Popup.view( 0, "--INFO--", Constant.TXT("MSG_USER_AGREE","약관에 동의하셔야 계속 진행 할 수 있습니다" ));
		} else {
			PlayerPrefs.SetString("MIN","1");
			view( false );
		}

	}

	void Awake() {
		txt_title.Text = Constant.TXT("TXT_AGREE_TITLE");
		txt_agree.Text = Constant.TXT("TXT_AGREE_CHECKBOX");
		
	}
	


}
