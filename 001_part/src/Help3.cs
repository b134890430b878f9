/*
 * Fills the help screen's texts on start. The support text comes from Constant.SUPPORT, or from
 * the language table when that is null or empty, and the section titles and version label are set
 * from fixed keys.
 */
using UnityEngine;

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
