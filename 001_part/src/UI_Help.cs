using UnityEngine;

/// <summary>
/// Fills the help screen's info texts once at start; an empty or null support string falls back to
/// the localized default text.
/// </summary>
public class Help3 : MonoBehaviour
{

    public SpriteText txt;
    public SpriteText txt_version;
    public SpriteText txt_appid;
    public SpriteText txt_apptitle;
    public SpriteText txt_infoTitle;
    public SpriteText txt_supportTitle;

    void Start()
    {
        if (Constant.SUPPORT == null || Constant.SUPPORT.Length <= 0)
        {
            txt.Text = Language.getStr("help_support");
        }
        else
        {
            txt.Text = Constant.SUPPORT;
        }
        txt_version.Text = "1.1.5";
        txt_infoTitle.Text = Language.getStr("help_info_title");
        txt_supportTitle.Text = Language.getStr("help_support_title");
    }
}
public class UI_Help : MonoBehaviour {
    public UIPanel panel;
    public static UI_Help instance = null;
    public UIScrollList list;
    public UIListItem[] items;
    public SpriteText title;
    /// <summary>
    /// Opens or closes the single help panel; opening again while one exists does nothing, and
    /// closing when none exists does nothing.
    /// </summary>
    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null) return;
            GameObject game_obj = (GameObject)Instantiate(Resources.Load("panel/help"));
            // The prefab must hold a child named "script" carrying this component, or this lookup
            // fails.
            instance = game_obj.transform.Find("script").GetComponent<UI_Help>();

            UI_Main.setExit(instance.btn_Exit);
        }
        else
        {
            if (instance != null)
            {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                // Clearing the static reference lets the next open call build a fresh panel.
                instance = null;

                UI_Main.setExit(null);
            }
        }
    }
    void Start()
    {
        title = transform.parent.Find("tab/title").GetComponent<SpriteText>();
        title.Text = Language.getStr("TXT_HELP");//언어발생 처리

        for (int i = 0; i < items.Length; i++)
        {
            list.CreateItem(items[i].gameObject);
        }
    }
    public void btn_Exit()
    {
        UI_Main.instance.snd_check.Play();
        view(false);
    }
}
