/*
 * Lets the player pick a new three-part clan mark, choosing each part from a 21-item scroll list,
 * and pay SP to apply it. view creates the single panel and calls init directly. init copies the
 * current mark into mark_data and builds the lists with the current choice disabled in each.
 * Clicking an item stores its part in mark_data and disables only that item, while Update redraws
 * the preview from mark_data every frame. btn_Ok checks the cost and whether anything changed
 * before sending. The 180 reply refreshes user info, closes the panel and shows a message.
 */
using UnityEngine;

public class Info_Guild_Mark : MonoBehaviour
{
	public UIPanel panel;
	
	public ST_GUILD mark_data;
	public UIScrollList list_part1;
	public UIScrollList list_part2;
	public UIScrollList list_part3;
	public Transform item_part1 = null;
	public Transform item_part2 = null;
	public Transform item_part3 = null;
	public SpriteText txt_my_sp;
	public SpriteText txt_price;
	public Clan_Mark clan_mark;

	public SpriteText txt_title;

	public static Info_Guild_Mark instance = null;
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance != null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_guild_mark"));
			instance = obj.transform.Find("script").GetComponent<Info_Guild_Mark>();
			instance.panel.BringIn();
			// init runs here, right after BringIn, so the lists are built as soon as the call
			// returns.
			instance.init();
			
			return;
		}
		
		if(instance != null)
		{
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	void Update()
	{
		clan_mark.draw_Clan(mark_data);
	}
	
	void init()
	{
		ST_GUILD my_clan = UserData.instance.my_clan;
		
		txt_my_sp.Text = "" + UserData.instance.my_data.sp;
		txt_price.Text = "" + Constant.SC_CLAN_MARK_CHANGE;
		
		// mark setting
		this.mark_data.id = my_clan.id;
		// Each part comes from the player's data so the preview starts at the current mark and
		// btn_Ok can compare against it.
		this.mark_data.mark[0] = UserData.instance.my_data.guild_mark[0];
		this.mark_data.mark[1] = UserData.instance.my_data.guild_mark[1];
		this.mark_data.mark[2] = UserData.instance.my_data.guild_mark[2];
		
		GameObject obj = null;
		Item_Mark script = null;
		// Items are numbered 1 to 21 and a clicked item stores its number minus one, so value v
		// matches item v+1; a stored part of 3 disables item 4 in that part's list.
		for(int i=1;i<=21;i++)
		{
			obj = (GameObject)Instantiate(item_part1.gameObject);
			script = obj.transform.Find("script").GetComponent<Item_Mark>();
			script.anim_index = i;
			if(i == (mark_data.mark[0] + 1))
				script.btn.controlIsEnabled = false;
			list_part1.AddItem(obj);
			
			obj = (GameObject)Instantiate(item_part2.gameObject);
			script = obj.transform.Find("script").GetComponent<Item_Mark>();
			script.anim_index = i;
			if(i == (mark_data.mark[1] + 1))
				script.btn.controlIsEnabled = false;
			list_part2.AddItem(obj);
			
			obj = (GameObject)Instantiate(item_part3.gameObject);
			script = obj.transform.Find("script").GetComponent<Item_Mark>();
			script.anim_index = i;
			if(i == (mark_data.mark[2] + 1))
				script.btn.controlIsEnabled = false;
			list_part3.AddItem(obj);
		}
	}
	
	public void btn_Ok()
	{
		int my_sp 		= UserData.instance.my_data.sp;
		int req_sp		= Constant.SC_CLAN_MARK_CHANGE;
		UI_Main.instance.snd_yes.Play();
		
		if(req_sp > my_sp)
		{
			// The shortfall is formatted into the message; with a cost of 100 and 40 SP the notice
			// shows 60.
			string notice = string.Format(Language.getStr("SP_NOT_ENNOUGH"), ("" + (req_sp - my_sp)));
			UI_Popup.view(0, "-NOTICE-", notice);
			return;
		}
		
		ST_GUILD my_clan = UserData.instance.my_clan;
		
		// An unchanged mark is rejected before any request is sent, and an already open popup
		// suppresses the notice.
		if(mark_data.mark[0] == UserData.instance.my_data.guild_mark[0] &&
			mark_data.mark[1] == UserData.instance.my_data.guild_mark[1] &&
			mark_data.mark[2] == UserData.instance.my_data.guild_mark[2])
		{
			if(UI_Popup.instance == null)
				UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_UNCHANGED_MARK"));
			return;
		}
		
		UserData.instance.net.send_Clan_Mark(my_clan.id, mark_data.mark[0], mark_data.mark[1], mark_data.mark[2]);
	}
	
	public void btn_Exit()
	{
		view(false);
		UI_Main.instance.snd_no.Play();
	}
	
	/// <summary>
	/// Stores anim_index minus one as part 0, re-enables every item in the list, then disables the
	/// clicked one so it marks the current choice. btn_part2 and btn_part3 do the same for parts 1
	/// and 2.
	/// </summary>
	public void btn_part1()
	{
		UIButton btn = list_part1.LastClickedControl.transform.GetComponent<UIButton>();
		Item_Mark mark = btn.transform.parent.Find("script").GetComponent<Item_Mark>();
		mark_data.mark[0] = mark.anim_index-1;
		
		for(int i=0, cnt=list_part1.Count;i<cnt;i++)
		{
			UIListItemContainer item = (UIListItemContainer)list_part1.GetItem(i);
			UIButton item_btn = item.transform.Find("btn").GetComponent<UIButton>();
			item_btn.controlIsEnabled = true;
		}
		
		btn.controlIsEnabled = false;
	}
	
	public void btn_part2()
	{
		UIButton btn = list_part2.LastClickedControl.transform.GetComponent<UIButton>();
		Item_Mark mark = btn.transform.parent.Find("script").GetComponent<Item_Mark>();
		mark_data.mark[1] = mark.anim_index-1;
		
		for(int i=0, cnt=list_part2.Count;i<cnt;i++)
		{
			UIListItemContainer item = (UIListItemContainer)list_part2.GetItem(i);
			UIButton item_btn = item.transform.Find("btn").GetComponent<UIButton>();
			item_btn.controlIsEnabled = true;
		}
		
		btn.controlIsEnabled = false;
	}
	
	public void btn_part3()
	{
		UIButton btn = list_part3.LastClickedControl.transform.GetComponent<UIButton>();
		Item_Mark mark = btn.transform.parent.Find("script").GetComponent<Item_Mark>();
		mark_data.mark[2] = mark.anim_index-1;
		
		for(int i=0, cnt=list_part3.Count;i<cnt;i++)
		{
			UIListItemContainer item = (UIListItemContainer)list_part3.GetItem(i);
			UIButton item_btn = item.transform.Find("btn").GetComponent<UIButton>();
			item_btn.controlIsEnabled = true;
		}
		
		btn.controlIsEnabled = false;
	}
	
	public void set_Receive(int flag, byte[] data)
	{
		switch(flag)
		{
		case 180:
			Debug.Log("[RCV] PK_CLAN_MARK");
			// The user info refresh lets guild_mark pick up the new mark, and btn_Exit then closes
			// and destroys this panel.
			UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
			int clan_id = Net.readInt(data, 0);
			int part_1 = Net.readByte(data, 4);
			int part_2 = Net.readByte(data, 5);
			int part_3 = Net.readByte(data, 6);
			int error = Net.readByte(data, 7);
			
			btn_Exit();
			MessageError.view(true, Language.getStr("CLAN_MARK_CHANGE"));
			break;
		}
	}

	void Awake()
	{
		txt_title.Text = Constant.TXT("TXT_GUILD_MARK_TITLE");
	}
}
