/*
 * Shows a short description next to an item button on the ID card. Every button in btn_item shares
 * one handler, which picks a localized text from the name of the button's parent. It then moves
 * the info panel to the button's height and shows it. A three-second coroutine hides the panel
 * again.
 */
using UnityEngine;
using System.Collections;

public class Info_Idcard_Item : MonoBehaviour {

    public UIButton[] btn_item;
    public PackedSprite item_teamkill;
    public PackedSprite item_grenade_power_up;
    public PackedSprite item_hp;
    public PackedSprite item_melee;
    public PackedSprite item_score;
    public PackedSprite item_bullet_main;
    public PackedSprite item_grenade_plus;
    public PackedSprite item_respawn;
    public PackedSprite item_bullet_sub;

    public UIPanel panel_info;
    public SpriteText txt_item_info;

    void Start()
    {
        // Start must run before clicks reach btn_Item, since this is where each button gets its
        // handler.
        foreach (UIButton button in btn_item)
            button.SetValueChangedDelegate(btn_Item);
    }

    void OnEnable()
    {
        // Dismissing on enable means a tooltip left open never reappears when the card is shown
        // again.
        panel_info.Dismiss();
    }

    void Update()
    {
       
    }

    //#FOX_UI
    public void btn_Item(IUIObject obj)
    {
        UI_Main.instance.snd_bu.Play();
        UIButton button = (UIButton)obj;

        // A parent name not listed here still plays the click sound but shows no text.
        if (button.transform.parent.name == "teamkill")
            set_Display(button.transform.position, Language.getStr("SS_AVOID_TEAMKILL"));
        else if (button.transform.parent.name == "grenade_up")
            set_Display(button.transform.position, Language.getStr("SS_GRENADE_POWER_UP"));
        else if (button.transform.parent.name == "hp")
            set_Display(button.transform.position, Language.getStr("SS_HP_UP"));
        else if (button.transform.parent.name == "knife_up")
            set_Display(button.transform.position, Language.getStr("SS_KNIFE_POWER_UP"));
        else if (button.transform.parent.name == "exp")
            set_Display(button.transform.position, Language.getStr("SS_POINT_UP"));
        else if (button.transform.parent.name == "bullet_primary")
            set_Display(button.transform.position, Language.getStr("SS_PRIMARY_BULLET_UP"));
        else if (button.transform.parent.name == "bullet_secondary")
            set_Display(button.transform.position, Language.getStr("SS_SECONDARY_BULLET_UP"));
        else if (button.transform.parent.name == "grenade_plus")
            set_Display(button.transform.position, Language.getStr("SS_GRENADE_B_UP"));
        else if (button.transform.parent.name == "respawn")
            set_Display(button.transform.position, Language.getStr("SS_FAST_RESPAWN"));

    }

    public void set_Display(Vector3 pos,string txt)
    {
        // The panel keeps its own x and takes the button's y. Its z is one unit past the button's.
        panel_info.transform.position = new Vector3(panel_info.transform.position.x, pos.y, pos.z + 1f);
        // The text is fitted to a width of 142.
        Constant.GetFontAutoSize(txt_item_info, txt, 142);
        panel_info.BringIn();
        // Stopping the named coroutine before starting it again keeps a single timer. Repeated
        // clicks restart the full three-second countdown instead of an earlier timer hiding the
        // new text.
        StopCoroutine("set_InfoHide");
        StartCoroutine("set_InfoHide");
    }

    IEnumerator set_InfoHide()
    {
        yield return new WaitForSeconds(3f);
        panel_info.Dismiss();
    }
}
