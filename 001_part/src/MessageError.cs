/*
 * Shows a timed error message on one shared panel loaded from resources; view opens or closes it,
 * and Update counts down each frame, closing it once time runs out.
 */
using UnityEngine;

public class MessageError : MonoBehaviour {

	public UIPanel panel;
	public SpriteText txt;
	public float time_display;
	public string send_msg=string.Empty;
	
	public static MessageError instance = null;
	
	public static void view(bool isflag,string str){
		
		
		if(isflag){
			if(instance == null){
				GameObject _obj =(GameObject)Instantiate (Resources.Load ("panel/MessageError"));
				
				instance= _obj.transform.Find("script").GetComponent<MessageError>();

				
			}
			
			// An open panel is reused, with its text replaced and its countdown restarted.
			instance.send_msg = str;
			instance.time_display = 3;
			instance.panel.BringIn();
			
		}else{
			if(instance != null){
				instance.panel.Dismiss();
				DestroyImmediate (instance.panel.gameObject);
				instance = null;
			}
		}
	}
	
	/// <summary>
	/// Does nothing while a message is showing, so the first message keeps its text and time.
	/// </summary>
	public static void view(string str,float _time){
		
		if( instance != null ){
			return;
		}
		
		
		GameObject _obj =(GameObject)Instantiate (Resources.Load ("panel/MessageError"));
		
		instance= _obj.transform.Find("script").GetComponent<MessageError>();
		
		instance.send_msg = str;
		instance.time_display = _time;
		instance.panel.BringIn();
		
	}
	
	void Update () {
		time_display -= Time.deltaTime;
		txt.Text=send_msg;
		
		if(instance != null){
			if( time_display<0 ){
				view( false,null);
			}
		}

	}
}
