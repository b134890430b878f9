/*
 * Draws one row of the player ranking list from the ST_PLAYER in info. It refreshes every frame,
 * so assigning a new info is enough to change the row.
 */
using UnityEngine;

public class Item_Rank : MonoBehaviour {
    public ST_PLAYER info;

    public UIListItemContainer item;
    public SpriteText str_no;
    public Clan_Mark img_clan;
    public SpriteText txt_clan;
    public PackedSprite img_grade;
    public SpriteText txt_codename, str_score;

    public ST_PLAYER st_player;

	void Start () {
        clear();
	}
	
	void Update () {
        // An id of 0 marks an empty slot, which is blanked instead of drawn.
        if (info.id != 0)
        {
            img_grade.renderer.enabled = true;
            img_clan.draw(info);
            txt_clan.Text = info.guild_name;
            img_grade.PlayAnim(info.get_Rank());
            txt_codename.Text = info.codename;
            str_score.Text = "" + info.score;
            str_no.Text = "" + info.rank;
        }
        else clear();
	}
    #region INPUT
    public void clear()
    {
        img_clan.draw(null);
        // The grade sprite is hidden rather than given an index; the filled branch in Update turns
        // it back on.
        img_grade.renderer.enabled = false;
        txt_clan.Text = string.Empty;
        txt_codename.Text = string.Empty;
        str_score.Text = string.Empty;
        str_no.Text = string.Empty;
    }
    #endregion
}
