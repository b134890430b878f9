/*
 * Shows one player's ID card: a preview character in their equipment, clan mark, rank icon and
 * win, kill and score stats, plus invite, ban, friend and exit buttons. view with a player creates
 * the card once and fills it through set_Detail, which disables all three action buttons. For
 * other players, view then re-enables them depending on which friend, room or guild screens are
 * open. view with null hides any error message, then dismisses and destroys the card. Friend, ban
 * and exit do nothing while a popup or loading bar is shown.
 */
using UnityEngine;

public class UI_Detail : MonoBehaviour {

	public UIPanel panel;

	public UIButton btn_invite;
	public UIButton btn_banplayer;
	public UIButton btn_friend;
	public UIButton btn_exit;
	public PackedSprite rank_icon;
	public int player_id;

	public SpriteText str_codename;
	public Clan_Mark script_mark;
	public SpriteText txt_clan;

	public SpriteText str_rank;
	public SpriteText str_clan;
	public SpriteText str_win_point;
	public SpriteText str_kill_death;
	public SpriteText str_kill;
	public SpriteText str_death;
	public SpriteText str_win;
	public SpriteText str_score;
	public SpriteText str_ranking;
	
	public Character script_character;
	public SpriteText[] txt_subject;

	public ST_PLAYER player_info;
	int rank_grade;
	
	public static UI_Detail instance = null;
	public static void view(ST_PLAYER st ) {

		// A non-null player while a card already exists does nothing, and null with no card also
		// does nothing.
		if( instance == null && st != null ) {
			GameObject o = (GameObject)Instantiate( Resources.Load("panel/lobby_idcard") );
			instance = o.transform.Find("script").GetComponent<UI_Detail>();
			instance.set_Detail( st );

			// On the local player's own card the three action buttons stay disabled, as set_Detail
			// left them.
			if( st.id != UserData.instance.my_data.id ) {
			
				if( UI_Friend.instance != null && UI_Friend.instance.state == UI_Friend.STATE_GUILD_SELECT ) { 
					instance.btn_friend.controlIsEnabled = false;		
	
				} else if( Info_Friend.instance != null && Info_Friend.instance.type == UI_Friend.TYPE_FRIEND ) {
					instance.btn_friend.controlIsEnabled = false;	
				} else {
					instance.btn_friend.controlIsEnabled = true;	
				}
 
				// Ban is set only in an active room with no friend screen open, and then only for
				// the room master; otherwise it stays disabled.
				if( UI_Room.instance != null && UI_Room.instance.isActive() && UI_Friend.instance == null ) {
					instance.btn_banplayer.controlIsEnabled = UI_Room.instance.isMaster();
				}

				if( Info_Guild.instance != null ) {
					instance.btn_invite.controlIsEnabled = false;

				} else {
					// Without a guild info screen, clan invite follows is_ClanInviter called with
					// the local player's own id.
					instance.btn_invite.controlIsEnabled = UserData.instance.my_clan.is_ClanInviter( UserData.instance.my_data.id );

				}	

			}

		} else if ( st == null && instance != null ) {
			MessageError.view( false, null );
			instance.panel.Dismiss();
			DestroyImmediate( instance.panel.gameObject );
			instance = null;
		}

	}

	void Start() {
		panel.BringIn();
	}


	public GameObject player_lobby_prefab;
	public Transform player_position;
	public GameObject character;

	public SpriteText txt_title;
	public SpriteText str_rank_title;
	public SpriteText str_clan_title;
	public SpriteText str_win_point_title;
	public SpriteText str_kill_death_title;
	public SpriteText str_kill_title;
	public SpriteText str_death_title;
	public SpriteText str_win_title;
	public SpriteText str_score_title;
	public SpriteText str_ranking_title;

	/// <summary>
	/// Awake runs during Instantiate, before view calls set_Detail, so the character and its
	/// Character component already exist when set_Detail dresses them.
	/// </summary>
	void Awake() {
		GameObject player = (GameObject)Instantiate( player_lobby_prefab );
		player.transform.position = player_position.position;
		player.transform.parent = player_position;
		player.transform.localScale = new Vector3( 1f, 1f, 1f );
		player.transform.eulerAngles = new Vector3(0, 180, 0 );	
		character = player;
		script_character = player.transform.GetComponent<Character>();
		
		txt_title.Text = Language.getStr("TXT_IDCARD_TITLE");
		str_rank_title.Text = Language.getStr("TXT_RANK");
		str_clan_title.Text = Language.getStr("TXT_CLAN");
		str_win_point_title.Text = Language.getStr("TXT_WIN_PCT");
		str_kill_death_title.Text = Language.getStr("TXT_K_D");
		str_kill_title.Text = Language.getStr("TXT_KILL");
		str_death_title.Text = Language.getStr("TXT_DEATH");
		str_win_title.Text = Language.getStr("TXT_WIN");
		str_score_title.Text = Language.getStr("TXT_SCORE");
		str_ranking_title.Text = Language.getStr("TXT_RANKING");
	}
	

	void Update() {

		character.animation.Play("IDLE3");
		rank_icon.PlayAnim( rank_grade );
		
		if(!gameObject.active)
			DestroyImmediate( panel.gameObject );

	}

	public void set_Detail( ST_PLAYER info ) {
		
		player_info = info;
		txt_subject[0].Text = Language.getStr("TXT_RANK");
		txt_subject[1].Text = Language.getStr("TXT_WIN_PCT");
		txt_subject[2].Text = Language.getStr("TXT_K_D");
		txt_subject[3].Text = Language.getStr("TXT_KILL");
		txt_subject[4].Text = Language.getStr("TXT_DEATH");
		txt_subject[5].Text = Language.getStr("TXT_WIN");
		txt_subject[6].Text = Language.getStr("TXT_SCORE");
		txt_subject[7].Text = Language.getStr("TXT_RANKING");
		

		player_id = info.id;

		int _rank		= info.get_Rank();
		// Win rate divides wins by games played, with at least one game so it never divides by
		// zero; 3 wins and 1 loss give 0.75, shown as 75%. The percentage is capped at 100.
		float _win_rate	= (float)info.cnt_win / (float)Mathf.Max( 1, info.cnt_win + info.cnt_lose );
		_win_rate = Mathf.Min( 100.0f, _win_rate * 100.0f );
		
		// Kill/death ratio also uses at least one death, so 5 kills and 0 deaths show 5.000.
		float _kd = (float)info.cnt_kill / (float)Mathf.Max( 1, info.cnt_death );

		script_mark.draw( info );
		txt_clan.Text = info.guild_name;
		script_character.set_Data_( info.ELIST );
		str_codename.Text = info.codename;

		rank_grade = _rank;

		// The rank picks the grade name here and, through rank_grade, the icon frame played each
		// Update.
		Constant.GetFontAutoSize( str_rank, Data.grade[_rank].getName(),68 );
		str_clan.Text = info.guild_name == string.Empty ? "---" : info.guild_name;
		str_win_point.Text = _win_rate.ToString( "##0.##" ) + "%";
		str_kill_death.Text = _kd.ToString( "0.000" );
		str_kill.Text = string.Empty + info.cnt_kill;
		str_death.Text = string.Empty + info.cnt_death;
		str_win.Text = string.Empty + info.cnt_win;
		str_score.Text = string.Empty + info.score;
		str_ranking.Text = string.Empty + info.rank;

		// All action buttons start disabled; view enables the allowed ones afterwards, and only
		// for other players.
		btn_friend.controlIsEnabled = false;
		btn_banplayer.controlIsEnabled = false;
		btn_invite.controlIsEnabled = false;

	}

	
	public void btn_Friend() {
		
		if( is_Display() ) return;
		
		UI_Main main = UI_Main.instance;
		Net net = UserData.instance.net;
		
		if( player_info == null ) 
			return;

		LoadingBar.view( 0.5f );
		net.send_FriendAdd( player_info.id,  player_info.codename );
		UI_Main.instance.snd_check.Play();

	}
	
	public void btn_BanPlayer() {
		Debug.Log("ban id = " + player_info);
		if( is_Display() ) return;
		
		UI_Main main = UI_Main.instance;
		Net net = UserData.instance.net;
		
		if( player_info == null ) 
			return;
		
		Debug.Log("ban id = "+ player_info.id);

		// A player id of 0 sends no ban request.
		if( player_info.id == 0  )
			return;

		LoadingBar.view( 0.5f );
		net.send_RoomBanPlayer( player_info.id );
		// The card closes right after the ban request, while the loading bar is still shown.
		view( null);
		UI_Main.instance.snd_check.Play();

	}
	
	public void btn_ClanInvite() {

		// Builds a guild-type letter with the local clan id as data, the shown player's codename
		// in sender and a message made of the clan name in brackets and a localized text, then
		// sends it.
		ST_LETTER _letter = new ST_LETTER();
		_letter.type = UI_Friend.TYPE_GUILD;
		_letter.data = UserData.instance.my_data.guild_id;
		_letter.sender = player_info.codename;
		_letter.info = "[" + UserData.instance.my_data.guild_name + "]" + Language.getStr("INVITE_CLAN");

		UserData.instance.net.send_Letter_Add( _letter );

		// 대기실에서 바로초대 
		
		if( UI_Room.instance != null && UI_Room.instance.isActive() ) {

			UserData.instance.net.send_RoomClanInvite( player_info.id );
		} 
		view( null);
		MessageError.view( true, Language.getStr("INVITE_LETTER"));
		UI_Main.instance.snd_check.Play();

	}

	public void btn_Exit() {
		if( is_Display() ) return;
		UI_Main.instance.snd_no.Play();
		view(null);
	}

	/// <summary>
	/// True while a popup or loading bar exists; the friend, ban and exit buttons return early
	/// then.
	/// </summary>
	public bool is_Display() {
		if( UI_Popup.instance != null ) return true;
		if( LoadingBar.instance != null ) return true;
		return false;
	}

}
