/*
 * Keeps the lobby background panel, with background music and a preview character spawned under a
 * set anchor. Each frame it hides the character while channel, room, help or option screens are
 * up, and otherwise dresses it from the local player's equipment list. view(true) creates the
 * panel once and brings it in on every call, while view(false) only dismisses it and keeps the
 * instance.
 */
using UnityEngine;

public class UI_Back : MonoBehaviour {

	public UIPanel panel;
	public GameObject character;
	public Character script_character;

	public AudioSource bgm;

	public GameObject player_lobby_prefab;
	public Transform  player_position;

	public static UI_Back instance = null;
	public static void view( bool isflag ) {

		if( isflag ) {
			if( instance == null ) {
				GameObject o = (GameObject)Instantiate( Resources.Load("panel/lobby_back") );
				instance = o.transform.Find("script").GetComponent<UI_Back>();
			}

			instance.panel.BringIn();

		} else {
			if( instance != null ) {
				instance.panel.Dismiss();							
			}
		}
	}

	void OnEnable() {

		bgm.Play();

	}

	public bool isActive() {
		return gameObject.active;
	}

	void Awake() {
		
		// The character is spawned once per panel, parented to the anchor and turned 180 degrees
		// about Y at unit scale.
		GameObject player = (GameObject)Instantiate( player_lobby_prefab );
		player.transform.position = player_position.position;
		player.transform.parent = player_position;
		character = player;
		player.transform.localScale = new Vector3( 1f, 1f, 1f );
		player.transform.eulerAngles = new Vector3(0, 180, 0 );	
		script_character = player.transform.GetComponent<Character>();
	}


	void Update() {

		character.animation.Play("IDLE3");

		// information
		UI_Main main = UI_Main.instance;
		ST_PLAYER data = UserData.instance.my_data;

		// null-exception
		if(main == null ) main = UI_Main.instance;

		// A missing channel or room screen counts the same as an active one, so the character
		// stays hidden until both exist and are inactive.
		if( UI_Channel.instance == null || UI_Channel.instance.isActive() ) {

			if( character.active ) 
				character.SetActiveRecursively(false);
			return;

		} else if (UI_Room.instance == null || UI_Room.instance.isActive() ) {

			if( character.active ) 
				character.SetActiveRecursively(false);
			return;

		} else if( UI_Help.instance != null ) {

			if( character.active ) 
				character.SetActiveRecursively(false);
			return;
	
		} else if( UI_Option.instance != null ) {

			if( character.active ) 
				character.SetActiveRecursively(false);
			return;
	
		}
		

		script_character.set_Data_( data.ELIST );
		if( !character.active ) 
			character.SetActiveRecursively(true);

	}

}
