/*
 * Fills one ranking-list row each frame from player records: when info has a nonzero id it shows
 * the clan mark, clan name, grade animation, codename, score and the stored rank number. It
 * disables the back button on the local user's own row. When the player has a Kakao id, it shows
 * their Kakao name and downloads their photo once through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class Item_Rank_Kakao : MonoBehaviour {

	public ST_PLAYER info;
	public UIListItemContainer item;
    public SpriteText str_no;
    public Clan_Mark img_clan;
    public SpriteText txt_clan;
    public PackedSprite img_grade;
    public SpriteText txt_codename;
    public SpriteText str_score;    
    public ST_PLAYER st_player;

    public SimpleSprite kakao_photo;
    public SpriteText kakao_name;
    public UIButton btn_back;
    public int i_rank;

    private bool is_downlaod =false;

    void Start()
    {
        // The rank is copied once here, so later changes to st_player.rank do not reach the row.
        i_rank = st_player.rank;
    }

	void Update () {
        // An id of 0 means no data yet, so the display fields are left as they are.
        if (info.id != 0)
        {

            img_grade.renderer.enabled = true;
            
            // 기존 마크 이미지
            img_clan.draw(info);
            txt_clan.Text = info.guild_name;
            img_grade.PlayAnim(info.get_Rank());
            txt_codename.Text = info.codename;
            str_score.Text = "" + info.score;
            str_no.Text = "" + i_rank;
        }

        if (st_player.id == UserData.instance.my_data.id)
        {
            btn_back.controlIsEnabled = false;
        }


  
        // is_downlaod is set before the coroutine starts, so later frames skip this block. If the
        // URL is empty, the flag stays false and the name is written again every frame.
        if(is_kakao() && !is_downlaod)
        {
            kakao_name.Text = st_player.kakao_name;
            if (st_player.kakao_url != null && st_player.kakao_url != string.Empty)
            {
                is_downlaod = true;
                StartCoroutine(down_Img());
            }
        }

	}

    /// <summary>
    /// Returns true only when kakao_id is neither null nor empty.
    /// </summary>
    public bool is_kakao()
    {
        if (st_player.kakao_id != null && st_player.kakao_id != string.Empty)
            return true;
        else
            return false;
    }

    IEnumerator down_Img()
    {

            WWW www = new WWW(st_player.kakao_url);
            yield return www;
            is_downlaod = true;

            // The last three characters of the URL are compared. For example, a URL ending in
            // "png" is applied as the photo texture, while one ending in "gif" leaves the photo
            // unchanged.
            if (st_player.kakao_url.Substring(st_player.kakao_url.Length - 3, 3) != "gif")
                kakao_photo.renderer.material.mainTexture = www.texture;
    }
}
