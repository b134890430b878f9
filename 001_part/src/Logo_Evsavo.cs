/*
 * Shows a logo panel once, loaded from the "panel/logo_evsavo" resource, and keeps its component
 * in a static field. view(true) does nothing while a panel exists. Start brings the panel in,
 * Update closes it after one second, and btn makes the next frame close it. view(false) dismisses
 * and destroys the panel and clears the field so it can be shown again.
 */
using UnityEngine;

public class Logo_Evsavo : MonoBehaviour
{
	public static Logo_Evsavo instance = null;
	public static void view(bool flag)
	{
		if (flag)
		{
			if (instance!=null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/logo_evsavo"));
			// The component sits on the prefab's child named "script", not on its root.
			instance = obj.transform.Find("script").GetComponent<Logo_Evsavo>();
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
			Logo_Evsavo.view(false);
		}
	}

	public void btn() 
	{
		time_display = 1f;
	}
}
