/*
 * Shows a rating prompt panel over the lobby, and the panel closes itself once the lobby goes
 * inactive. A click opens a yes/no popup. Yes writes the COMMENT pref, plays a sound, closes the
 * panel and opens the event URL with the user's id, and later show calls then hide instead of
 * opening.
 */
using UnityEngine;

public class UI_Comment : MonoBehaviour
{
	
	static public UI_Comment instance = null;

	static public void view(bool is_flag)
	{
		if(is_flag)
		{
			if(instance != null) return;
			
			// Yes in popup_Select writes this pref, and once it exists a show request becomes a
			// hide.
			if( PlayerPrefs.HasKey("COMMENT") )	{
			    view( false );
			    return;
			}
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/lobby_comment")); 
			instance = obj.transform.Find("script").GetComponent<UI_Comment>();
		}
		else
		{
			if(instance != null)
			{
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
			}
		}
	}

	public UIPanel panel;
	
	public Transform ballon_txt;
	/// <summary>
	/// Frames left before the balloon hint hides; Update decrements it on each frame the hint is
	/// visible.
	/// </summary>
	int ballon_Count = 200;
	
	
	void Start ()
	{
		
	}
	
	void Awake()
	{
		
	}
	
	void Update ()
	{
		if(!UI_Lobby.instance.is_active) view(false);
		else if( ballon_txt.gameObject.active )	{
			// Post-decrement compares the old value, so starting from 200 the hint hides on the
			// 202nd visible frame.
			if( ballon_Count-- < 0 ) ballon_txt.gameObject.SetActiveRecursively(false);
		}
	}
	
	
	public void btn_Click()
	{
		Debug.Log("button click!!!");
		UI_Popup.view(new EZValueChangedDelegate(popup_Select), "-INFO-", Language.getStr("MSG_RATING"));
	}
	
	public void popup_Select(IUIObject obj)
	{
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;
		UI_Main ui_m = UI_Main.instance;
		
		if(btn.name == "yes")
		{
			PlayerPrefs.SetInt("COMMENT", 0 );
			UI_Main.instance.snd_yes.Play();
			
			// For user id 123 this builds "?VENDER=AN&ID=123", which is then appended to the event
			// base URL.
			string strUrl = "?VENDER="+"AN"+"&ID="+UserData.instance.my_data.id;
			view(false);
			Application.OpenURL(Constant.WWW_EVENT+strUrl);
			Debug.Log("comment url = "+Constant.WWW_EVENT+strUrl);
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}
		
		// The popup closes on both answers.
		UI_Popup.view(false);
	}
}
