/*
 * Keeps one player's match counters: kills, deaths, headshots, grenade kills, streak awards,
 * suicides, team kills and per-team kills. Each counter is stored as an int paired with a float.
 * It is written only through `UserData.set_GameData` and read through `check_GameData`, and a
 * getter returns 0 whenever that check fails. Increments therefore go through the properties, so
 * `++` reads and rewrites both values of a pair. `set_Kill` turns an event code into counter
 * changes and then triggers `player.kill_Effect`; `set_Die` counts a death and resets the
 * live-kill streak.
 */
using UnityEngine;

public class s_Player_Info : MonoBehaviour {


	private int cnt_kill = 0;
	private int cnt_death = 0;
	
	private int cnt_headshot = 0;
	private int cnt_double = 0;
	private int cnt_multi = 0;
	private int cnt_special = 0;
	private int cnt_grenade = 0;
	
	private int cnt_suiside = 0;
	private int cnt_teamkill = 0;
	
	private int cnt_kill_alive = 0;
	
	private int cnt_team_red = 0;
	private int cnt_team_blue = 0; 
	
	private float _cnt_kill = 0;
	private float _cnt_death = 0;
	private float _cnt_headshot = 0;
	private float _cnt_double = 0;
	private float _cnt_multi = 0;
	private float _cnt_special = 0; 
	private float _cnt_grenade = 0;
	private float _cnt_suiside = 0;
	private float _cnt_teamkill = 0;
	private float _cnt_kill_alive = 0;
	private float _cnt_team_red = 0;
	private float _cnt_team_blue = 0;

	private s_Player player;

	/// <summary>
	/// Every counter is zeroed through its setter so both stored values start as a matching pair.
	/// </summary>
	void Start () {
		CNT_KILL = 0;
		
		CNT_KILL = 0;
		CNT_DEATH = 0;

		CNT_HEADSHOT = 0;
		CNT_DOUBLE = 0;
		CNT_MULTI = 0;
		CNT_SPECIAL = 0;
		CNT_GRENADE = 0;
		
		CNT_SUISIDE = 0;
		CNT_TEAMKILL = 0;
		
		CNT_KILL_ALIVE = 0;
		
		CNT_TEAM_RED = 0;
		CNT_TEAM_BLUE = 0;
		
		player = GetComponent<s_Player>();
	}
	
	/// <summary>
	/// Every counter property below follows this same guarded read and paired write.
	/// </summary>
	public int CNT_KILL {
		get {
			if (false == UserData.instance.check_GameData(cnt_kill, _cnt_kill))
				return 0;
			return this.cnt_kill;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_kill, ref _cnt_kill, value);
		}
	}

	public int CNT_DEATH {
		get {
			if (false == UserData.instance.check_GameData(cnt_death, _cnt_death))
				return 0;
			return this.cnt_death;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_death, ref _cnt_death, value);
		}
	}

	public int CNT_HEADSHOT {
		get {
			if (false == UserData.instance.check_GameData(cnt_headshot, _cnt_headshot))
				return 0;
			return this.cnt_headshot;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_headshot, ref _cnt_headshot, value);
		}
	}

	public int CNT_DOUBLE {
		get {
			if (false == UserData.instance.check_GameData(cnt_double, _cnt_double))
				return 0;
			return this.cnt_double;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_double, ref _cnt_double, value);
		}
	}

	public int CNT_MULTI {
		get {
			if (false == UserData.instance.check_GameData(cnt_multi, _cnt_multi))
				return 0;
			return this.cnt_multi;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_multi, ref _cnt_multi, value);
		}
	}

	public int CNT_SPECIAL {
		get {
			if (false == UserData.instance.check_GameData(cnt_special, _cnt_special))
				return 0;
			return this.cnt_special;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_special, ref _cnt_special, value);
		}
	}

	public int CNT_GRENADE {
		get {
			if (false == UserData.instance.check_GameData(cnt_grenade, _cnt_grenade))
				return 0;
			return this.cnt_grenade;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_grenade, ref _cnt_grenade, value);
		}
	}

	public int CNT_SUISIDE {
		get {
			if (false == UserData.instance.check_GameData(cnt_suiside, _cnt_suiside))
				return 0;
			return this.cnt_suiside;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_suiside, ref _cnt_suiside, value);
		}
	}

	public int CNT_TEAMKILL {
		get {
			if (false == UserData.instance.check_GameData(cnt_teamkill, _cnt_teamkill))
				return 0;
			return this.cnt_teamkill;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_teamkill, ref _cnt_teamkill, value);
		}
	}

	public int CNT_KILL_ALIVE {
		get {
			if (false == UserData.instance.check_GameData(cnt_kill_alive, _cnt_kill_alive))
				return 0;
			return this.cnt_kill_alive;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_kill_alive, ref _cnt_kill_alive, value);
		}
	}
	
	public int CNT_TEAM_RED {
		get {
			if (false == UserData.instance.check_GameData(cnt_team_red, _cnt_team_red))
				return 0;
			return this.cnt_team_red;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_team_red, ref _cnt_team_red, value);
		}
	}
	
	public int CNT_TEAM_BLUE {
		get {
			if (false == UserData.instance.check_GameData(cnt_team_blue, _cnt_team_blue))
				return 0;
			return this.cnt_team_blue;
		}
		set {
			UserData.instance.set_GameData(ref this.cnt_team_blue, ref _cnt_team_blue, value);
		}
	}

	public void set_Kill( int type )
	{
		// Event codes: 0 normal kill (advances the streak), 1 headshot, 2 grenade kill, 3 suicide
		// (counted as a death too), 4 team kill.
		switch(type)
		{
			case 1: 
				CNT_KILL++;
				CNT_HEADSHOT++;	
				_set_Kill_Team();
			break;
			
			case 2: 
				CNT_KILL++;
				CNT_GRENADE++;
				_set_Kill_Team();
			break;
			case 0: 

				CNT_KILL++;
				CNT_KILL_ALIVE++;
				_set_Kill_Team();
				
				// Reads the streak just incremented: a 2nd kill without dying adds a double, a 3rd
				// a multi, and the 4th and every later one a special.
				switch(cnt_kill_alive)
				{	
					case 1:	break;
					case 2:	CNT_DOUBLE++;		break;
					case 3:	CNT_MULTI++;		break;
					default: CNT_SPECIAL++;			break;
				}
				
			break;
			
			case 3: 
				CNT_SUISIDE++;
				CNT_DEATH++;
			break;
			
			case 4: 	CNT_TEAMKILL++;		break;
		}
		player.kill_Effect(type);
	}
	
	private void _set_Kill_Team()
	{
		ST_ROOM st_room = UserData.instance.room_data;
		// Team kill totals change only in team rooms, and only for a player on the red or blue
		// team.
		if(st_room.is_TeamRoom() == false)
			return;
		
		if(player.get_Team() == Constant.TEAM_BLUE)
			CNT_TEAM_BLUE++;
		if(player.get_Team() == Constant.TEAM_RED)
			CNT_TEAM_RED++;
	}


	
	public void set_Die() {
		CNT_DEATH++;
		// Dying ends the streak, so the next normal kill starts again at 1.
		CNT_KILL_ALIVE = 0;
	}
	
}
