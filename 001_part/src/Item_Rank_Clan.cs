/*
 * Draws one row of the clan ranking list from clan. It refreshes every frame, and an id of 0 shows
 * an empty row.
 */
using UnityEngine;

public class Item_Rank_Clan : MonoBehaviour {
    public ST_GUILD clan;
    public UIListItemContainer item;
    public SpriteText str_no;
    public Clan_Mark script_mark;
    public SpriteText str_codename, str_score;

    void Start()
    {
        str_codename.Text = string.Empty;
        str_score.Text = string.Empty;
    }

    void Update()
    {
        // The mark is drawn even for an empty slot, which is why clear also zeroes the mark
        // entries.
        script_mark.draw_Clan(clan);
        if (clan.id != 0)
        {
            str_codename.Text = clan.name_clan;
            str_score.Text = "" + clan.point;
            str_no.Text = "" + clan.rank;
        }
        else
        {
            str_codename.Text = "";
            str_score.Text = "";
            str_no.Text = "";
        }
    }

    #region INPUT
    /// <summary>
    /// Zeroing the id makes the next Update blank the row's text. This changes the shared ST_GUILD
    /// object itself, not just this row.
    /// </summary>
    public void clear()
    {
        clan.id = 0;
        for (int i = 0; i < clan.mark.Length; i++)
        {
            clan.mark[i] = 0;
        }
    }
    #endregion
}
