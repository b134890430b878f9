/*
 * Logo panel loaded from "panel/logo_tormerix" that stays up for three seconds. view(true) creates
 * it once, Start brings it in, and Update calls view(false) when the timer reaches three. btn
 * jumps the timer to three so the panel closes on the next frame.
 */
using UnityEngine;

public class Logo_TORMERIX : MonoBehaviour
{
	public static Logo_TORMERIX instance = null;
	public static void view(bool flag)
	{
		if (flag)
		{
			if (instance!=null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/logo_tormerix"));
			instance = obj.transform.Find("script").GetComponent<Logo_TORMERIX>();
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
	public SpriteText txt;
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
		if (time_display >= 3)
		{
			Logo_TORMERIX.view(false);
			
		}
	}

	public void btn() 
	{
		// Must match the threshold in Update for an early close.
		time_display = 3;
	}
}
