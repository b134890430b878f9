/*
 * Shows one modal popup panel loaded from Resources, either as a one-button confirm whose action
 * depends on a type code or as a yes/no choice that sends both buttons to the caller's delegate.
 * The static view overloads keep at most one live popup: a new request first closes the old one,
 * and view(false) unhooks delegates, dismisses the panel and destroys it. Opening a popup also
 * hides the loading bar and the cash popup.
 */
using UnityEngine;
using System.Collections;

public class UI_Popup : MonoBehaviour
{
	//	팝업 타입
	public  const   int POPUP_DISCONNECT    = 1;	    //  게임 중지 하시겠습니까?
	public  const	int POPUP_BROWSER	    = 20;		//	업데이트 하겠습니까?
	public	const	int POPUP_QUIT		    = 30;		//	게임을 종료 하시겠습니까?
	public	const	int POPUP_STORERESET    = 40;		//	상점에 버전 업데이트를 해야합니다.

	public UIPanel		panel;
	public	SpriteText  msg_title;
	public	SpriteText	msg_info;
	public	UIBtnChangePanel btn_yes;
	public	UIBtnChangePanel btn_no;
	public	UIBtnChangePanel btn_ok;

	public	int			popup_type = 0;
	/// <summary>
	/// Stored and read only through set_Data and get_Data; nothing else in this class uses it.
	/// </summary>
	int					data = 0;
	public	EZValueChangedDelegate	del_ok;
	public	EZValueChangedDelegate	del_select;

	public	static	UI_Popup instance   = null;
	/// <summary>
	/// The component is found on a child named "script" of the cloned prefab, and instance is set
	/// before _set_Confirm runs.
	/// </summary>
	public static void	view(int type, string title, string msg)
	{
		if(instance != null){
			view(false);
		}
		GameObject  temp    = (GameObject)Instantiate(Resources.Load("panel/popup"));
		instance  = temp.transform.Find("script").GetComponent<UI_Popup>();
		instance.panel.BringIn();
		instance._set_Confirm(type, title, msg);
	}
	public static void	view(EZValueChangedDelegate del, string title, string msg)
	{
		if(instance != null){
			view(false);
		}
		GameObject  temp    = (GameObject)Instantiate(Resources.Load("panel/popup"));
		instance = temp.transform.Find("script").GetComponent<UI_Popup>();
		instance.panel.BringIn();
		instance._set_Select(del, title, msg);
	}

	/// <summary>
	/// Passing true does nothing; only false closes. Clearing instance lets the next view call
	/// build a fresh panel.
	/// </summary>
	public static void	view(bool isflag)
	{
		if(isflag || instance == null) return;
		if(instance.del_ok != null)
		{
			instance.btn_ok.RemoveValueChangedDelegate(instance.del_ok);
		}
		if(instance.del_select != null)
		{
			instance.btn_yes.RemoveValueChangedDelegate(instance.del_select);
			instance.btn_no.RemoveValueChangedDelegate(instance.del_select);
		}
		instance.panel.Dismiss();
		DestroyImmediate(instance.panel.gameObject);
		instance = null;
	}

	public	void _set_Select(EZValueChangedDelegate del, string title, string msg)
	{
		msg_title.Text = title;
		msg_info.Text = msg;

		del_select  = del;
		btn_yes.SetValueChangedDelegate(del_select);
		btn_no.SetValueChangedDelegate(del_select);
		btn_yes.transform.gameObject.active = true;
		btn_no.transform.gameObject.active = true;
		btn_ok.transform.gameObject.active = false;

		// del_ok also holds the choice delegate, so closing removes it from btn_ok too.
		del_ok = del;

		LoadingBar.view(false);
		Popup_Cash.view(false, null);
	}
	public	void _set_Confirm(int type, string title, string msg)
	{
		popup_type	=	type;
		msg_title.Text  = title;
		msg_info.Text   = msg;
		
		del_ok		=   new EZValueChangedDelegate(btn_PopupConfirm);
		btn_ok.SetValueChangedDelegate(del_ok);

		btn_yes.transform.gameObject.active = false;
		btn_no.transform.gameObject.active = false;
		btn_ok.transform.gameObject.active = true;

		LoadingBar.view(false);
		Popup_Cash.view(false, null);
	}
	/// <summary>
	/// A type not listed runs no action but still plays the click sound and closes; for example,
	/// type 20 opens the update address and quits.
	/// </summary>
	public	void	btn_PopupConfirm(IUIObject obj)
	{
		switch(popup_type)
		{
		case POPUP_DISCONNECT:
			LoadingBar.view(true);
			Application.LoadLevel("Logo");
			break;
		case POPUP_BROWSER:		//	업데이트 하겠습니까?
			Application.OpenURL(Constant.WWW_UPDATE_APP);
			Application.Quit();
			break;
		case POPUP_QUIT:		//	게임을 종료 하시겠습니까?
			UserData.instance.Quit();
			Debug.Log("Application.Quit!!!!!!");
			break;
		case POPUP_STORERESET :		//	상점에 버전 업데이트를 해야합니다.
			Application.OpenURL("market://search?q=");
			Application.Quit();
			break;
		}
		if(UI_Main.instance != null)
		{
			UI_Main.instance.snd_check.Play();
		}
		view(false);
	}
	IEnumerator set_Title()
	{
		yield	return	new WaitForSeconds(0.1f);
	}
	public	int	get_Type()
	{
		return	popup_type;
	}
	public	void	set_Data(int tar)
	{
		data	=	tar;
	}
	public	int	get_Data()
	{
		return	data;
	}
	
	/// <summary>
	/// Awake runs during Instantiate, before the _set_ methods overwrite the title, so this
	/// localized text is only a default.
	/// </summary>
	void	Awake()
	{
		msg_title.Text	=	Language.getStr("TXT_NOTICE");
	}
}
