/*
 * Scoreboard for a match. set_Init collects every room slot with status 5 whose player still has
 * an s_Player_Info in the scene, and builds Listing entries: one list for free-for-all, or
 * separate red and blue lists for team rooms. It sorts them, fills six rows and recomputes is_Win.
 * While Main is in its game depth, Update repeats this every 20 frames, and it closes the panel if
 * Main's object is inactive. The remaining getters read the sorted lists and is_Win to produce
 * result values such as the game point and the local player's place.
 */
using UnityEngine;
using System.Collections;

public class UI_Result : MonoBehaviour {
	
	public UIPanel panel;
	
	public UIButton btn_close;
	public Transform back_single;
	public Transform back_team;
	
	public SpriteText count_red;
	public SpriteText count_blue;
	
	public PackedSprite[] rank;
	public SpriteText[] codename;
	public Clan_Mark[] script_mark;
	public SpriteText[] txt_clan;
	public SpriteText[] kill;
	public SpriteText[] death;
	public Transform[] t_line;
	public Transform[] t_main;
	/// <summary>
	/// Recomputed at the end of every set_Init; get_GamePoint and get_Win read it.
	/// </summary>
	public bool is_Win;
	
	private ArrayList list;
	private ArrayList list_red;
	private ArrayList list_blue;
	
	public static UI_Result instance = null;
	
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load("panel/play_result"));
				instance = obj.transform.Find("script").GetComponent<UI_Result>();
				instance.panel.BringIn();
			}
		}
		else if(instance != null)
		{
			instance.panel.Dismiss();
			instance = null;
			// The ad is hidden here and again in OnDisable, so it also goes away when the panel is
			// destroyed by other means.
			Constant.showAd(false, 4);
		}
	}
	
	private void OnDisable()
	{
		Destroy(panel.gameObject);
		Constant.showAd(false, 4);
	}
	
	private void Start()
	{
		list = new ArrayList();
		list_red = new ArrayList();
		list_blue = new ArrayList();
		
		is_Win = false;
		count_blue.Text = string.Empty;
		count_red.Text = string.Empty;
		bool isTeam = UserData.instance.room_data.is_TeamRoom();
		back_single.gameObject.SetActiveRecursively(!isTeam);
		back_team.gameObject.SetActiveRecursively(isTeam);
		
		set_Init();
		
		Constant.showAd(true, 4);
	}
	
	private void Update()
	{
		if(!Main.instance.gameObject.active)
			view(false);
		
		// The inactive check above still runs every frame; only the list rebuild waits for every
		// 20th frame.
		if(Time.frameCount % 20 != 0) return;
		
		if(Main.instance.DEPTH == Main.DEPTH_GAME)
		{
			set_Init();	
		}
	}
	
	public void set_List(int ind, int id)
	{
		ST_PLAYER player = UserData.instance.room_data.get_Data(id);
		
		Transform row = t_main[ind];
		// An id of 0 marks an empty row, which is hidden. A missing player or s_Player_Info leaves
		// the row shown with its previous contents.
		if(id == 0)
		{
			if(row.gameObject.active)
				row.gameObject.SetActiveRecursively(false);
			return;
		}
		
		if(!row.gameObject.active) row.gameObject.SetActiveRecursively(true);
		
		if(player == null) return;
		s_Player_Info info = get_GameInfo(player.id);
		if(info != null)
		{
			Main main = Main.instance;
			
			rank[ind].SetState(player.get_Rank());
			codename[ind].Text = player.codename;
			txt_clan[ind].Text = player.guild_name;
			script_mark[ind].draw(player);
			kill[ind].Text = "" + info.CNT_KILL;
			death[ind].Text = "" + info.CNT_DEATH;
			t_line[ind].gameObject.active = player.id == main.st_my.id ? true : false;
		}
	}
	
	public void set_Init()
	{		
		Main main = Main.instance;	
		ST_ROOM room = UserData.instance.room_data;
		bool isTeam = room.is_TeamRoom();
		
		list_red.Clear();
		list_blue.Clear();
		list.Clear();
		
		for(int i = 0; i < ST_ROOM.MAX_PLAYER; i++) 
		{
			int id = room.user[i];
			int team = room.get_Team(id);
			if(id == 0) continue;
			if(room.status[i] != 5) continue;
			s_Player_Info info = get_GameInfo(id);
			ST_PLAYER data = room.get_Data(id);
			if(info == null) continue;
			if(!room.is_TeamRoom())
			{
				list.Add(new Listing(id, info.CNT_KILL, info.CNT_DEATH, data.score));
			}
			else
			{
				// Players whose team is neither red nor blue are left out of both lists.
				if(team == Constant.TEAM_RED) list_red.Add(new Listing(id, info.CNT_KILL, info.CNT_DEATH, data.score));
				else if(team == Constant.TEAM_BLUE) list_blue.Add(new Listing(id, info.CNT_KILL, info.CNT_DEATH, data.score));
			}
		}
		
		list.Sort();
		list_red.Sort();
		list_blue.Sort();
		
		if(!room.is_TeamRoom())
		{
			// Free-for-all fills rows 0 to 5 in sorted order. In team rooms, rows 0 to 2 are red
			// and 3 to 5 are blue, so only the top three of a larger team are shown.
			for(int i = 0; i < 6; i++)
			{
				int id = i < list.Count ? ((Listing)list[i]).id : 0;
				set_List(i, id);
			}
		}
		else
		{
			for(int i = 0; i < 3; i++)
			{
				int id = i < list_red.Count ? ((Listing)list_red[i]).id : 0;
				set_List(0 + i, id);
			}
			for(int i = 0; i < 3; i++)
			{
				int id = i < list_blue.Count ? ((Listing)list_blue[i]).id : 0;
				set_List(3 + i, id);
			}
		}
		
		// Team points come from the local player's s_Player_Info through main.get_Player().
		int point_red = main.get_Player().info.CNT_TEAM_RED;
		int point_blue = main.get_Player().info.CNT_TEAM_BLUE;
		if(isTeam)
		{
			count_blue.Text = "" + point_blue;
			count_red.Text = "" + point_red;
		}
		
		is_Win = is_GameWin();
	}
	
	private bool is_GameWin ()
	{
		bool isWin = false;
		
		ST_ROOM room = UserData.instance.room_data;
		int my_id = Main.instance.st_my.id;
		
		if(!room.is_TeamRoom())
		{
			// A free-for-all win means being first after sorting; list[0] throws if no player was
			// listed.
			int winID = ((Listing)list[0]).id;
			if(my_id == winID) isWin = true;
		}
		else
		{
			int my_team = room.get_Team(my_id);
	
			int red_point = 0;
			int red_death = 0;
			int red_score = 0;
			int blue_point = 0;
			int blue_death = 0;
			int blue_score = 0;
			
			foreach(Listing l in list_red)
			{
				red_death += l.death;
				red_score += l.score;
			}
			foreach(Listing l in list_blue)
			{
				blue_death += l.death;
				blue_score += l.score;
			}
			
			Main main = Main.instance;
			red_point = main.get_Player().info.CNT_TEAM_RED;
			blue_point = main.get_Player().info.CNT_TEAM_BLUE;
			
			ArrayList all = new ArrayList();
			// Teams are ranked with the same Listing comparison, with team points in the kill
			// slot: more points first, then fewer summed deaths, then more summed score. For
			// example, 3 points each with red deaths 10 and blue deaths 12 puts red first.
			all.Add(new Listing(Constant.TEAM_BLUE, blue_point, blue_death, blue_score));
			all.Add(new Listing(Constant.TEAM_RED, red_point, red_death, red_score));
			all.Sort();
			
			if(my_team == ((Listing)all[0]).id) isWin = true;
		}
		
		return isWin;
	}
	
	public s_Player_Info get_GameInfo(int id)
	{
		Main main = Main.instance;	
		ST_ROOM room = UserData.instance.room_data;
		
		Transform obj = room.get_Player(id);
		if(obj != null)
		{
			return obj.GetComponent<s_Player_Info>();
		}
		return null;
	}
	
	public s_Player get_Player (int id)
	{
		Main main = Main.instance;	
		ST_ROOM room = UserData.instance.room_data;
		
		Transform obj = room.get_Player(id);
		if(obj != null)
		{
			return obj.GetComponent<s_Player>();
		}
		return null;
	}
	
	public int get_GamePoint()
	{
		ST_PLAYER player = Main.instance.st_my;
		ST_ROOM room = UserData.instance.room_data;
		
		int result = 0;
		int players_of_game = room.get_CountGamePlayers();
		if(is_Win) // 승리 : (150 / 이군 수) * 게임에 참여한 인원
		{
			if(!room.is_TeamRoom())
			{
				result = (players_of_game * 100);	
			}
			else
			{
				int redCount = room.get_CountTeamPlayer(Constant.TEAM_RED);
				int blueCount = room.get_CountTeamPlayer(Constant.TEAM_BLUE);
				// For example, a team win with 6 game players and 3 on the local team gives 150 *
				// 6 / 3 = 300, while a free-for-all win with 6 players gives 600.
				int my_count = room.get_Team(player.id) == Constant.TEAM_BLUE ? blueCount : redCount; // 이군 숫자
				// Clamping to 1 keeps the division below from dividing by zero when the team count
				// is 0.
				my_count = Mathf.Max(1, my_count);
				
				result = 150 * players_of_game / my_count;
			}
		}
		else // 패배 : 0
		{
			result = 0;	
		}
		
		return result;
	}
	
	public int get_Win()
	{
		return is_Win ? 1 : 0;
	}
	
	public int get_TeamPlayer ()
	{
		ST_PLAYER player = Main.instance.st_my;
		ST_ROOM room = UserData.instance.room_data;
		
		return room.get_CountTeamPlayer(room.get_Team(player.id));
	}
	
	public int get_TeamEnemy ()
	{
		ST_PLAYER player = Main.instance.st_my;
		ST_ROOM room = UserData.instance.room_data;
		
		// Enemies are all game players minus the local player's team count.
		return room.get_CountGamePlayers() - get_TeamPlayer();
	}
	
	/// <summary>
	/// Returns the 0-based place in the sorted list, within the team list in team rooms. A player
	/// who is not found also gets 0, the same as first place.
	/// </summary>
	public int get_Rank()
	{
		int result = 0;
		
		ST_PLAYER player = Main.instance.st_my;
		ST_ROOM room = UserData.instance.room_data;
		
		if(!room.is_TeamRoom())
		{
			for(int i = 0; i < list.Count; i++)
			{
				if(player.id == ((Listing)list[i]).id) return i;
			}
		}
		else
		{
			ArrayList list_team = room.get_Team(player.id) == Constant.TEAM_RED ? list_red : list_blue;
				
			for(int i = 0; i < list_team.Count; i++)
			{
				if(player.id == ((Listing)list_team[i]).id) return i;
			}
		}
		
		return result;
	}
	
	public void set_Destroy()
	{
		// The result panel is only closed while the local player is alive.
		if(instance != null && Main.instance.get_Player().get_Hp() > 0.0f)
		{
			view(false);	
		}
	}
} 

/// <summary>
/// Sort key for result rows. In team rooms it is also reused with a team constant as id and team
/// points as kill.
/// </summary>
class Listing : System.IComparable 
{
	public int id;
	public int kill, death, score;
	
	public Listing(int _id, int _kill, int _death, int _score)
	{
		id = _id;
		kill = _kill;
		death = _death;
		score = _score;
	}
    /// <summary>
    /// Orders entries by kills descending, then deaths ascending, then score descending, so index 0
    /// is the best entry. For example, with equal kills of 5, an entry with 1 death sorts before
    /// one with 2.
    /// </summary>
    int System.IComparable.CompareTo (object b) 
    {
        int result = 0;
        
        Listing left = this;
        Listing right = (Listing)b;
        
        if(right.kill > left.kill)  	  result = 1;
        else if(right.kill < left.kill)   result = -1;

        if(result == 0)
        {
	        if(right.death < left.death)  	result = 1;
	        else if(right.death > left.death) result = -1;
        }
        
        if(result == 0)
        {
	        if(right.score > left.score)  	result = 1;
	        else if(right.score < left.score) result = -1;
        }
        
        return result;
    }
}
