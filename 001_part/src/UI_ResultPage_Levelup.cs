/*
 * Single-instance level-up overlay opened from the result page. When a play_resultpage(Clone)
 * object exists, view(true) parents the overlay under it, so destroying the page also destroys the
 * overlay.
 */
using UnityEngine;

public class UI_ResultPage_Levelup : MonoBehaviour {
	
	public UIPanel panel;
	public UIPanel panel_back;
	public UIPanel panel_text;

	public static UI_ResultPage_Levelup instance = null;
	
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance != null) return;
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/play_resultpage_levelup"));
			instance = obj.transform.Find("script").GetComponent<UI_ResultPage_Levelup>();
			
			GameObject page = GameObject.Find("play_resultpage(Clone)");
			if(page != null)
				obj.transform.parent = page.transform;

			instance.panel.BringIn();
		}
		else if(instance != null)
		{
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}

	public void Start()
	{
		// Brings in the back and text sub-panels alongside the main panel that view brings in.
		panel_back.BringIn();
		panel_text.BringIn();
	}
}
