/*
 * Lists the members of the player's clan in a scroll list, with the first record shown separately
 * as the master. view opens the single panel with a loading bar and sets a flag, so Update sends
 * the list request only after the panel's entry transition ends. The server reply (flag 213) is
 * parsed into one list row per member. Clicking a row's class button opens Info_Guild_List_Class
 * for that member. Clicking elsewhere requests that member's info and opens the detail view when
 * the 224 reply arrives. Class-change replies (182) are forwarded to the class panel.
 */
using UnityEngine;

public class Info_Guild_List : MonoBehaviour
{
	public UIPanel panel;

	bool click_check = false;
	public SpriteText txt_class;
	public SpriteText txt_class_title;

	public SpriteText master_txt_codename;
	public PackedSprite master_rank_icon;
	public ST_PLAYER master_player_info;
	public UIScrollList _list = null;
	public Transform prefab = null;
	public Transform _slider = null;
	
	bool flag_req_list = false;
	ST_PLAYER member_player_info;

	public static Info_Guild_List instance = null;
	/// <summary>
	/// A non-null clan opens the panel and a null clan closes and destroys it; the clan's contents
	/// are not read here.
	/// </summary>
	public static void view(ST_GUILD clan)
	{
		if(clan != null)
		{
			if(instance != null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_guild_list"));
			instance = obj.transform.Find("script").GetComponent<Info_Guild_List>();
			instance.panel.BringIn();
			
			LoadingBar.view(3f, instance.panel.transform);
			instance.flag_req_list = true;
			
			return;
		}
		
		if(instance != null)
		{
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	void Start()
	{
		this.master_txt_codename.Text = string.Empty;
		this.master_rank_icon.PlayAnim("OFF");
		
		_list.slider.gameObject.SetActiveRecursively(false);
		
		txt_class.Text			= Constant.TXT("TXT_CLASS_MASTER", "마스터");
		txt_class_title.Text	= Constant.TXT("TXT_GUILD_LIST_CLASS_TITLE", "회원등급");
	}
	
	void Update()
	{
		// The member request waits until BringIn has finished, and the flag is cleared first so
		// the request is sent only once.
		if(flag_req_list && !(panel.IsTransitioning))
		{
			flag_req_list = false;
			init();
		}
		
		// The master row is redrawn every frame from master_player_info, which _add_list fills
		// when the list arrives.
		master_txt_codename.Text = master_player_info.codename;
		master_rank_icon.PlayAnim(master_player_info.get_Rank());
	}
	
	void init()
	{
		ST_GUILD my_clan = UserData.instance.my_clan;
		
		// Old rows are cleared before the request so a repeated init does not leave earlier
		// members in the list when the reply arrives.
		_list.ClearList(true);
		
		UserData.instance.net.send_ListClan(0, 50);
	}
	
	/// <summary>
	/// Reply layout: an int result at 0 and the member count at 4, then fixed 32-byte records from
	/// offset 8. Each record holds the id (+0), score (+4), a 20-byte codename (+8) and grade
	/// (+28). With a count of 3 the records start at 8, 40 and 72; the first becomes the master and
	/// the other two become rows.
	/// </summary>
	void _add_list(byte[] data)
	{
		ST_GUILD my_clan = UserData.instance.my_clan;
		
		int result = Net.readInt(data, 0);
		int size = Net.readInt(data, 4);
		int temp_id = 0;
		int temp_score = 0;
		string temp_codename = string.Empty;
		int temp_grade = 0;
		bool isMaster = my_clan.is_Master(UserData.instance.my_data.id);
		
		for(int i=0, idx=8;i<size;i++, idx+=32)
		{
			temp_id = Net.readInt(data, idx);
			temp_score = Net.readInt(data, idx+4);
			temp_codename = Net.readStringU(data, idx+8, 20);
			temp_grade = Net.readInt(data, idx+28);
			
			if(i == 0)
			{
				master_player_info.id = temp_id;
				master_player_info.score = temp_score;
				master_player_info.codename = temp_codename;
			}
			else
			{
				GameObject item = (GameObject)Instantiate(prefab.gameObject);
				UIButton btn = item.transform.Find("btn").GetComponent<UIButton>();
				Item_Member script = item.transform.Find("script").GetComponent<Item_Member>();
				ST_PLAYER player_info = script.player_info;
				
				player_info.id = temp_id;
				player_info.score = temp_score;
				player_info.codename = temp_codename;
				script.member_grade = temp_grade;
				member_player_info = player_info;
				
				// Row buttons are active only when the viewing player is the clan master.
				btn.controlIsEnabled = (isMaster)? true : false;
				
				_list.AddItem(item);
			}
		}
		
		// The slider is shown only when the list holds more than five rows.
		if(_list.Count > 5)
		{
			_list.slider.gameObject.SetActiveRecursively(true);
		}
		else
		{
			_list.slider.gameObject.SetActiveRecursively(false);
		}
	}

	public void set_Receive(int flag, byte[] data)
	{
		switch(flag)
		{
		case 182:
			if(Info_Guild_List_Class.instance != null)
				Info_Guild_List_Class.instance.set_Receive(flag, data);
			break;
			
		case 213:
			_add_list(data);
			LoadingBar.view(false);
			break;
			
		// 224 carries the user id at offset 0, and a reply for someone not in the list is ignored.
		// Otherwise the row's data is updated and any open class panel closes. The detail view
		// opens only when the reply answers a row click.
		case 224:
			int user_id = Net.readInt(data, 0);
			ST_PLAYER target_data = get_Item(_list, user_id);
			if(target_data == null)
				return;
			
			target_data.set_UserInfo(data);
			if(Info_Guild_List_Class.instance != null)
				Info_Guild_List_Class.view(false);
			
			if(click_check)
			{
				UI_Detail.view(target_data);
				click_check = false;
			}
			break;
		}
	}
	
	public void btn_List()
	{
		UI_Main.instance.snd_check.Play();
		
		// The clicked control's parent carries the row's ST_PLAYER and Item_Member, and the
		// button's name decides between changing the member's class and viewing their details.
		Transform sender = _list.LastClickedControl.transform;
		ST_PLAYER selectData = sender.parent.GetComponent<ST_PLAYER>();
		
		if(sender.name == "btn_click")
		{
			Item_Member script = sender.parent.transform.Find("script").GetComponent<Item_Member>();
			
			Info_Guild_List_Class.view(true);
			
			Info_Guild_List_Class class_panel = Info_Guild_List_Class.instance;
			
			// A normal member can only be promoted and a sub-master only demoted, so one of the
			// two buttons is active; any other grade leaves both buttons as the prefab has them.
			if(script.member_grade == ST_GUILD.CLASS_MEMBER)
			{
				class_panel.btn_manager.controlIsEnabled = true;
				class_panel.btn_normal.controlIsEnabled = false;
			}
			else if(script.member_grade == ST_GUILD.CLASS_SUBMASTER)
			{
				class_panel.btn_manager.controlIsEnabled = false;
				class_panel.btn_normal.controlIsEnabled = true;
			}
			
			class_panel.user_key = script.player_info.id;
			class_panel.txt_codename.Text	= script.txt_codename.Text;
			class_panel.txt_class.Text		= script.txt_class.Text;
			
			class_panel.rank.PlayAnim(UserData.instance.my_data.get_Rank(script.player_info.score));
		}
		else
		{
			// click_check marks that the coming 224 reply should open the detail view.
			click_check = true;
			UserData.instance.net.send_UserInfo(selectData.id);
		}
	}
	
	/// <summary>
	/// Linear search over the rows by id. It returns the first match, or null when no row has that
	/// id or a row lacks an ST_PLAYER.
	/// </summary>
	public ST_PLAYER get_Item(UIScrollList list, int id)
	{
		for(int i=0, cnt = list.Count;i<cnt;i++)
		{
			UIListItemContainer item = (UIListItemContainer)list.GetItem(i);
			ST_PLAYER user = item.GetComponent<ST_PLAYER>();
			
			if(user != null && user.id == id)
			{
				return user;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Updates presence for the first row whose codename equals user; an unknown name leaves the
	/// list unchanged.
	/// </summary>
	public void set_Receive_ConnectInfo(string user, int status, string status_info)
	{
		UIScrollList list = _list;
		for(int i=0, cnt = list.Count;i<cnt;i++)
		{
			UIListItemContainer item = (UIListItemContainer)list.GetItem(i);
			ST_PLAYER player_info = item.GetComponent<ST_PLAYER>();
			
			if(player_info == null)
				continue;
			
			if(user == player_info.codename)
			{
				player_info.state = status;
				player_info.state_info = status_info;
				break;
			}
		}
	}
}
