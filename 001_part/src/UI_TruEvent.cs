/*
 * Shows one event panel, opened from the lobby's OnEnable, which closes itself once the lobby goes
 * inactive. A click opens a yes/no popup. Yes starts a coroutine that requests the event URL with
 * the user's id appended, shows the error or response text in a popup, then hides and destroys
 * this panel.
 */
using UnityEngine;
using System.Collections;

public class UI_TruEvent : MonoBehaviour
{
	
	static public UI_TruEvent instance = null;

	static public void view(bool is_flag)
	{
		if(is_flag)
		{
			if(instance != null) return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/lobby_thevent")); 
			instance = obj.transform.Find("script").GetComponent<UI_TruEvent>();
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

	void Start ()
	{
		// Any loading bar is hidden once this panel starts.
		LoadingBar.view(false);
	}
	
	void Update ()
	{
		if(!UI_Lobby.instance.is_active) view(false);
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
			UI_Main.instance.snd_yes.Play();
			StartCoroutine( queryEvent() );
			Debug.Log("TRUEH url = "+Constant.WWW_EVENT_TH+UserData.instance.my_data.id);
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}	
	}
	
	IEnumerator queryEvent()
	{
		WWW www = new WWW( Constant.WWW_EVENT_TH + UserData.instance.my_data.id );
        // Waits until the request finishes, so the error and text are read only after that.
        yield return www;

        // A non-null error takes precedence, and the response text is shown only when no error
        // came back.
        if (www.error != null)  {
				UI_Popup.view(0, "-INFO-", www.error );
       	} else if( www.text != null )    {
				UI_Popup.view(0, "-INFO-", www.text );
        }
        
        // The panel closes after the result popup opens, on both success and error.
        view( false );
        www.Dispose();
        www = null;
	}
}
