/*
 * Shows a short kill banner (double, multi, special-force, grenade or headshot kill) together with
 * its voice clip. Each view(true) dismisses any current banner, instantiates a fresh play_effect
 * panel, activates only the child for the given type and plays the sound through
 * UI_Control.instance, which must already exist. The instance counts its time field down and hides
 * itself once it drops below zero. Disabling the script destroys the panel object.
 */
using UnityEngine;

public class UI_KillEffect : MonoBehaviour 
{
	public const int COMBO2   = 1;
	public const int COMBO3   = 2;
	public const int COMBO4   = 3;
	public const int GRENADE  = 4;
	public const int HEADSHOT = 5;

	public UIPanel panel;
	public Transform combo2;
	public Transform combo3;
	public Transform combo4;
	public Transform grenade;
	public Transform headshot;
	public AudioSource audio_source;

	public float time = 3.0f;

	private static UI_KillEffect instance = null;
	public static void view(bool isflag, int type)
	{
		if(isflag == true)
		{
			// A new banner replaces the current one rather than waiting for it.
			if(instance != null)
			{
				instance.panel.Dismiss();
				instance = null;
			}

			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/play_effect"));
			instance = obj.transform.Find("script").GetComponent<UI_KillEffect>();
			
			instance.panel.BringIn();

			instance.set_Flag(type);
		}
		else
		{
			if(instance != null)
			{
				instance.panel.Dismiss();
				instance = null;
			}
		}
	}

	void OnDisable()
	{
		Destroy(panel.gameObject);
	}

	void Update()
	{
		if(instance == null)
			return;


		// Once time is below zero it is not counted down or dismissed again.
		if(time < 0)
			return;

		time -= Time.deltaTime;
		if(time < 0)
		{
			view(false, 0);
		}

	}

	void set_Flag(int type)
	{
		combo2.gameObject.active = false;
		combo3.gameObject.active = false;
		combo4.gameObject.active = false;
		grenade.gameObject.active = false;
		headshot.gameObject.active = false;

		// An unknown type leaves all five banners hidden and plays no sound.
		switch(type)
		{
			case COMBO2:   
				combo2.gameObject.active = true;
				play_Sound("sound/game/doublekill");
				break;

			case COMBO3:   
				combo3.gameObject.active = true;
				play_Sound("sound/game/multikill");
				break;

			case COMBO4:   
				combo4.gameObject.active = true;
				play_Sound("sound/game/specialforcekill");
				break;

			case GRENADE:  
				grenade.gameObject.active = true;
				play_Sound("sound/game/grenadekill");
				break;

			case HEADSHOT: 
				headshot.gameObject.active = true;
				play_Sound("sound/game/headshotkill");
				break;
		}

	}
	
	void play_Sound(string str)
	{
		UI_Control.instance.play_SoundVoice(str);
	}
}
