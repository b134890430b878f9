/*
 * Post-match reward screen driven by a depth state machine in Update. On its first frame it
 * reports the game score to the server, then idles in DEPTH_NONE until set_ReceiveData parses the
 * reply and moves it to DEPTH_START. From there the win, battle, total and bonus labels count up
 * 17 per frame, and the total is then moved into the rank bar, opening the level-up overlay
 * whenever a rank is crossed. DEPTH_END applies the win or loss, kills, deaths, score and sp to
 * the local data, reports a level-up and a refresh, and closes the page. Frames in the counting
 * states also redraw the rank progress bar from the running score.
 */
using UnityEngine;
using System.Collections;

public class UI_ResultPage : MonoBehaviour {
	
	public UIPanel panel;
	
	public int result_point;
	public int result_play;
	public int result_bonus;
	public int result_sp;
	public int result_clan;
	/// <summary>
	/// Part of get_Total already moved into the rank bar during DEPTH_ADD.
	/// </summary>
	private int adding;
	
	public SpriteText label_win;
	public SpriteText label_battle;
	public SpriteText label_bonus;
	public SpriteText label_total;
	public SpriteText txt_win;
	public SpriteText txt_battle;
	public SpriteText txt_bonus;
	public PackedSprite img_bonus;
	public SpriteText txt_totals;
	public SpriteText txt_clan;

	public SpriteText txt_result;
	public SpriteText txt_next;
	public PackedSprite icon_pre;
	public PackedSprite icon_next;
	public UIProgressBar bar;
	
	/// <summary>
	/// The values are not in flow order. The flow runs INIT, NONE, START, ADD_1, ADD_2, ADD_T,
	/// ADD_3, ADD, END, and back to NONE.
	/// </summary>
	private int depth;
	private const int DEPTH_INIT = 	0;
	private const int DEPTH_START = 5;
	private const int DEPTH_ADD_1 = 10;
	private const int DEPTH_ADD_2 = 20;
	private const int DEPTH_ADD_3 = 30;
	private const int DEPTH_ADD_T = 40;
	private const int DEPTH_RUN = 	1;
	private const int DEPTH_ADD = 	2;
	private const int DEPTH_END = 	3;
	private const int DEPTH_NONE = 	4;
	
	public static UI_ResultPage instance = null;
	
	public static void view(bool isflag, int point)
	{
		if(isflag)
		{
			if(instance != null) return;
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/play_resultpage"));
			instance = obj.transform.Find("script").GetComponent<UI_ResultPage>();
			instance.init();
			// This value is overwritten when set_ReceiveData arrives.
			instance.result_point = point;
			instance.panel.BringIn();
			
			Constant.showAd(true, 4);
		}
		else if(instance != null)
		{
			instance.panel.Dismiss();
			instance = null;
			
			Constant.showAd(false, 4);
		}
	}
	
	private void OnDisable()
	{
		Destroy(panel.gameObject);
		Constant.showAd(false, 4);
	}
	
	private void init()
	{
		depth = DEPTH_INIT;
		
		label_win.Text = Language.getStr("RESULT_WIN");
		label_battle.Text = Language.getStr("RESULT_BATTLE");
		label_bonus.Text = Language.getStr("RESULT_BONUS");
		label_total.Text = Language.getStr("RESULT_TOTAL");
		
		s_Player_Info info = get_UserInfo();
	}
	
	public s_Player_Info get_UserInfo()
	{
		Main main = Main.instance;	
		ST_ROOM room = UserData.instance.room_data;
		
		Transform obj = room.get_Player(main.st_my.id);
		if(obj != null)
		{
			return obj.GetComponent<s_Player_Info>();
		}
		return null;
	}
	
	private void Update()
	{
		if(instance == null) return;
		if(depth == DEPTH_NONE) return;

		Main main = Main.instance;	
		ST_PLAYER my_data = UserData.instance.my_data;
		ST_ROOM room = UserData.instance.room_data;
		Net net = UserData.instance.net;
		s_Player_Info info = get_UserInfo();
		
		txt_result.Text = Main.instance.result_isWin == 1 ? "YOU WIN" : "YOU LOSE";
		// Local copy of the score: DEPTH_ADD adds to it only for this frame's bar display, and
		// my_data.score itself changes only in DEPTH_END.
		int score = my_data.score;

		txt_clan.Text = "" + result_clan;
		
		if(depth == DEPTH_INIT) // 초기화 -> 서버에 gamescore 보고
		{
			int rank = my_data.get_Rank(score);
			int playTime = (int)UI_Control.instance.play_time;
			int type = room.TYPE;
			int mode = room.MODE;
			int isWin = main.result_isWin;
			int num_player = main.result_num_player;
			int num_enemy = main.result_num_enemy;
			int sp_special = my_data.is_Special(Constant.SS_POINT_UP) ? 1 : 0;
			// result_rank is 0-based, and the server receives a 1-based ranking.
			int ranking = main.result_rank + 1;
			
			net.send_GameScore_Ex(rank, playTime, type, mode, isWin,
				num_player, num_enemy,
				sp_special, ranking, info);
			
			// Update returns at once in DEPTH_NONE until set_ReceiveData sets DEPTH_START.
			depth = DEPTH_NONE;
		}
		else if(depth == DEPTH_START)
		{
			txt_win.Text = "0";
			txt_battle.Text = "0";
			txt_bonus.Text = "0";
			txt_totals.Text = "0";
			adding = 0;
			
			img_bonus.transform.gameObject.active = get_PointSpecial() > 0 ? true : false;
			
			depth = DEPTH_ADD_1;
		}
		else if(depth == DEPTH_ADD_1)
		{
			int point = int.Parse(txt_win.Text);
			// The label counts up 17 per frame, clamped to the target. For example, a target of 40
			// shows 17, 34 and then 40, and the state advances only once the exact target is
			// shown.
			point = Mathf.Min(point + 17, result_point);
			txt_win.Text = "" + point;
			
			if(point == result_point)
				depth = DEPTH_ADD_2;
		}
		else if(depth == DEPTH_ADD_2)
		{
			int play = int.Parse(txt_battle.Text);
			play = Mathf.Min(play + 17, result_play);
			txt_battle.Text = "" + play;
			
			if(play == result_play)
				depth = DEPTH_ADD_T;
		}
		else if(depth == DEPTH_ADD_T)
		{
			int total = int.Parse(txt_totals.Text);
			total = Mathf.Min(total + 17, get_Total());
			txt_totals.Text = "" + total;
			
			if(total == get_Total())
				StartCoroutine(set_Depth(depth, DEPTH_ADD_3, 1.0f));
		}
		else if(depth == DEPTH_ADD_3)
		{
			int bonus = int.Parse(txt_bonus.Text);
			bonus = Mathf.Min(bonus + 17, result_sp);
			txt_bonus.Text = "" + bonus;
			
			if(bonus == result_sp)
				StartCoroutine(set_Depth(depth, DEPTH_ADD, 1.0f));
		}
		else if(depth == DEPTH_ADD)
		{
			// Compares the rank before and after this frame's step. For example, score 990 going
			// from adding 0 to 17 crosses a boundary at 1000 and opens the level-up overlay.
			int from = my_data.get_Rank(score + adding);
			int to = my_data.get_Rank(score + Mathf.Min(adding + 17, get_Total()));
			
			if(from < to)
			{
				Debug.Log("######### 1회 검출 : 진급 이펙트 화면 표시 #########");
				UI_ResultPage_Levelup.view(true);
			}
			adding = Mathf.Min(adding + 17, get_Total());
			// Only the local score changes here, so the bar below shows the amount moved so far.
			score += adding;
			
			// The total label counts down as its amount moves into the bar.
			txt_totals.Text = "" + (get_Total() - adding);
			
			if(adding == get_Total())
				StartCoroutine(set_Depth(depth, DEPTH_END, 1.0f));
		}
		else if(depth == DEPTH_END)
		{
			int from = my_data.get_Rank();			// 기존 등급
			// Compares the stored rank with the rank after adding get_Total. The level-up is
			// reported once, because depth then becomes DEPTH_NONE.
			int to = my_data.get_Rank(my_data.score + get_Total()); // 급여 액수 반영
			
			if(from < to)
			{
				Debug.Log("######### 1회 검출 : 진급을 서버에 보고 #########");
				UserData.instance.net.send_LevelUp(to);
			}
			
			if(main.result_isWin == 1)
				main.st_my.cnt_win++;
			else
				main.st_my.cnt_lose++;
			
			my_data.cnt_kill += info.CNT_KILL;
			my_data.cnt_death += info.CNT_DEATH;
			my_data.score += get_Total();
			my_data.sp += result_sp;
			net.send_PlayerRefresh(main.st_my.id);
			
			depth = DEPTH_NONE;
			
			UI_Room.instance.set_PlayerRefresh();
			view(false, 0);
			return;
		}
		
		// LEVEL BAR SET
		
		int rank_now = my_data.get_Rank(score);
		int rank_next = rank_now + 1;
		// The next rank index is capped at 74. At that rank both indices can be equal, and the bar
		// formula then uses its full-bar case.
		rank_next = Mathf.Min(74, rank_next);
		
		int score_present = Data.grade[rank_now].score;
		int score_next = Data.grade[rank_next].score;
		
		int score_sub = score - score_present;
		int percent_next = score_next - score;
		// Fraction of the way through the current rank. For example, present 1000, next 2000 and
		// score 1500 give 0.5.
		// At the top rank there is no next rank, so the bar stays full.
		float percent = (score_next == score_present) ? 1f : (float)score_sub / (float)(score_next - score_present);
		
		txt_next.Text = "" + percent_next;
		icon_pre.PlayAnim(rank_now);
		icon_next.PlayAnim(rank_next);
		
		bar.Value = percent;
	}

	private IEnumerator set_Depth(int depth_now, int dep, float sec)
	{
		yield return new WaitForSeconds(sec);
		
		if(depth == depth_now)
			depth = dep;
	}
	
	private int get_PointSpecial()
	{
		Main main = Main.instance;	
		
		if(main.st_my.is_Special(Constant.SS_POINT_UP))
		{
			return (int)main.st_my.get_SpecialAbility(Constant.SS_POINT_UP);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Only result_bonus is counted into the score; result_point and result_play are only
	/// displayed.
	/// </summary>
	private int get_Total() // 추가한 바
	{
		return result_bonus;
	}
	
	public void set_ReceiveData(byte[] data)
	{
		// The reply holds five 4-byte integers at offsets 0, 4, 8, 12 and 16, so data must be at
		// least 20 bytes long.
		result_point 	= Net.readInt(data, 0);
		result_play		= Net.readInt(data, 4);
		result_bonus 	= Net.readInt(data, 8);
		result_sp		= Net.readInt(data, 12);
		result_clan		= Net.readInt(data, 16);
		
		depth = DEPTH_START;
		
		Debug.Log("point = " + result_point + "  play = " + result_play + "  bonus = " + result_bonus + "  sp = " + result_sp + "  clan = " + result_clan);
	}
	
}
