/*
 * Pre-match loading screen shown as a single instance. While running, Update requests room info
 * from the server once per whole second elapsed and redraws the single or team background and
 * every player slot's loading line. It finishes when the play timer is no longer at its start
 * value, 10 seconds have passed, or all shown players are ready. It then waits one second and
 * dismisses itself. is_AllReady reads readiness back from the slot labels that set_Loading writes,
 * so it depends on set_Loading having run.
 */
using UnityEngine;
using System.Collections;

public class UI_Ready : MonoBehaviour {

	public UIPanel panel;
	public Transform back_single;
	public Transform back_team;
	
	private float time_display;
	private int depth;
	private int time_count;
	private const int DEPTH_RUN = 1;
	private const int DEPTH_END = 2;
	
	public static UI_Ready instance = null;
	
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance != null) return;
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/play_ready"));
			instance = obj.transform.Find("script").GetComponent<UI_Ready>();
				
			instance.depth = DEPTH_RUN;
			instance.panel.BringIn();
			instance.set_Back();
			instance.set_Loading();
		}
		else if(instance != null)
		{
			instance.panel.Dismiss();
			instance = null;
		}
	}
	
	private void OnDisable()
	{
		Destroy(panel.gameObject);
	}
	
	private void Update()
	{
		if(instance == null) 	return;
		if(depth != DEPTH_RUN) 	return;
		
		Net net = UserData.instance.net;
		ST_ROOM room = UserData.instance.room_data;
		
		time_display += Time.deltaTime;
		// Truncating to whole seconds makes time_count change once per second. For example, 2.97
		// gives 2 and 3.01 gives 3, so the first request goes out after about one second.
		int ct = (int)this.time_display;
		if(time_count != ct)
		{
			time_count = ct;
			Main main = Main.instance;	
			net.send_RoomInfo_Ex(room.ID);
			
			Debug.Log("set_Receive_GameData ready !!!!!!!!!!!!! id = " + room.ID);
		}
		
		set_Back();
		set_Loading();
		
		float play_time = UI_Control.instance.PLAY_TIME;
		bool isAllReady = is_AllReady();
		if(play_time == Constant.TIME_PLAY && time_display < 10.0f && !isAllReady) return;
		// depth is switched before the coroutine starts, so later frames return early instead of
		// starting set_End again.
		depth = DEPTH_END; StartCoroutine(set_End());
	}	
	
	IEnumerator set_End()
	{
		yield return new WaitForSeconds(1.0f);
		
		view(false);
	}
	private void set_Back()
	{
		Main main = Main.instance;
		ST_ROOM room = UserData.instance.room_data;
		if(room == null) 
		{
			return;
		}
		bool isTeam = room.is_TeamRoom();
		back_single.gameObject.SetActiveRecursively(!isTeam);
		back_team.gameObject.SetActiveRecursively(isTeam);
	}
	
	public bool is_AllReady()
	{
		for(int i = 0; i < ST_ROOM.MAX_PLAYER; i++)
		{
			// Slots are children of the parent named "0" to MAX_PLAYER-1; slots hidden by
			// set_Loading are skipped.
			Transform obj = transform.parent.Find("" + i);
			if(!obj.gameObject.active) continue;
			SpriteText preparation = obj.Find("input_preparation").GetComponent<SpriteText>();
			if(preparation.Text != "COMPLETE")
			return false;
		}
		ST_ROOM room = UserData.instance.room_data;
		// The labels alone are not enough: get_CountGamePlayers must also reach
		// get_CountRoomPlayers.
		if(room.get_CountGamePlayers() < room.get_CountRoomPlayers())
		{
			return false;
		}
		return true;
	}
	
	public void set_Loading()
	{
		Main main = Main.instance;	
		ST_ROOM room = UserData.instance.room_data;
		
		int index = room.get_Index(main.st_my.id);
		
		for(int i = 0; i < ST_ROOM.MAX_PLAYER; i++)
		{
			int playerID = room.user[i];
			ST_PLAYER player = room.get_Data(playerID);
			
			Transform obj = transform.parent.Find("" + i);
			
			bool is_Display = true;
			if(player == null)
				is_Display = false;
			// A slot is shown only if it has player data and its status equals 5; otherwise the
			// whole slot is hidden.
			if(room.status[i] != 5)
				is_Display = false;
			
			if(!is_Display)
			{
				obj.gameObject.SetActiveRecursively(false);
				continue;
			}
			
			obj.gameObject.SetActiveRecursively(true);
			
			PackedSprite grade = obj.Find("grade").GetComponent<PackedSprite>();
			grade.SetState(player.get_Rank());
			
			SpriteText codename = obj.Find("input_codename").GetComponent<SpriteText>();
			codename.Text = player.codename;
			
			SpriteText guildname = obj.Find("input_clan").GetComponent<SpriteText>();
			guildname.Text = player.guild_name;
			
			Clan_Mark script_mark = obj.Find("clan_mark").GetComponent<Clan_Mark>();
			script_mark.draw(player);
			
			SpriteText preparation = obj.Find("input_preparation").GetComponent<SpriteText>();
			// A player counts as loaded once t_player is set, and is_AllReady checks for this
			// exact COMPLETE text.
			preparation.Text = player.t_player == null ? "LOADING..." : "COMPLETE";
			
			Transform line = obj.Find("line");
			// Highlights the local player's row.
			line.gameObject.active = i == index ? true : false;
		}
	}
}
