/*
 * Shows one received letter in a singleton detail panel loaded from a prefab. Update redraws the
 * sender, date, body, type icon and attachment text from `letter` every frame. `set_Receive` fills
 * `letter` from detail, delete and receive replies, keeps the `Info_Letter` list in step with
 * them, and adds received items to the inventory. The receive and delete buttons only send
 * requests. The replies then come back through `set_Receive`.
 */
using UnityEngine;

public class Info_Letter_Detail : MonoBehaviour 
{
	/// <summary>
	/// The single open panel; null while the panel is closed, so a second view(true) returns early
	/// instead of creating a duplicate.
	/// </summary>
	static public Info_Letter_Detail	instance = null;

	public UIPanel					panel;
	public ST_LETTER				letter;
	public SpriteText				txt_sender;
	public SpriteText				txt_date;
	public SpriteText				txt_info;
	public PackedSprite				img_type;
	public UIButton					btn_attach;
    public SpriteText               txt_attach;

    public SpriteText               txt_from;
    public SpriteText               txt_title;


	//-----------------------------------------------------------------------
    static public void view(bool isflag)
    {
        if (isflag == true)
        {
			if (instance != null)
				return;

            GameObject go = (GameObject)Instantiate(Resources.Load("panel/info_letter_detail"));
            // The component lives on a child object named "script" of the instantiated prefab, not
            // on the prefab root.
            instance = go.transform.Find("script").GetComponent<Info_Letter_Detail>();

			instance.panel.BringIn();
        }
        else
        {
			if (instance != null)
			{
				// Closing destroys the whole panel object immediately and clears `instance`, so
				// the next view(true) builds a fresh panel.
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
			}
        }
    }

	//-----------------------------------------------------------------------
    void Awake()
    {
        // Disabled until the first Update, where set_Display enables it for every type except
        // normal letters.
        btn_attach.controlIsEnabled = false;

        txt_title.Text = Language.getStr("TXT_LETTER_DETAIL_TITLE");
        txt_from.Text = Language.getStr("TXT_LETTER_DETAIL_FROM");
    }

	//-----------------------------------------------------------------------
    void Update()
    {
        // Redrawing every frame lets changes made to `letter` by set_Receive show up on the next
        // frame without an explicit refresh call.
        set_Display();
    }

    //-------------------------------------------------------------------
    void set_Display()
    {
        txt_sender.Text = letter.sender;
        txt_date.Text = letter.date;
        txt_info.Text = letter.info;

        // The type picks icon frames 0 to 3; only the SP and item types write the attachment line,
        // and other types leave it as it was.
        switch (letter.type)
		{
			case ST_LETTER.TYPE_NORMAL: img_type.PlayAnim(0); break;
			case ST_LETTER.TYPE_GUILD_INVITE: img_type.PlayAnim(1); break;
			case ST_LETTER.TYPE_SP: 
					img_type.PlayAnim(2);
                    // For SP letters `letter.data` is the SP amount itself and is shown directly.
                    txt_attach.Text = string.Format(Constant.TXT("MSG_RECEIVE_ITEM_SP", "[수령물품 : {0} SP]"), letter.data);
					break;

			case ST_LETTER.TYPE_ITEM: 
					img_type.PlayAnim(3);
                    txt_attach.Text = get_AttachMessage();
					break;
		}

        // A letter with nothing to collect, including one just collected (set to normal in case
        // 164), cannot be received again.
        btn_attach.controlIsEnabled = (letter.type == ST_LETTER.TYPE_NORMAL) ? false : true;
    }

    //-------------------------------------------------------------------
    string get_AttachMessage()
    {
        string str_weapon = null;
        // `letter.data` is read as a category in the top digit and an id in data / 10. For
        // example, 100234 gives category 1 and looks up weapon id 10023 in `sp_weapon`. Category 2
        // searches equipment and 5 searches cash weapons.
        if (letter.data / 100000 == 1)
        {
            foreach (ST_WEAPON data in UserData.instance.sp_weapon)
            {
                if (data.id == letter.data / 10)
                {
                    str_weapon = data.name;
                    break;
                }
            }
        }

        string equip = string.Empty;
        if (letter.data / 100000 == 2)
        {
            foreach (ST_EQUIP data in UserData.instance.sp_equip)
            {
                if (data.id == letter.data / 10)
                {
                    // Language 1 uses the `name_han` field; every other language uses `name`.
                    if (Constant.LANGUAGE == 1)
                        equip = data.name_han;
                    else
                        equip = data.name;

                    break;
                }
            }

            // The equipment name replaces `str_weapon` only when a non-empty name was found.
            if (!string.IsNullOrEmpty(equip))
                str_weapon = equip;
        }

        if (letter.data / 100000 == 5)
        {
            foreach (ST_WEAPON data in UserData.instance.cash_weapon)
            {
                if (data.id == letter.data / 10)
                {
                    str_weapon = data.name;
                    break;
                }
            }
        }

        ST_PRICE price = UserData.instance.get_Price(letter.data);
        // `price.days` is a count of seconds, so 2592000 becomes 30 days; 100 days or more is
        // shown as unlimited.
        int day = price.days / 86400;
        string str_day = (day < 100) ? string.Format(Constant.TXT("MSG_RECEIVE_ITEM_DAY", "{0}일권"), day) : Constant.TXT("UNLIMITED");

        // When no matching item name was found, the attachment line is left empty.
        return ((str_day != null) && (str_weapon != null)) ? string.Format(Constant.TXT("MSG_RECEIVE_ITEM", "[수령물품 : {0}({1})]"), str_weapon, str_day) : string.Empty;
    }

	//-----------------------------------------------------------------------
	// 수령했다
	//-----------------------------------------------------------------------
    public void btn_Receipt()
    {
        UI_Main.instance.snd_yes.Play();
        UserData.instance.net.send_Letter_Get(letter);
    }

	//-----------------------------------------------------------------------
	// 삭제하기
	//-----------------------------------------------------------------------
    public void btn_Delete()
    {
		UI_Main.instance.snd_check.Play();
		UI_Popup.view(new EZValueChangedDelegate(popup_Select), "--INFO--", Language.getStr("LETTER_DEL_NOTICE"));
    }
    public void popup_Select(IUIObject obj)
    {
        // The popup's button is cast to `UIBtnChangePanel`, and its object name tells yes from no.
        UIBtnChangePanel btn = (UIBtnChangePanel)obj;
		if (btn.name == "yes")
		{
			UI_Main.instance.snd_yes.Play();
			UserData.instance.net.send_Letter_Delete(letter);
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}

		// The popup closes whether or not the delete was confirmed.
		UI_Popup.view(false);
    }

    //-----------------------------------------------------------------------
    public void btn_Exit()
    {
        UI_Main.instance.snd_no.Play();
        view(false);
    }

    //-----------------------------------------------------------------------
    // 응답 받기
    //-----------------------------------------------------------------------
    public void set_Receive(int flag, byte[] data)
    {
        switch (flag)
        {
			// Detail reply: fixed byte offsets are id 0, type 4, data 8, sender 12 (20 long), body
			// 32 (300 long), check flag 332, date 336 (10 long).
			case 162:
				{
					Debug.Log("[RCV] PK_LETTER_DETAIL");
					letter.id = Net.readInt(data, 0);
					letter.type = Net.readInt(data, 4);
					letter.data = Net.readInt(data, 8);
					letter.sender = Net.readStringU(data, 12, 20);
					letter.info = Net.readStringU(data, 32, 300);
					letter.check = Net.readInt(data, 332);
					letter.date = Net.readStringU(data, 336, 10);

					// Lets the letter list mark this letter as read.
					Info_Letter.instance.set_Check(letter.id);
				}
				break;


			case 163:
				{
					Debug.Log("[RCV] PK_LETTER_DEL ind = " + Net.readInt(data, 0));
					int id = Net.readInt(data, 0);
					Info_Letter.instance.set_Delete(id);
					// After a confirmed delete, the list entry is removed and this panel is closed
					// before the notice is shown.
					btn_Exit();
					MessageError.view(true, Language.getStr("LETTER_DEL"));
				}
				break;

            case 164:
				{
					int id = Net.readInt(data, 0);
					int type = Net.readInt(data, 4);
					int item = Net.readInt(data, 8);

					Debug.Log("[RCV] PK_LETTER_GET type = " + type + "  data = " + item);
					// Marking the open letter normal disables the receive button on the next
					// frame.
					letter.type = ST_LETTER.TYPE_NORMAL;
                    // Asks the server for fresh user data so that balances changed by the
                    // attachment are reloaded.
                    UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);

                    // The matching list entry is also set to normal so the list icon stops showing
                    // an attachment.
                    UIScrollList list = Info_Letter.instance.list;
					for (int ii = 0; ii < list.Count; ii++)
					{
						UIListItemContainer container = (UIListItemContainer)list.GetItem(ii);
						ST_LETTER _letter = container.GetComponent<ST_LETTER>();

						if (id == _letter.id)
						{
							_letter.type = ST_LETTER.TYPE_NORMAL;
							break;
						}
					}

					switch (type)
					{
						case ST_LETTER.TYPE_GUILD_INVITE: MessageError.view(true, Language.getStr("LETTER_GET_GUILD")); break;
						case ST_LETTER.TYPE_SP: MessageError.view(true, Language.getStr("LETTER_GET_SP")); break;
						// Only item attachments touch the local inventory; SP and guild invites
						// just show a notice.
						case ST_LETTER.TYPE_ITEM: MessageError.view(true, Language.getStr("LETTER_GET_ITEM")); set_AddInventory(item); break;
					}
				}
				break;
        }
    }

    //-----------------------------------------------------------------------
    public void set_AddInventory(int _item)
    { 
        ST_PRICE price = Constant.get_DataPrice(_item);
        UserData.instance.my_data.add_BuyList(price);

        // Here the category is game_id / 10000. Category 2 is added with `false`, and categories 1
        // and 5 are added with `true`. Any other category is only recorded in the buy list.
        if (price.game_id / 10000 == 2)
        {
			UI_Inventory.instance.add_List(false, price.game_id);
        }
        else if (price.game_id / 10000 == 1 ||
                price.game_id / 10000 == 5)
        {
			UI_Inventory.instance.add_List(true, price.game_id);
        }
    }
}
