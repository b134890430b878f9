/*
 * Runs a step-by-step control tutorial as a single panel loaded from resources and kept in the
 * static instance. Each frame, while Main is active at game depth and IS_TUTO is set, set_Display
 * shows the hint panel for the current TUTO_INDEX and set_Event polls the steps that depend on
 * held input. The other steps advance only when their public check_ method is invoked with the
 * matching action. TUTO_INDEX moves forward one step at a time from T_MOVE_LEFT to T_QUIT.
 * check_Quit reports completion and closes everything.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

	public static Tutorial instance = null;
	/// <summary>
	/// view(true) instantiates the prefab once and caches the Tutorial on its "script" child,
	/// ignoring repeat calls while instance is set; view(false) dismisses and destroys the panel's
	/// object and clears instance, so a later view(true) builds a fresh one.
	/// </summary>
	public static void view(bool isflag) {
		if(isflag)
		{
			if(instance != null) return;
			GameObject prefab = (GameObject) GameObject.Instantiate(Resources.Load("panel/tutorial"));
			instance = prefab.transform.Find("script").GetComponent<Tutorial>();
			instance.panel.BringIn();
		}
		else
		{
			if(instance != null) {
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance =null;
			}
		}
	}

	/// <summary>
	/// Step ids in the order the tutorial walks them; TUTO_INDEX holds one, and both set_Display
	/// and set_Event switch on it.
	/// </summary>
	public const int	T_MOVE_LEFT = 0;
	public const int	T_MOVE_RIGHT = 1;
	public const int	T_FIRE = 2;
	public const int	T_RELOAD = 3;
	public const int	T_CHANGE = 4;
	public const int	T_THROW = 5;
	public const int	T_DOWN = 6;
	public const int	T_UP = 7;
	public const int	T_JUMP = 8;
	public const int	T_RUN_MOVE = 9;
	public const int	T_QUICK_ROTATE = 10;
	public const int	T_MENU = 11;
	public const int	T_QUIT = 12;	

	public UIPanel panel;

	public bool IS_TUTO = false;
	public int	TUTO_INDEX  = 0;

	// Display
	private UIPanel panel_ref = null;
	/// <summary>
	/// panel_ref remembers which prefab was last shown so step changes can be detected;
	/// panel_display is the live copy made from it.
	/// </summary>
	private UIPanel panel_display = null;	
	public UIPanel p_move_left;
	public UIPanel p_move_right;
	public UIPanel p_fire;
	public UIPanel p_reload;
	public UIPanel p_change;
	public UIPanel p_throwing;
	public UIPanel p_down;
	public UIPanel p_up;
	public UIPanel p_jump;
	public UIPanel p_run_move;
	public UIPanel p_quick_rotate;
	public UIPanel p_menu;
	public UIPanel p_quit;

	/// <summary>
	/// Seconds of qualifying input, shared by check_Move, check_Turn and check_Run and reset to 0
	/// whenever one of them advances.
	/// </summary>
	private float f_move = 0f;

	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if (Main.instance == null || !Main.instance.active) return;
		if(Main.instance.DEPTH != Main.DEPTH_GAME) return;
		if(IS_TUTO == false) return;

		set_Display();
		set_Event();
		// Rewritten with 1000 every frame, so it holds that value for as long as the tutorial
		// runs.
		UI_Control.instance.PLAY_TIME = 1000f;
	}
	
	//===========================================
	// Tutorial Event
	//===========================================
	public static bool is_Tuto_check = false;
	public void check_Move(){
		PlayerBuffer state = Main.instance.get_Player().state;
		Vector2 pvector = state.btn_Move;
		Debug.Log (" pvector:"+pvector+","+f_move);
		// Time adds up only while the stick is past 0.5 and is not cleared on release, so 0.6 s of
		// movement, a pause, then 0.5 s more still passes 1 s and advances.
		if (pvector.magnitude > 0.5f) {
			f_move += Time.deltaTime;
		} 
	
		if(f_move > 1f) {
			TUTO_INDEX = T_MOVE_RIGHT;
			f_move =0;
		}
	}
	
	public void check_Turn()
	{		
		PlayerBuffer state = Main.instance.get_Player().state;
		Vector2 sight = state.btn_Sight;
		// Needs half a second of look input above 0.1.
		if (sight.magnitude > 0.1f) {
			f_move += Time.deltaTime;
		}

		if(f_move > 0.5f) {
			TUTO_INDEX = T_FIRE;
			f_move =0;
		}
	}
	
	public void check_Shot(bool is_fire){
		if(IS_TUTO && TUTO_INDEX == T_FIRE && is_fire){
			ST_WEAPON w = Main.instance.get_Player().get_Weapon();
			// Advances only on a fire that leaves the clip at 0, then calls set_WeaponInit2 on the
			// player.
			if(w.BULLETS_CLIP_CNT == 0){
				TUTO_INDEX	= T_RELOAD;
				Main.instance.get_Player().set_WeaponInit2();
			}	
		}
	}
	
	public void check_Reload() {
		if(IS_TUTO && TUTO_INDEX == T_RELOAD) {
			TUTO_INDEX = T_CHANGE;
		}
	}
	
	public void check_ChangeWeapon(){
		if(IS_TUTO && TUTO_INDEX == T_CHANGE) {
			TUTO_INDEX = T_THROW;
			Main.instance.get_Player().set_WeaponInit2();
		}
	}
	
	public void check_Grenade() {
		if(IS_TUTO && TUTO_INDEX == T_THROW) {
			TUTO_INDEX = T_DOWN;
		}
	}
	
	public void check_Stand(int state) {
		// State 1 moves DOWN to UP, and state 0 moves UP to JUMP; one state value cannot meet both
		// conditions, so one call advances at most one step.
		if(IS_TUTO && TUTO_INDEX == T_DOWN && state==1) {
			TUTO_INDEX = T_UP;
		}
		if(IS_TUTO && TUTO_INDEX == T_UP && state==0) {
			TUTO_INDEX = T_JUMP;
		}
	}
	
	public void check_Jump() {
		if(IS_TUTO && TUTO_INDEX == T_JUMP) {
			TUTO_INDEX = T_RUN_MOVE;
		}
	}
	
	public void check_Run() {
		PlayerBuffer state = Main.instance.get_Player().state;
		Vector2 pvector = state.btn_Move;
		if (pvector.magnitude > 0.5f && state.btn_Run) {
			f_move += Time.deltaTime;
		}
		
		if(f_move > 1f) {
			TUTO_INDEX = T_QUICK_ROTATE;
			f_move =0;
		}
	}
	
	public void check_QTurn() {
		if(IS_TUTO && TUTO_INDEX==T_QUICK_ROTATE) {
			TUTO_INDEX = T_MENU;
		}
	}
	
	public void check_Menu() {
		if(IS_TUTO && TUTO_INDEX == T_MENU){
			TUTO_INDEX = T_QUIT;
		}
	}
	
	public void check_Quit() {
		if(IS_TUTO) {
			// Only a finish from the last step sends the server notice and stores SF_TUTORIAL as
			// 0; an earlier quit just closes the panel.
			if (TUTO_INDEX==T_QUIT) {
				UserData.instance.net.send_Tutorial();
				PlayerPrefs.SetInt("SF_TUTORIAL",0);
			}
			view(false);
		}
	}
	
	public void set_Tutorial_Popup(){
		// The message depends on whether the last step was reached; each Korean string is the
		// second argument passed to Constant.TXT with its key.
		if(TUTO_INDEX == T_QUIT) {
			UI_Popup.view(UI_Control.instance.popup_Select , "EXIT", Constant.TXT("TXT_MSG_TUTOR_SUCCESS", "튜토리얼 완료!!! \n 기본적인 조작을 익히셨습니다 왼쪽 버튼 선택시 수행완료 보너스 경험치와 SP 를 지급해드립니다"));
		} else {
			UI_Popup.view(UI_Control.instance.popup_Select , "EXIT", Constant.TXT("TXT_QES_TUTOR_EXIT", "튜토리얼을 중단하고 대기실로 나가시겠습니까?"));			
		}
	}
	
	//===========================================
	// Tutorial Display
	//===========================================
	public void set_Display(){
		UIPanel np = null;
		string m_title = null;
		string path = string.Empty;
		switch(TUTO_INDEX) {
		case T_MOVE_LEFT : 
			np = p_move_left; m_title = Constant.TXT("TXT_MSG_TUTOR_MOVE_LEFT");
			break;
		case T_MOVE_RIGHT : 
			np = p_move_right; m_title = Constant.TXT("TXT_MSG_TUTOR_MOVE_RiGHT");
			break;
		case T_FIRE : 
			np = p_fire; m_title = Constant.TXT("TXT_MSG_TUTOR_FIRE");
			// Steps that set "centerpoint/" look their labels up under that child; the move and
			// run steps use the panel root.
			path ="centerpoint/";
			break;
		case T_RELOAD : 
			np = p_reload; m_title = Constant.TXT("TXT_MSG_TUTOR_RELOAD");
			path ="centerpoint/";
			break;
		case T_CHANGE : 
			np = p_change; m_title = Constant.TXT("TXT_MSG_TUTOR_CHANGE");
			path ="centerpoint/";
			break;
		case T_THROW : 
			np = p_throwing; m_title = Constant.TXT("TXT_MSG_TUTOR_THROW");
			path ="centerpoint/";
			break;
		case T_DOWN : 
			np = p_down; m_title = Constant.TXT("TXT_MSG_TUTOR_DOWN");
			path ="centerpoint/";
			break;
		case T_UP : 
			np = p_up; m_title = Constant.TXT("TXT_MSG_TUTOR_UP");
			path ="centerpoint/";
			break;
		case T_JUMP : 
			np = p_jump; m_title = Constant.TXT("TXT_MSG_TUTOR_JUMP");
			path ="centerpoint/";
			break;
		case T_RUN_MOVE : 
			np = p_run_move; m_title = Constant.TXT("TXT_MSG_TUTOR_RUN");
			break;
		case T_QUICK_ROTATE : 
			np = p_quick_rotate; m_title = Constant.TXT("TXT_MSG_TUTOR_ROTATE");
			path = "centerpoint/";
			break;
		case T_MENU : 
			np = p_menu; m_title = Constant.TXT("TXT_MSG_TUTOR_MENU");
			path = "centerpoint/";
			break;
		case T_QUIT : 
			np = p_quit; m_title = Constant.TXT("TXT_MSG_TUTOR_QUIT");
			path ="centerpoint/";
			break;
		}
		
		// Nothing happens unless the step's prefab differs from panel_ref, so repeat calls each
		// frame are cheap. The text is split on '|', so "A|B" gives title A and info B. It is
		// written onto the prefab itself before cloning, so the copy carries it.
		if(np != null && np != panel_ref) {
			SpriteText title = np.transform.Find(path+"txt_tltle").GetComponent<SpriteText>();
			SpriteText info = np.transform.Find(path+"txt_info").GetComponent<SpriteText>();
			string[] tooltip = m_title.Split('|');
			title.Text = tooltip[0];
			info.Text = tooltip[1];
			
			// The previous copy is dismissed here but not destroyed.
			if(panel_display != null) panel_display.Dismiss();
			
			panel_ref = np;
			panel_display = (UIPanel) UIPanel.Instantiate(np);
			// Parenting under panel means view(false) destroying the panel also removes this copy.
			panel_display.transform.parent = panel.transform;
			panel_display.BringIn();
		}
	}
	
	public void set_Event() {
		// Only the timed steps are polled here; the rest wait for their check_ calls.
		switch (TUTO_INDEX) {
		case T_MOVE_LEFT	: check_Move();break;
		case T_MOVE_RIGHT	: check_Turn();break;
		case T_FIRE			: break;
		case T_RELOAD		: break;
		case T_CHANGE		: break; 
		case T_THROW		: break;
		case T_DOWN			: break;
		case T_UP			: break;
		case T_JUMP			: break;
		case T_RUN_MOVE		: check_Run();break;
		case T_QUICK_ROTATE	: break;
		case T_MENU			: break;
		case T_QUIT			: break;
		}
	}
}
