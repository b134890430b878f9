/*
 * Pause menu panel kept as a single instance. view(true) instantiates the play_option prefab from
 * Resources and stores its script; view(false) dismisses the panel, and OnDisable destroys the
 * panel object. Each button plays a click sound and closes this menu, and does nothing if the menu
 * is already gone or while UI_Option.instance exists.
 */
using UnityEngine;

public class UI_PlayOption : MonoBehaviour {
	
	public UIPanel panel;
	public AudioSource snd_btn;
	public static UI_PlayOption instance = null;
	
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance != null) return;
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/play_option"));
			instance = obj.transform.Find("script").GetComponent<UI_PlayOption>();
		}
		else if(instance != null)
		{
			instance.panel.Dismiss();
			// Clearing instance lets a later view(true) build a fresh panel while the old one is
			// dismissed.
			instance = null;
		}
	}
	private void OnDisable()
	{
		Destroy(panel.gameObject);
	}
	private void Start()
	{
		panel.BringIn();	
	}
	public void btn_Resume()
	{
		if(instance == null) return;
		if(is_Display()) return;
		snd_btn.Play();
		view(false);
	}
	public void btn_Option ()
	{
		if(instance == null) return;
		if(is_Display()) return;
		snd_btn.Play();
		
		UI_OptionGame.view(true);
		view(false);
	}
	public void btn_Exit()
	{
		if(instance == null) return;
		if(is_Display()) return;
		snd_btn.Play();
		Main main = Main.instance;
		// In tutorial mode, exiting shows the tutorial popup instead of the exit confirmation.
		if(Tutorial.instance != null && Tutorial.instance.IS_TUTO)
		{
			Tutorial.instance.set_Tutorial_Popup();
		}
		else
		{
			UI_Popup.view(new EZValueChangedDelegate(UI_Control.instance.popup_Select), "EXIT", Language.getStr("EXIT_GAME"));
		}
		
		view(false);
	}
	public bool is_Display()
	{
		if(UI_Option.instance != null) return true;
		return false;
	}
}
