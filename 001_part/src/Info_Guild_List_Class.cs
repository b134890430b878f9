/*
 * Lets the clan master promote, demote or kick one member chosen in the member list. After opening
 * the single instance, the list fills in user_key and the labels. The buttons send a class change
 * for that id, and grade 0 means removal after a yes/no popup. The 182 reply, forwarded by
 * Info_Guild_List, updates or removes the matching row in that list. It also announces the change
 * in clan chat, re-requests clan details and closes this panel.
 */
using UnityEngine;

public class Info_Guild_List_Class : MonoBehaviour
{
	public UIPanel panel;
	
	public UIButton btn_manager;
	public UIButton btn_normal;
	public int user_key;

	public SpriteText txt_codename;
	public SpriteText txt_class;
	public PackedSprite rank;
	public SpriteText txt_title;
	public SpriteText txt_desc1;
	public SpriteText txt_desc2;
	
	public static Info_Guild_List_Class instance = null;
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance != null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_guild_list_class"));
			instance = obj.transform.Find("script").GetComponent<Info_Guild_List_Class>();
			instance.panel.BringIn();
			
			return;
		}
		
		if(instance != null)
		{
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	public void btn_Exit()
	{
		view(false);
		UI_Main.instance.snd_no.Play();
	}
	
	public void btn_Manager()
	{
		UserData userData = UserData.instance;
		// Arguments are the clan id, the acting player's id, the target id set by the member list,
		// and the new grade.
		userData.net.send_Clan_Class(userData.my_clan.id, userData.my_data.id, user_key, ST_GUILD.CLASS_SUBMASTER);
		UI_Main.instance.snd_equip.Play();
	}
	
	public void btn_Normal()
	{
		UserData userData = UserData.instance;
		userData.net.send_Clan_Class(userData.my_clan.id, userData.my_data.id, user_key, ST_GUILD.CLASS_MEMBER);
		UI_Main.instance.snd_equip.Play();
	}
	
	public void btn_Release()
	{
		UI_Popup.view(popup_Select, "--INFO--", Language.getStr("CLAN_KICKOUT"));
		UI_Main.instance.snd_equip.Play();
	}

	/// <summary>
	/// Only a button named "yes" sends the kick, as grade 0; any other button just plays the cancel
	/// sound. The popup closes either way.
	/// </summary>
	public void popup_Select(IUIObject obj)
	{
		UI_Main main = UI_Main.instance;
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;

		if(btn.name == "yes")
		{
			UI_Main.instance.snd_yes.Play();
			UserData userData = UserData.instance;
			userData.net.send_Clan_Class(userData.my_clan.id, userData.my_data.id, user_key, 0);
		}
		else UI_Main.instance.snd_no.Play();

		UI_Popup.view(false);
	}
	
	/// <summary>
	/// The reply holds four ints: clan id, master id, target id and grade at offsets 0, 4, 8 and
	/// 12. The loop walks Info_Guild_List's rows to find the target, so that panel must be open.
	/// Grade 0 removes the row and sends the removed player a letter.
	/// </summary>
	public void set_Receive(int flag, byte[] data)
	{
		switch(flag)
		{
		case 182:
			Debug.Log("[RCV] PK_CLAN_CLASS");
			int clan_id = Net.readInt(data, 0);
			int master_id = Net.readInt(data, 4);
			int target_id = Net.readInt(data, 8);
			int grade = Net.readInt(data, 12);
			
			UIScrollList member_list = Info_Guild_List.instance._list;
			
			for(int i=0;i<member_list.Count;i++)
			{
				UIListItemContainer item = (UIListItemContainer)member_list.GetItem(i);
				Item_Member script = item.transform.Find("script").GetComponent<Item_Member>();
				
				if(script.player_info.id == target_id)
				{
					switch(grade)
					{
					case 0:
						member_list.RemoveItem(item, true);

						set_LetterRemove();
						// Chat messages use txt_codename, the target's name copied in when the
						// panel opened.
						set_ChattingSend(txt_codename.Text, Language.getStr("CLAN_REMOVE"));
						break;
					case ST_GUILD.CLASS_SUBMASTER:
						script.member_grade = grade;
						script.txt_class.Text = Constant.TXT("TXT_CLASS_MANAGER", "매니저");

						set_ChattingSend(txt_codename.Text, Language.getStr("CLAN_UPGRADE"));
						break;
					case ST_GUILD.CLASS_MEMBER:
						script.member_grade = grade;
						script.txt_class.Text = Constant.TXT("TXT_CLASS_MEMBER", "일반");

						set_ChattingSend(txt_codename.Text, Language.getStr("CLAN_DOWNGRADE"));
						break;
					}
					// Stops after the first row with the target id.
					break;
				}
			}
			
			UserData.instance.net.send_Clan_Detail(UserData.instance.my_clan.id);
			
			view(false);
			break;
		}
	}
	
	public void set_ChattingSend(string sender, string msg)
	{
		NetChat net = Room_Chatting.instance.script_chat;
		net.send_Chat("Q", sender, msg);
	}
	
	public void set_LetterRemove()
	{
		// The letter is addressed by the removed member's codename and names the clan of the
		// player who removed them.
		ST_LETTER letter = new ST_LETTER();
		letter.type		= 0;
		letter.data 	= 0;
		letter.sender	= txt_codename.Text;
		letter.info		= "[" + UserData.instance.my_data.guild_name + "]" + Language.getStr("CLAN_REMOVE");
		
		UserData.instance.net.send_Letter_Add(letter);
	}

	public void Awake()
	{
		txt_title.Text = Constant.TXT("TXT_GUILDLIST_TITLE", "CLAN CHANGE");
		txt_desc1.Text = Constant.TXT("TXT_GUILD_LIST_CLASS_DESC1");
		txt_desc2.Text = Constant.TXT("TXT_GUILD_LIST_CLASS_DESC2");
	}
}
