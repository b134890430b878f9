/*
 * Holds player settings and persists them through PlayerPrefs. Awake resets the defaults, then
 * loads all five saved values when a saved sound key exists and applies the sound level to
 * AudioListener.volume. set_OptionSave writes the values back.
 */
using UnityEngine;

public class Option : MonoBehaviour
{
	public const int MODE_BUTTON	= 0;
	public const int MODE_TOP_CLICK = 1;
	public const int MODE_AUTO 		= 2;

	public int shooting_mode			= MODE_BUTTON;
	public float gyro 	= 0.0f;
	public float sound	= 0.7f;
	public float speed	= 0.7f;
	public bool is_auto_shooting		= true;
	
	void Awake () {
		set_OptionLoad();
	}
	void set_OptionLoad () {
		this.sound	= 0.7f;
		this.speed	= 0.7f;
		this.shooting_mode = MODE_BUTTON;
		this.gyro	= 0.0f;
		this.is_auto_shooting	= true;
		
		// Only SF_SOUND is checked; a missing other key reads as the PlayerPrefs default of 0.
		// With no saved settings, the volume is left as it is.
		if (PlayerPrefs.HasKey("SF_SOUND")) {
			this.sound	= PlayerPrefs.GetFloat("SF_SOUND");
			this.speed	= PlayerPrefs.GetFloat("SF_SPEED");
			this.shooting_mode = PlayerPrefs.GetInt("SF_MODE");
			this.gyro	= PlayerPrefs.GetFloat("SF_GYRO");
			// Booleans are stored as 0 or 1, and any nonzero value loads as true.
			this.is_auto_shooting = PlayerPrefs.GetInt("SF_AUTO") == 0 ? false:true;
			AudioListener.volume = this.sound;
		}
	}
	public void set_OptionSave () {
		PlayerPrefs.SetFloat("SF_SOUND", this.sound);
		PlayerPrefs.SetFloat("SF_SPEED", this.speed);
		PlayerPrefs.SetInt("SF_MODE", this.shooting_mode);
		PlayerPrefs.SetFloat("SF_GYRO", this.gyro);
		PlayerPrefs.SetInt("SF_AUTO", this.is_auto_shooting == false ? 0:1);
		PlayerPrefs.Save();
	}
}
