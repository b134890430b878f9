/*
 * Shows a popup where the player types a codename to send a friend request. The static view call
 * creates or destroys the panel and keeps the one live instance. The OK handler checks the input
 * length, then sends the request and closes the panel.
 */
using UnityEngine;

public class Info_Friend_Add : MonoBehaviour {

	public UIPanel     panel;
	public UITextField textfiled;
	public SpriteText	title;
	public SpriteText	tab_title;

	public static Info_Friend_Add instance = null;
	/// <summary>
	/// Passing true while an instance already exists does nothing, so at most one panel is open at
	/// a time. Passing false when there is no instance also does nothing.
	/// </summary>
	public static void view(bool isflag) {
		if(isflag) {
			if(instance != null)
				return;
			GameObject go = ( GameObject )Instantiate( Resources.Load ("panel/info_friend_add"));
			instance = go.transform.Find("script").GetComponent<Info_Friend_Add>();
			
			instance.panel.BringIn();
			return;
		}

		//닫기.
		if(instance != null) {
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;			
		}
	}

	//확인 버튼, 클릭.
	public void btn_Ok() {
		//입력이 없음.
		int step = UI_Util.check_StringLen(textfiled.Text, Constant.LEN_CODENAME);		//10자리까지 이다.

		//입력이 없다.
		if( step == UI_Util.EMPTY ){
			if( UI_Popup.instance == null)
				UI_Popup.view( 0,  "--INFO--", Language.getStr("NONE_INPUT") );
			return;
		}
		//10자 이상이다.
		else if( step == UI_Util.OVER) {
			if( UI_Popup.instance == null)
				UI_Popup.view( 0,  "--INFO--", Language.getStr("LONG_ID") );
			return;
		}
		
		//네트워크 전송.
		UserData.instance.net.send_FriendAdd(textfiled.Text);

		UI_Main.instance.snd_yes.Play();
		view (false);
	}

	//취소 버튼, 클릭.
	public void btn_Exit() {
		view (false);
		UI_Main.instance.snd_no.Play();
	}



#region system
	public void Awake () {
		this.title.Text		= Language.getStr("TXT_FRIEND_ADD");
		this.tab_title.Text	= Language.getStr("TXT_FRIEND_CODENAME");
	}
#endregion
}
