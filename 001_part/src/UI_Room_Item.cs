/*
 * Shows the room's nine item slots and redraws each one every frame as usable, not owned or
 * disabled, from the current room mode and the local player's item counts. isUse decides mode
 * support, isHave reads the count, and get_DisplayType combines the two for both the icons and the
 * info panel. Tapping a slot moves an info panel beside it with the item's description, a reason
 * label when it can't be used and the owned count, then hides the panel three seconds later.
 */
using UnityEngine;
using System.Collections;

public class UI_Room_Item : MonoBehaviour {

	/// <summary>
	/// These values double as the animation indices passed to PlayAnim on each item sprite.
	/// </summary>
	public const int ITEM_DISPLAY_USE      = 0;
	public const int ITEM_DISPLAY_DONT_HAVE = 1;
	public const int ITEM_DISPLAY_DISABLE  = 2;

	public UIButton[] btn_item;
	
	public PackedSprite item_teamkill;
	public PackedSprite item_grenade_power_up;
	public PackedSprite item_hp;
	public PackedSprite item_melee;
	public PackedSprite item_score;
	public PackedSprite item_bullet_main;
	public PackedSprite item_grenade_plus;
	public PackedSprite item_respawn;
	public PackedSprite item_bullet_sub;
	
	public UIPanel panel_info;
	public SpriteText txt_item_info;
	public SpriteText txt_item_type;
	public SpriteText txt_item_count;
	
	void Start() {

		// Every slot button shares btn_Item, which tells them apart by the name of the button's
		// parent object.
		foreach(UIButton btn in btn_item) {
			btn.SetValueChangedDelegate( btn_Item );
		}

	}

	void OnEnable() {

		// Hides any item info panel left open from before whenever the item bar is re-enabled.
		panel_info.Dismiss();

	}

	void Update() {

		item_teamkill.PlayAnim( get_DisplayType( UserData.ITEM_TEAMKILL ) );
		item_grenade_power_up.PlayAnim( get_DisplayType( UserData.ITEM_GRENADE_UP ) );
		item_hp.PlayAnim( get_DisplayType( UserData.ITEM_HP ) );
		item_melee.PlayAnim( get_DisplayType( UserData.ITEM_KNIFE_UP ) );		
		item_score.PlayAnim( get_DisplayType( UserData.ITEM_EXP ) );		
		item_bullet_main.PlayAnim( get_DisplayType( UserData.ITEM_PRIMARY_UP ) );
		item_grenade_plus.PlayAnim( get_DisplayType( UserData.ITEM_GRENADE_PLUS ) );
		item_respawn.PlayAnim( get_DisplayType( UserData.ITEM_FAST_RESPAWN ) );
		item_bullet_sub.PlayAnim( get_DisplayType( UserData.ITEM_SECONDARY_UP ) );

	}

	int get_DisplayType( int _itemtype ) {

		// The mode check comes before ownership: an owned item in an unsupported mode still shows
		// as disabled, and a supported item with a count of 0 shows as not owned.
		if( !isUse( _itemtype ) ) return ITEM_DISPLAY_DISABLE;
		if( isHave( _itemtype ) == 0 ) return ITEM_DISPLAY_DONT_HAVE;

		return ITEM_DISPLAY_USE;

	}

	int isHave( int _itemtype ) {

		return UserData.instance.my_data.get_Item( _itemtype );

	}

	bool isUse( int _itemtype ) {

		int _room_type = UserData.instance.room_data.TYPE;
		int _room_mode = UserData.instance.room_data.MODE;

		// In a room of type ROOM_JOIN every item is disabled, whatever the mode.
		if( _room_type == UserData.ROOM_JOIN ) return false;

		// Each item lists the modes where it works, and a mode not listed falls through to false;
		// for example, teamkill protection works in team and capture modes but not in MODE_PERSON.
		if( _itemtype == UserData.ITEM_TEAMKILL ) {
			switch( _room_mode ) {
				case UserData.MODE_TEAM : return true;
				case UserData.MODE_CAPTURE : return true;
			}
		} else if( _itemtype == UserData.ITEM_GRENADE_UP ) {
			switch( _room_mode ) {
				case UserData.MODE_TEAM : return true;
				case UserData.MODE_CAPTURE : return true;
			}
		} else if( _itemtype == UserData.ITEM_KNIFE_UP ) {
			switch( _room_mode ) {
				case UserData.MODE_TEAM : return true;
				case UserData.MODE_PERSON : return true;
				case UserData.MODE_SIEGE : return true;
				case UserData.MODE_ESCAPE : return true;
				case UserData.MODE_DUEL : return true;
			}			
		} else if( _itemtype == UserData.ITEM_PRIMARY_UP ) {
			switch( _room_mode ) {
				case UserData.MODE_TEAM : return true;
				case UserData.MODE_PERSON : return true;
			}		
		} else if( _itemtype == UserData.ITEM_SECONDARY_UP ) {
			switch( _room_mode ) {
				case UserData.MODE_TEAM : return true;
				case UserData.MODE_SIEGE : return true;
				case UserData.MODE_ESCAPE : return true;
			}
		} else if( _itemtype == UserData.ITEM_GRENADE_PLUS ) {
			switch( _room_mode ) {
				case UserData.MODE_TEAM : return true;
				case UserData.MODE_CAPTURE : return true;
			}
		} else if( _itemtype == UserData.ITEM_HP ) {
			// HP, EXP and fast respawn items work in every mode of a room that is not ROOM_JOIN.
			return true;
		} else if( _itemtype == UserData.ITEM_EXP ) {
			return true;
		} else if( _itemtype == UserData.ITEM_FAST_RESPAWN ) {
			return true;
		}

		return false;

	}

	public void btn_Item( IUIObject obj ) {

		UIButton btn = (UIButton)obj;

		// The parent object's name selects the item; a button under an unlisted name shows no info
		// but still plays the click sound.
		if( btn.transform.parent.name == "teamkill" ) {
			set_Display( UserData.ITEM_TEAMKILL, btn.transform.position, Language.getStr("SS_AVOID_TEAMKILL") );
		
		} else if( btn.transform.parent.name == "grenade_up" ) {
			set_Display( UserData.ITEM_GRENADE_UP, btn.transform.position, Language.getStr("SS_GRENADE_POWER_UP") );
		
		} else if( btn.transform.parent.name == "hp" ) {
			set_Display( UserData.ITEM_HP, btn.transform.position, Language.getStr("SS_HP_UP") );
		
		} else if( btn.transform.parent.name == "knife_up" ) {
			set_Display( UserData.ITEM_KNIFE_UP, btn.transform.position, Language.getStr("SS_KNIFE_POWER_UP") );
		
		} else if( btn.transform.parent.name == "exp" ) {
			set_Display( UserData.ITEM_EXP, btn.transform.position, Language.getStr("SS_POINT_UP") );
		
		} else if( btn.transform.parent.name == "bullet_primary" ) {
			set_Display( UserData.ITEM_PRIMARY_UP, btn.transform.position, Language.getStr("SS_PRIMARY_BULLET_UP") );
		
		} else if( btn.transform.parent.name == "bullet_secondary" ) {
			set_Display( UserData.ITEM_SECONDARY_UP, btn.transform.position, Language.getStr("SS_SECONDARY_BULLET_UP") );
		
		} else if( btn.transform.parent.name == "grenade_plus" ) {
			set_Display( UserData.ITEM_GRENADE_PLUS, btn.transform.position, Language.getStr("SS_GRENADE_B_UP") );
		
		} else if( btn.transform.parent.name == "respawn" ) {
			set_Display( UserData.ITEM_FAST_RESPAWN, btn.transform.position, Language.getStr("SS_FAST_RESPAWN") );
		
		}
 	    
		UI_Main.instance.snd_bu.Play();

	}

	public void set_Display( int type, Vector3 pos, string txt ) {

		// Keeps the panel's x, takes the slot's y, and places it one unit further along z than the
		// button.
		panel_info.transform.position = new Vector3( panel_info.transform.position.x, pos.y, pos.z + 1 );

		txt_item_info.Text = txt;
		Constant.GetFontAutoSize( txt_item_info, txt, 130 );

		// The reason label is cleared first, so a usable item shows none.
		txt_item_type.Text = string.Empty;
		if( get_DisplayType( type ) == ITEM_DISPLAY_DISABLE ) {
			Constant.GetFontAutoSize( txt_item_type, Constant.TXT( "TXT_ROOM_ITEM_UNUSABLE","비사용모드"), 44);
		} else if( get_DisplayType( type ) == ITEM_DISPLAY_DONT_HAVE ) {
			Constant.GetFontAutoSize( txt_item_type, Constant.TXT( "TXT_ROOM_ITEM_SHORTFALL","수량부족"),44);
		}

		// The owned count is shown in parentheses even when it is 0.
		txt_item_count.Text = "(" + isHave( type ) + ")";

		panel_info.BringIn();

		// Restarting the coroutine by name resets the three-second timer when another slot is
		// tapped before the panel hides.
		StopCoroutine( "set_InfoHide" );
		StartCoroutine( "set_InfoHide" );

	}

	IEnumerator set_InfoHide() {

		yield return new WaitForSeconds( 3.0f );
		panel_info.Dismiss();

	}


}
