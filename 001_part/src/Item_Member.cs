/*
 * Refreshes one room member row every frame from player_info and member_grade. It shows the
 * codename, rank icon and status text, a class label for master, manager or normal grade, and a
 * background chosen by state. It also reports the player's position to the chat room.
 */
using UnityEngine;

public class Item_Member : MonoBehaviour {
    public SpriteText txt_codename;
    public SpriteText txt_class;
    public PackedSprite rank_icon;

    public ST_PLAYER player_info;
    public int member_grade = (int)ROOM_MEMBER_GRADE.ROOM_MEMBER_NORMAL;

    public UIButton btn_click;
    public SpriteText txt_status;
    public PackedSprite img_back;

    public int ind_rank;

	// Use this for initialization
	void Start () {
        // This label is replaced by player_info.state_info on the first Update.
        this.txt_status.Text = Constant.TXT("TXT_STATUS");
	}
	
	// Update is called once per frame
	void Update () {
        this.txt_codename.Text = this.player_info.codename;
        this.rank_icon.PlayAnim(this.player_info.get_Rank());

        this.txt_status.Text = this.player_info.state_info;
#region 방장
        // A grade outside the three listed cases leaves the class label as it was.
        switch (this.member_grade) {
            case (int)ROOM_MEMBER_GRADE.ROOM_MEMBER_MASTER:
                this.txt_class.Text = Constant.TXT("TXT_CLASS_MASTER", "마스터");
                break;
            case (int)ROOM_MEMBER_GRADE.ROOM_MEMBER_MANAGER:
                this.txt_class.Text = Constant.TXT("TXT_CLASS_MANAGER", "매니저");
                break;
            case (int)ROOM_MEMBER_GRADE.ROOM_MEMBER_NORMAL:
                this.txt_class.Text = Constant.TXT("TXT_CLASS_MEMBER", "일반");
                break;
        }
        #endregion

        #region back_image
        int back_num = 0;
        // State 0 selects background 1 and any other state selects 0; the animation is replayed
        // only when the index changes.
        if (this.player_info.state == 0)
            back_num = 1;
        else
            back_num = 0;
        if (this.img_back.CurAnimIndex != back_num)
            this.img_back.PlayAnim(back_num);
        #endregion
        Room_Chatting.instance.send_PlayerPosition(this.player_info);
	}
}
