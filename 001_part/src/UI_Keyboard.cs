/*
 * Wraps the iPhone on-screen keyboard in a single panel that mirrors the typed text with a
 * trailing underscore. Callers open it with an initial string and a TYPE code, poll is_Done and
 * getString, and read get_Type to route the input. Once the keyboard reports done, the panel
 * closes itself after about three more seconds, and disabling it destroys the panel.
 */
using UnityEngine;

public class UI_Keyboard : MonoBehaviour {

	public const int TYPE_CHAT = 1;
	public const int TYPE_CODENAME = 2;
	public const int TYPE_SEARCH = 3;
	public const int TYPE_CHEAT = 10;
	public const int TYPE_LETTER_SENDER = 20;
	public const int TYPE_LETTER_INFO = 21;
	public const int TYPE_CLAN_NAME = 30;

	public UIPanel panel;
	public SpriteText text;
	public iPhoneKeyboard keyboard;
	public int TYPE;
	
	public string txt_input = string.Empty;
	public bool is_input;

	bool isDone;
	float time_Done;

	public static UI_Keyboard instance = null;
	public static void view( bool isflag, string str, int type ) {

		if( isflag ) {
			if( instance != null ) return;
			GameObject o = (GameObject)Instantiate( Resources.Load("panel/keyboard") );
			instance = o.transform.Find("script").GetComponent<UI_Keyboard>();
			instance.TYPE = type;
			if(str != null ) 
				instance.txt_input = str;
		} else {
			if( instance != null ) {
				instance.panel.Dismiss();
				// Hides the native keyboard along with the panel.
				if( instance.keyboard != null ) instance.keyboard.active = false;
				instance = null;
			}
		}

	}

	void OnDisable() {
		Destroy( panel.gameObject );
	}

	void Start() {
		panel.BringIn();
		// The native keyboard opens only in Start, after view has set txt_input, so it starts with
		// the given text.
		if( keyboard == null ) {
			keyboard = iPhoneKeyboard.Open( txt_input, iPhoneKeyboardType.Default );
		}
	}

	void Update() {

		set_Phone();

	}

	void set_Phone() {
		if( keyboard != null ) {
			txt_input = keyboard.text;
			if( keyboard.done ) {
				isDone = true;
				time_Done += Time.deltaTime;
			}

			text.Text = getString() + "_";
		}

		if( time_Done > 3.0f ) {
			view( false, null, 0 );
		}

	}

	void set_Pc() {
		if( is_input ) {
			isDone = true;
			time_Done += Time.deltaTime;
		}

	}

	public void setString( string str ) {
		txt_input = str;
	}
	
	public string getString() {
		return txt_input;
	}

	public bool is_Done() {
		return isDone;
	}

	public int get_Type() {
		return TYPE;
	}
	
}
