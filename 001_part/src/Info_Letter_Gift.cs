/*
 * A singleton panel for sending SP to another player by name, with a number pad for entering the
 * amount. Update copies the name field and a fixed body into `s_let` every frame and shows the
 * amount and the player's own SP. btn_Ok checks the name and amount and sends the letter.
 * set_Receive handles the reply by closing the panel and reloading user data.
 */
using UnityEngine;

public class Info_Letter_Gift : MonoBehaviour
{
	static public Info_Letter_Gift instance = null;

    public UIPanel          panel;
    public SpriteText       s_text;
    public UIButton[]       num_btn;
    public ST_LETTER        s_let;
    public UITextField      t_field;
    public SpriteText       my_sp;

    public SpriteText       txt_title;
    public SpriteText       txt_to;
    public SpriteText       txt_desc;

	//-----------------------------------------------------------------------
	static public void view(bool isflag)
	{
		if (isflag == true)
		{
			if (instance != null)
				return;

			GameObject go = (GameObject)Instantiate(Resources.Load("panel/info_letter_gift"));
			instance = go.transform.Find("script").GetComponent<Info_Letter_Gift>();

			instance.panel.BringIn();
			// The pad buttons get their handler only here, once per new panel instance.
			instance.numPadInit();
			// Registers btn_Exit as the exit-popup handler while the panel is open; it is cleared
			// again when the panel closes.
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
    void Update()
    {
        // `s_let` is rebuilt each frame: the recipient name typed in the field is stored in
        // `sender`, and the body names the sending player.
        s_let.type = ST_LETTER.TYPE_SP;
        s_let.sender = t_field.Text;
        s_let.info = string.Format(Constant.TXT("MSG_RECEIVE_SP", "{0}님으로 부터 전송된 SP가 도착 하였습니다"), UserData.instance.my_data.codename);
		s_text.Text = ""+s_let.data;
        my_sp.Text = "" + UserData.instance.my_data.sp;
    }

	//-----------------------------------------------------------------------
    public void numPadInit()
    {
        for (int ii = 0; ii < num_btn.Length; ii++)
        {
            num_btn[ii].AddValueChangedDelegate(new EZValueChangedDelegate(btn_Number));
        }
    }

	//-----------------------------------------------------------------------
    // Ok
	//-----------------------------------------------------------------------
    public void btn_Ok()
    {
        UI_Main.instance.snd_yes.Play();

		// A result of 0 is treated as an empty name and 1 as longer than 10. Each check shows its
		// popup only if no popup is already open.
		int ret = UI_Util.check_StringLen(s_let.sender, 10);
		if (ret == 0)
		{
			if (UI_Popup.instance == null)
			{
				UI_Popup.view(0, "--INFO--", Language.getStr("NONE_INPUT"));
			}
			return;
		}
		else if (ret == 1)
		{
			if (UI_Popup.instance == null)
			{
				UI_Popup.view(0, "--INFO--", Language.getStr("LONG_ID"));
			}
			return;
		}

		// A zero amount cannot be sent.
		if (s_let.data <= 0)
		{
			UI_Popup.view(0, "--INFO--", Language.getStr("MSG_SEND_SP"));
			return;
		}

        UserData.instance.net.send_Letter_Add(s_let);
        // Shows a loading bar for up to 5 seconds while the server replies.
        LoadingBar.view(5f);
    }

	//-----------------------------------------------------------------------
    public void btn_Exit()
    {
        UI_Main.instance.snd_no.Play();
        view(false);
    }

    //-----------------------------------------------------------------------
    // 숫자 버튼
    //-----------------------------------------------------------------------
    public void btn_Number(IUIObject obj)
    {
        UIButton btn = (UIButton)obj;
        string name = btn.gameObject.name;
		string digits = ""+s_let.data;
        if (digits.Length < 1 && name.Equals("0"))
            return;
        // Appends the pressed digit only while the amount has fewer than 7 digits. For example,
        // 123456 followed by 7 becomes 1234567, and any further digit plays the error sound. This
        // keeps the amount at most 9999999.
        if (digits.Length < 7)
        {
            // The button's object name is the digit it enters.
            s_let.data = s_let.data * 10 + int.Parse(name);

            UI_Main.instance.snd_typing.Play();
        }
        else
        {
            UI_Main.instance.snd_typing_err.Play();
        }
    }

    //-----------------------------------------------------------------------
    // 지우기 버튼
    //-----------------------------------------------------------------------
    public void btn_Clear()
    {
        if (s_let.data != 0)
        {
            UI_Main.instance.snd_typing.Play();
        }
        else
        {
            UI_Main.instance.snd_typing_err.Play();
        }

        // Drops the last digit, so 1234 becomes 123; at 0 it stays 0 and the error sound plays.
        s_let.data /= 10;
    }

    //-----------------------------------------------------------------------
    // 응답 받기
    //-----------------------------------------------------------------------
    public void set_Receive(int flag, byte[] data)
    {
        btn_Exit();
        LoadingBar.view(false);

		MessageError.view(true, Language.getStr("LETTER_WRITE"));
        Debug.Log("Letter Gift success Receive!!!!!");
        // Reloads user data so the reduced SP balance is shown.
        UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
        LoadingBar.view(false);
    }

    void Awake()
    {
        txt_title.Text = Constant.TXT("TXT_SP_SEND_TITLE");
        txt_to.Text = Constant.TXT("TXT_SEND_TO");
        txt_desc.Text = Constant.TXT("TXT_SP_SEND_DESC");
    }
}
