/*
 * Shows the help panel, loaded from the panel/help resource, as a single instance. Start fills its
 * scroll list with the preassigned items. It registers btn_Exit with UI_Main as the exit handler;
 * view(false) dismisses and destroys the panel and clears that handler.
 */
using UnityEngine;

public class UI_Help : MonoBehaviour {
    public UIPanel panel;
    public static UI_Help instance = null;
    public UIScrollList list;
    public UIListItem[] items;
    public SpriteText title;
    public static void view(bool isflag)
    {
        if (isflag)
        {
            // A second open while a panel exists does nothing, so at most one help panel is alive.
            if (instance != null) return;
            GameObject game_obj = (GameObject)Instantiate(Resources.Load("panel/help"));
            instance = game_obj.transform.Find("script").GetComponent<UI_Help>();

            UI_Main.setExit(instance.btn_Exit);
        }
        else
        {
            if (instance != null)
            {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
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
