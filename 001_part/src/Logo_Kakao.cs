/*
 * Same one-second logo panel, loaded from "panel/logo_kakao", with a static field that guards
 * against a second copy. This view(true) brings the panel in as soon as it is created, and Start
 * calls BringIn again. Update, or a press of btn, leads to view(false), which dismisses and
 * destroys the panel and clears the field.
 */
using UnityEngine;

public class Logo_Kakao : MonoBehaviour
{
	public static Logo_Kakao instance = null;
	public static void view(bool flag)
	{
		if (flag)
		{
			if (instance!=null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/logo_kakao"));
			instance = obj.transform.Find("script").GetComponent<Logo_Kakao>();
			instance.panel.BringIn();
		}
		else
		{
			if (instance != null)
			{
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
			}
		}
	}

	public UIPanel panel;
	float time_display;

	// Use this for initialization
	void Start () 
	{
		panel.BringIn();
	}
	
	// Update is called once per frame
	void Update () 
	{
		time_display += Time.deltaTime;
		if (time_display >= 1f)
		{
			Logo_Kakao.view(false);
		}
	}

	public void btn() 
	{
		time_display = 1f;
	}
}
