/*
 * Shows one login panel from resources; OK sends the typed id and password through the network
 * object and shows a loading bar for five seconds, and hiding dismisses and destroys the panel.
 */
using UnityEngine;

public class UI_Certify_Min : MonoBehaviour
{
	static public UI_Certify_Min instance = null;

	static public void view(bool isflag)
	{
		if(isflag) {
			// A show call while the panel exists does nothing, so at most one instance lives at a
			// time.
			if(instance != null) return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/lobby_certify_min")); 
			
			instance = obj.transform.Find("script").GetComponent<UI_Certify_Min>(); 
			instance.panel.BringIn();
			
		} else {
			if(instance != null)
			{
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
			}
		}
	}
	
	public UIPanel		panel;
	public UITextField	tf_id;
	public UITextField	tf_pass;	
	
	public void btn_Ok()
	{
		string id   = tf_id.Text;
		string pass = tf_pass.Text;		
		UserData.instance.net.send_Certify(0, id, pass);		
		LoadingBar.view(5.0f);
	}
}
