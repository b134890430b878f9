/*
 * Shows a ranking panel with three tabs for players, clans and Kakao friends, as a single instance
 * that view(true) builds from a prefab and view(false) tears down. The tab handlers set
 * flag_req_list, reset paging and send a network request, and replies come back through
 * set_Receive tagged with a numeric flag. set_Receive reads fixed-size records from the byte array
 * into the rows of a scroll list. Update slides the tab transforms toward their active or inactive
 * anchors every frame. Clicking a row sends a detail request, and the reply is matched to the
 * clicked row to open a detail popup.
 */
using UnityEngine;
using System.Collections;

public class Info_Rank : MonoBehaviour {
	/// <summary>
	/// Page size: start moves in steps of this value, and each request asks for this many entries.
	/// </summary>
	const int LIST_NUM = 10;
	const int REQ_LIST_NONE = 0;
	/// <summary>
	/// Values of flag_req_list naming the current tab, read by set_Position and get_Item.
	/// </summary>
	const int TYPE_USER = 1;
	const int TYPE_CLAN = 2;
	const int TYPE_KAKAO = 3;
	
	//-------------------------------------------------------
	public UIPanel panel;
	public UIScrollList list_user;
	public UIScrollList list_clan;
	public UIScrollList list_kakao;
	public UIButton btn_list_user;
	public UIButton btn_list_clan;
	public UIButton btn_list_kakao;
	public UIButton btn_up;
	public UIButton btn_dn;
	
	/// <summary>
	/// Prefabs cloned by CreateItem when a reply holds more entries than the list has rows.
	/// </summary>
	public Transform item_player;
	public Transform item_clan;
	public Transform item_kakao;
	
	/// <summary>
	/// Tab transforms that move; the t_active_* and t_deactive_* transforms are only anchors whose
	/// positions they take.
	/// </summary>
	public Transform t_left;
	public Transform t_user;
	public Transform t_clan;
	public Transform t_kakao;
	public Transform t_active_right;
	public Transform t_active_left;
	public Transform t_deactive_right;
	public Transform t_deactive_left;
	
	/// <summary>
	/// Zero-based rank of the first entry on the shown page; a reply only overwrites it when its
	/// count is nonzero.
	/// </summary>
	private int start;
	/// <summary>
	/// Stays zero until a tab handler runs, and in that state set_Position moves only t_left.
	/// </summary>
	private int flag_req_list;
	/// <summary>
	/// False while Start picks the first tab, so btn_ListUser and btn_ListKakao skip their click
	/// sound there.
	/// </summary>
	private bool is_sound;
	
	public SpriteText txt_title;
	public SpriteText txt_tab_user;
	public SpriteText txt_tab_score;
	
	//-------------------------------------------------------
	static public Info_Rank instance = null;
	/// <summary>
	/// With true, does nothing if a panel already exists. With false, closes the detail, clan card
	/// and error popups before dismissing and destroying the panel, then clears the exit handler.
	/// </summary>
	static public void view(bool isflag) {
		if(isflag){
			if(instance != null) return;
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_rank"));
			// The script sits on a child named "script" of the prefab root, not on the root
			// itself.
			instance = obj.transform.Find("script").GetComponent<Info_Rank>();
			UI_Main.setExit( instance.btn_Exit );
		}
		else {
			if(instance != null){
				UI_Detail.view(null);
				Info_Rank_ClanCard.view(null);
				MessageError.view(false, null);
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
				UI_Main.setExit(null);
			}
		}
	}
	
	//-------------------------------------------------------
	void Start() {
		start = 0; list_user.ScrollListTo(0f);
		panel.BringIn(); 
		is_sound = false;
		
		txt_title.Text = Language.getStr("TXT_RANK_TITLE");
		txt_tab_user.Text = Language.getStr("TXT_RANK_USER");
		txt_tab_score.Text = Language.getStr("TXT_RANK_SCORE");
		
		// Without Kakao, opens the player tab and hides the Kakao tab button; otherwise opens the
		// Kakao tab first.
		if(!Constant.is_Kakao()){
			btn_ListUser(); 
			btn_list_kakao.gameObject.SetActiveRecursively( false );
		}else btn_ListKakao();
		
		is_sound = true;
		// Snaps the left tab to its inactive anchor, so Update then visibly slides it to
		// t_active_left.
		set_Position(t_deactive_left, t_left, true);
	}
	
	void Update() { set_Position(); }
	/// <summary>
	/// The active tab eases toward t_active_right each frame, while the other tabs jump straight to
	/// t_deactive_right.
	/// </summary>
	void set_Position(){
		switch(flag_req_list){
		case TYPE_USER :
			set_Position(t_active_right, t_user, false);
			set_Position(t_deactive_right, t_clan, true);
			set_Position(t_deactive_right, t_kakao, true);
			break;
		case TYPE_CLAN :
			set_Position(t_deactive_right, t_user, true);
			set_Position(t_active_right, t_clan, false);
			set_Position(t_deactive_right, t_kakao, true);
			break;
		case TYPE_KAKAO :
			set_Position(t_deactive_right, t_user, true);
			set_Position(t_deactive_right, t_clan, true);
			set_Position(t_active_right, t_kakao, false);
			break;
		}
		set_Position(t_active_left, t_left, false);
	}
	
	
	/// <summary>
	/// Immediate mode copies the position. Otherwise each call covers 20% of the remaining gap and
	/// stops once within 1 unit, so a gap of 10 shrinks to 8, 6.4 and so on, and after 11 calls it
	/// is about 0.86.
	/// </summary>
	public void set_Position(Transform src, Transform tgt, bool is_immediate)
    {
		if(is_immediate){
			if(src.position != tgt.position)
				tgt.position = src.position;
			return ;
		}
		
        float dis = Vector3.Distance(src.position, tgt.position);
        if(dis > 1f)
            tgt.position = Vector3.Lerp (tgt.position, src.position, 0.2f);
    }
	
	
	//-------------------------------------------------------
	void set_Clear_User() {
		for(int i=0; i<list_user.Count; i++){
			UIListItemContainer ui = (UIListItemContainer)list_user.GetItem(i);
			Item_Rank item = ui.transform.Find("script").GetComponent<Item_Rank>();
			item.clear();
		}
	}
	void set_Clear_Clan() {
		for(int i=0; i<list_clan.Count; i++){
			UIListItemContainer ui = (UIListItemContainer)list_clan.GetItem(i);
			Item_Rank_Clan item = ui.transform.Find("script").GetComponent<Item_Rank_Clan>();
            item.clear();
		}
	}
	//-------------------------------------------------------
	public void btn_ListUser() {
		// btn_Up picks its request by whether btn_list_user is disabled, so that button must be
		// disabled before btn_Up runs. With start 0, btn_Up requests the page from 0.
		flag_req_list = TYPE_USER;
		start = 0;
		
		if(is_sound) UI_Main.instance.snd_check.Play();
		
		list_user.ScrollPosition = 0f;
		btn_list_user.controlIsEnabled = false;
		btn_list_clan.controlIsEnabled = true;
		btn_list_kakao.controlIsEnabled = true;
		
		set_Clear_User();
		btn_Up();
		btn_up.controlIsEnabled = btn_dn.controlIsEnabled = true;
		LoadingBar.view(2f);
	}
	//-------------------------------------------------------
	public void btn_ListClan() {
		flag_req_list = TYPE_CLAN;
		start = 0;
		
		UI_Main.instance.snd_check.Play();
		
		list_clan.ScrollPosition =0f;
		btn_list_user.controlIsEnabled = true;
		btn_list_clan.controlIsEnabled = false;
		btn_list_kakao.controlIsEnabled = true;

		set_Clear_Clan();
		btn_Up();
		btn_up.controlIsEnabled = btn_dn.controlIsEnabled = true;
		LoadingBar.view(2f);
	}
	//-------------------------------------------------------
	public void btn_ListKakao() {
		flag_req_list = TYPE_KAKAO;
		start = 0;
		if(is_sound)
			UI_Main.instance.snd_check.Play();
		
		btn_list_user.controlIsEnabled = true;
		btn_list_clan.controlIsEnabled = true;
		btn_list_kakao.controlIsEnabled = false;
		// The Kakao tab has no paging: the up and down buttons are disabled and the whole list
		// comes in one reply.
		btn_up.controlIsEnabled = btn_dn.controlIsEnabled = false;
		UserData.instance.net.send_ListKakao();		
	}
	/// <summary>
	/// Steps back one page and clamps at zero: start 20 becomes 10, and start 5 becomes 0. Any tab
	/// other than the player tab, the Kakao tab included, sends the clan request.
	/// </summary>
	public void btn_Up() {
			if(instance == null) return;
			start = Mathf.Max(0, start - LIST_NUM);
			UI_Main.instance.snd_check.Play();
			list_user.ScrollPosition = 0f;
			list_clan.ScrollPosition = 0f;
			bool is_user_tab = (!btn_list_user.controlIsEnabled) ? true : false;
			
			if(is_user_tab){
				set_Clear_User();
				UserData.instance.net.send_ListRankUser(start, LIST_NUM);
			}
			else {
				set_Clear_Clan();
				UserData.instance.net.send_ListRankClan(start, LIST_NUM);	
			}
			LoadingBar.view(1f);
	}
	//-------------------------------------------------------
	public void btn_Down() {
			if(instance == null) return;
			UI_Main.instance.snd_check.Play();
			list_user.ScrollPosition = 0f;
			list_clan.ScrollPosition = 0f;
			
			int new_start = start + LIST_NUM;
			bool is_user_tab = (!btn_list_user.controlIsEnabled) ? true : false;
			
			if(is_user_tab){
				UserData.instance.net.send_ListRankUser(new_start, LIST_NUM);
			}
			else {
				UserData.instance.net.send_ListRankClan(new_start, LIST_NUM);
			}
			LoadingBar.view(1f);
	}
	//-------------------------------------------------------
	public void set_Receive(int flag, byte[] data) {
		LoadingBar.view(false);
		
		if(flag == 209){
			// The header holds the start at byte 0 and the count at byte 4, and the records begin
			// at byte 8.
			int _start = Net.readInt(data, 0);
			int cnt = Net.readInt(data, 4);
			
			// An empty page keeps the current rows and start.
			if(cnt != 0){
				start = _start;
				set_Clear_User();
				list_user.ClearList(true);
			}
			
			for(int i=0; i<cnt; i++){
				UIListItemContainer ui = null;
				// Rows past the list's current Count are cloned from item_player, and earlier rows
				// are reused.
				if(i >= list_user.Count){
					ui = (UIListItemContainer)list_user.CreateItem(item_player.gameObject);
				}else ui = (UIListItemContainer)list_user.GetItem(i);
				if(ui == null) break;
				
				
				// Each player record is 52 bytes: id 4, codename 20, mark 4, guild name 20 and
				// score 4. For i=2, idx is 112, and the score is at 160.
				int idx = 8 + i * 52;
					

				
				ST_PLAYER player = ui.GetComponent<ST_PLAYER>();
				// Ranks are one-based, so with _start 10 the first row gets rank 11.
				player.rank = _start+1+i;
				player.id = Net.readInt(data, idx);
				player.codename = Net.readStringU(data, (idx+4), 20);
				player.guild_mark[0] = Net.readByte(data, idx + 24);
				player.guild_mark[1] = Net.readByte(data, idx + 25);
				player.guild_mark[2] = Net.readByte(data, idx + 26);
				player.guild_mark[3] = Net.readByte(data, idx + 27);
				player.guild_name = Net.readStringU(data, idx+28, 20);
				player.score = Net.readInt(data, idx+48);
			}
	
			LoadingBar.view(false);
		}
		else if(flag == 210){
			int _start = Net.readInt(data, 0);
			int cnt = Net.readInt(data, 4);
			
			if(cnt != 0){
				start = _start;
				set_Clear_Clan();
				list_clan.ClearList(true);
			}
			
			for(int i=0; i<cnt; i++){
				UIListItemContainer ui = null; 
				if(i >= list_clan.Count){
					ui = (UIListItemContainer)list_clan.CreateItem(item_clan.gameObject);
				}else ui = (UIListItemContainer)list_clan.GetItem(i);
				if(ui == null) break;
				
				
				// Each clan record is 32 bytes: id 4, mark 4, name 20 and point 4.
				int idx = 8 + i * 32;
				ST_GUILD clan = ui.GetComponent<ST_GUILD>();
				clan.rank = _start+1+i;
				clan.id = Net.readInt(data, idx);
				clan.mark[0] = Net.readByte(data, idx + 4);
				clan.mark[1] = Net.readByte(data, idx + 5);
				clan.mark[2] = Net.readByte(data, idx + 6);
				clan.mark[3] = Net.readByte(data, idx + 7);
				clan.name_clan = Net.readStringU(data, idx+8, 20);
				clan.point = Net.readInt(data, idx+28);
				Debug.Log("=========== SCORE:"+clan.point);
			}
			LoadingBar.view(false);
		}
		else if(flag == 224){
            // 224 is the player detail reply. Its id at byte 0 must match the clicked row, or the
            // method returns with the loading bar still shown.
            ST_PLAYER player = UserData.instance.my_data;
			
			int key = Net.readInt(data, 0);
			ST_PLAYER cmp = get_Item(key);
			if(cmp == null) return ;
			cmp.set_UserInfo(data);
			if(cmp.id != player.id){
				UI_Detail.view(cmp);
			}else{
				UI_Detail.view(cmp);
			}
	
			LoadingBar.view(false);
		}
		else if(flag == 177){
			int key = Net.readInt(data, 0);
			ST_GUILD clan = get_ClanItem(key);
			if(clan == null) return;
			clan.set_ClanInfo(data);
			
			Info_Rank_ClanCard.view(clan);
			
			LoadingBar.view(false);
		}
		else if(flag == 221){
			list_kakao.ClearList(true);
			UI_Friend.add_ListKakaoComponent(data, list_kakao);
			ST_PLAYER[] ranks = get_KakaoAppRank();
			for(int i=0; i<ranks.Length; i++){
				ST_PLAYER src = ranks[i];
				ST_PLAYER comp = list_kakao.CreateItem(item_kakao.gameObject).transform.GetComponent<ST_PLAYER>();
				comp.kakao_set_Data(src);
				comp.rank = 1+i;
			}
		}
	}//set_Receive <--
	
	
	
	
	/// <summary>
	/// Collects my_data and every ST_PLAYER on kakao_app_list with a nonzero id, then sorts them by
	/// score from highest to lowest.
	/// </summary>
	public ST_PLAYER[] get_KakaoAppRank(){
		System.Collections.ArrayList ar = new System.Collections.ArrayList();
		Transform t = UserData.instance.kakao_app_list.transform;
		ST_PLAYER[] sp = t.GetComponents<ST_PLAYER>();
		ar.Add( new SortRank(UserData.instance.my_data) );
		foreach(ST_PLAYER p in sp){
			if(p.id == 0) continue;
			ar.Add( new SortRank(p) );
		}
		
		if(ar.Count == 0){
			return null;
		}
		
		ar.Sort();
		ST_PLAYER[] sp2 = new ST_PLAYER[ar.Count];
		for(int i=0; i<ar.Count; i++){
			sp2[i] = ((SortRank)ar[i]).st;
		}
		return sp2;
	}
	
	
	//-------------------------------------------------------
	private ST_GUILD get_ClanItem(int _id){
		for(int i=0; i<LIST_NUM; i++){
			Transform ui = list_clan.LastClickedControl.transform.parent;
			ST_GUILD comp = ui.GetComponent<ST_GUILD>();
			if(_id == comp.id) return comp;
		}
		return null;
	}
	/// <summary>
	/// A flag_req_list other than TYPE_USER searches list_kakao; the match uses the last clicked
	/// row, as in get_ClanItem.
	/// </summary>
	public ST_PLAYER get_Item(int key){
		UIScrollList list = (flag_req_list == TYPE_USER) ? list_user : list_kakao;
		for(int i=0; i<list.Count; i++){
			Transform ui = list.LastClickedControl.transform.parent;
			ST_PLAYER comp = ui.GetComponent<ST_PLAYER>();
			if(comp.id == key) return comp;
		}
		return null;
	}
	//-------------------------------------------------------
	public void btn_ItemUser() {
		if(instance == null) return;
		Transform ui = list_user.LastClickedControl.transform.parent;
		ST_PLAYER comp = ui.GetComponent<ST_PLAYER>();
		
		UserData.instance.net.send_UserInfo(comp.id);
		UI_Main.instance.snd_equip.Play();
		LoadingBar.view(1f);
	}
	//-------------------------------------------------------
	public void btn_ItemClan() {
		if(instance == null) return;
		Transform ui = list_clan.LastClickedControl.transform.parent;
		ST_GUILD comp = ui.GetComponent<ST_GUILD>();
		
		UserData.instance.net.send_Clan_Detail(comp.id);
		UI_Main.instance.snd_equip.Play();
		LoadingBar.view(1f);
	}
	//-------------------------------------------------------
	public void btn_ItemKakao() {
		if(instance == null) return;
		Transform ui = list_kakao.LastClickedControl.transform.parent;
		ST_PLAYER comp = ui.GetComponent<ST_PLAYER>();
		
		UserData.instance.net.send_UserInfo(comp.id);
		UI_Main.instance.snd_equip.Play();
		LoadingBar.view(1f);
	}
	//-------------------------------------------------------
	public void btn_Exit() {
		UI_Main.instance.snd_check.Play();
		view(false);
		UI_Lobby.view(true);
	}
}
/// <summary>
/// Wraps a player for ArrayList.Sort. CompareTo returns 1 when the other score is higher, so a
/// 50-score item compared with an 80-score one sorts after it. Equal scores compare as 0, and their
/// relative order is not guaranteed.
/// </summary>
class SortRank : System.IComparable {
	public ST_PLAYER st;
	public SortRank(ST_PLAYER _st) { st = _st; }

    int System.IComparable.CompareTo(object b)
    {
        int result = 0;
        SortRank c = this;
        SortRank cc = (SortRank)b;

        if (cc.st.score > c.st.score) result = 1;
        else if (cc.st.score < c.st.score) result = -1;
        return result;
    }
}//class SortRank <--
