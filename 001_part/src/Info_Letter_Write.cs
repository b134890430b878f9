/*
 * A singleton panel for writing a text letter. set_Done copies the name and body fields into the
 * `ST_LETTER` component on the panel and warns when the body needs more than five display lines.
 * btn_Ok checks the name, the body length and the line count before sending, and set_Receive
 * closes the panel when the server replies.
 */
using UnityEngine;

public class Info_Letter_Write : MonoBehaviour 
{
	static public Info_Letter_Write instance = null;

	public UIPanel			panel;
	public UITextField		input_name;
	public UITextField		input_info;

    public SpriteText       txt_title;
    public SpriteText       txt_to;

	//-----------------------------------------------------------------------
	static public void view(bool isflag)
	{
		if (isflag == true)
		{
			if (instance != null)
				return;

			GameObject go = (GameObject)Instantiate(Resources.Load("panel/info_letter_write"));
			instance = go.transform.Find("script").GetComponent<Info_Letter_Write>();

			instance.panel.BringIn();
			// While the panel is open, the exit popup is routed to btn_Exit; closing the panel
			// clears it.
			UI_Main.setExitPopUp(new delegateExitView(instance.btn_Exit));
		}
		else
		{
			if (instance != null)
			{
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
				UI_Main.setExitPopUp(null);
			}
		}
	}

	//-----------------------------------------------------------------------
    // Valuechanged 세팅
	//-----------------------------------------------------------------------
    public void set_Done()
    {
        // The letter being composed is a component on the panel object, shared by set_Done and
        // btn_Ok.
        ST_LETTER data = panel.GetComponent<ST_LETTER>();
        data.sender = input_name.text;
        data.info = input_info.Text;

        // The warning is skipped when another popup is already open.
        if (input_info.spriteText.GetDisplayLineCount() > 5 && UI_Popup.instance == null)
        {
			UI_Popup.view(0, "--INFO--", Language.getStr("LONG_LETTER"));
        }

        Debug.Log("line = " + input_info.spriteText.GetDisplayLineCount());
        Debug.Log("capacity = " + input_info.spriteText.DisplayString.Length);
    }

	//-----------------------------------------------------------------------
    // Ok
	//-----------------------------------------------------------------------
	public void btn_Ok()
	{
        UI_Main.instance.snd_yes.Play();

		ST_LETTER data = panel.GetComponent<ST_LETTER>();

        // A result of 0 is treated as empty and 1 as longer than the limit of 10 characters for
        // the name.
        int ret = UI_Util.check_StringLen(data.sender, 10);
		if (ret == 0)
        {
			if (UI_Popup.instance == null)
            {
                // 닉네임을 입력해주세요.
				UI_Popup.view(0, "--INFO--", Constant.TXT("NONE_INPUT", "NONE_INPUT"));
            }
			return;
        }
        else if (ret == 1)
        {
			if (UI_Popup.instance == null)
            {
                // 닉네임이 너무 길어요.
				UI_Popup.view(0, "--INFO--", Constant.TXT("LONG_ID", "LONG_ID"));
            }
			return;
        }

        // The body is checked against 200 characters; 0 means empty and 1 means too long.
        ret = UI_Util.check_StringLen(data.info, 200);
        Debug.Log(string.Format("letter.info[{0:S}]:", data.info));
        if (ret == 0)
        {
            // 글 내용을 적어주세요.
			if (UI_Popup.instance == null)
            {
				UI_Popup.view(0, "--INFO--", Constant.TXT("EMPTY_LETTER", "EMPTY_LETTER"));
            }
            return;
        }

        if (ret == 1)
        {
			if (UI_Popup.instance == null)
            {
                // 글이 너무 길어요.
				UI_Popup.view(0, "--INFO--", Constant.TXT("LONG_LETTER", "LONG_LETTER"));
            }
            return;
        }

        // Even when result 2 is returned, a body that wraps to more than five display lines is
        // refused.
        if (ret == 2 && input_info.spriteText.GetDisplayLineCount() > 5)
        {
			if (UI_Popup.instance == null)
            {
                // 글이 너무 길어요.
				UI_Popup.view(0, "--INFO--", Constant.TXT("LONG_LETTER", "LONG_LETTER"));
            }
            return;
        }

		// The loading bar is shown before the request goes out and is hidden in set_Receive.
		LoadingBar.view(5f);
        UserData.instance.net.send_Letter_Add(data);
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
		btn_Exit();
		LoadingBar.view(false);
		MessageError.view(true, Language.getStr("LETTER_WRITE"));

        Debug.Log("Letter success Receive!!!!!");
    }
    void Awake()
    {
        txt_title.Text = Constant.TXT("TXT_LETTER_WRITE_TITLE");
        txt_to.Text = Constant.TXT("TXT_SEND_TO");
    }
}
