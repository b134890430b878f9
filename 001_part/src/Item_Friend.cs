/*
 * Drives one row in a friend list. set copies the player's codename, clan mark, guild name and
 * rank into the row. Update then runs every frame to refresh the status text and move the select
 * button in or out along z by 10 units, depending on whether the friend screen or the friend info
 * screen is open. It also picks the button and background animations, reports the player to the
 * chat room, and starts a one-time photo download for rows that have a platform id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Item_Friend : MonoBehaviour {

	public UIListItemContainer	item;
	public SpriteText			text_name;
	public SpriteText			text_state;
	public SpriteText			text_clan;
	public Clan_Mark			script_clan;
	public PackedSprite			rank_icon;
	public UIButton				btn_select;
	public UIButton				btn;

	//상대 정보를 받아서 처리한다.
	public ST_PLAYER user;
	public PackedSprite img_back;

	public SimpleSprite kakao_photo;
	public SpriteText kakao_name;

	//추가 정보.
	private string str_status;
	private string str_channel;

    private bool is_downlaod;       //리스트 다운 되었나?
    public bool is_invite = false;      //초대 받은 애들!

	#region system
	/// <summary>
	/// Awake starts the select button, platform name and photo 10 units out on z. Update moves them
	/// back by -10 when they should show, and the pos.z checks stop each move from repeating every
	/// frame.
	/// </summary>
	void Awake() {
		this.text_name.Text 	= string.Empty;
		this.text_clan.Text		= string.Empty;
        this.is_invite = false;

        btn_select.gameObject.transform.Translate(0f, 0f, 10f);

        this.kakao_name.gameObject.transform.Translate(0f, 0f, 10f);
        this.kakao_photo.gameObject.transform.Translate(0f, 0f, 10f);
	}

	// Use this for initialization
	void Start () {
        this.rank_icon.PlayAnim("OFF");
        this.img_back.PlayAnim(1);
		this.set ();
	}
	#endregion

	//설정, 정보 입력.
	public void set() {
		this.script_clan.draw(null);

		this.text_name.Text 	= string.Empty;
		this.text_clan.Text		= string.Empty;

		this.rank_icon.PlayAnim("OFF");


		//정보 입력.
		if(this.user.codename != null && this.user.codename != string.Empty) {
			this.text_name.Text 	= this.user.codename;
			this.script_clan.draw(this.user);
			this.text_clan.Text		= this.user.guild_name;
			this.rank_icon.PlayAnim(this.user.get_Rank());	
		}

		if (is_kakao()) {
			this.kakao_name.Text = this.user.kakao_name;
		}

	}

	void Update () {
		this.text_state.Text = this.user.state_info;
		//유저 상태에 따른 표시 변화.. 


		#region buttion. 셀렉, 또는 초대.
		//친구 상태, 접속 아니면. 급속히 사라진다.
		if(UI_Friend.instance != null) {
			Vector3 pos = this.btn_select.gameObject.transform.localPosition;

			//상태에 따르 out_x 이동.
			if(UI_Friend.instance.state == UI_Friend.STATE_KAKAO && this.user.id != 0) {
				if(pos.z > 0)
					this.btn_select.gameObject.transform.Translate(0f, 0f, -10f);

                    //차단 되었으면.
                if (user.kakao_blocked) {
                    this.btn_select.controlIsEnabled = false;
                        //초대 누르기전에.
                        if( !this.is_invite )
                            this.btn_select.PlayAnim(3, 1);
                }
                    //아직은 초대 X.
                else {
                    if (!this.is_invite)
                        this.btn_select.PlayAnim(0, 3);
                }
			}

			else {
                if (user.state == 2) {          //접속이다.
                    if (pos.z > 0)
                        this.btn_select.gameObject.transform.Translate(0f, 0f, -10f);
                }
                else {
                    if (user.state != 2 && pos.z < 0f)
                        this.btn_select.gameObject.transform.Translate(0f, 0f, 10f);
                }

                //초대 누르기전에.
                if( !this.is_invite )
                    this.btn_select.PlayAnim(0, 3);
			}

            //초대 상태에 따르 버튼 변화.
            if (is_invite) {
                this.btn_select.PlayAnim(3, 2);
            }

		}

		//카카오 초대를 위함.
		else if(Info_Friend.instance != null) {
			Vector3 pos = this.btn_select.gameObject.transform.localPosition;
			
			//초대 버튼.
			if(Info_Friend.instance.type == Info_Friend.TYPE_GAME) {
				if(pos.z > 0)
					this.btn_select.gameObject.transform.Translate(0f, 0f, -10f);

				this.btn_select.PlayAnim(0, 2);
			}
            //초대 선택
            else {
                if( !user.kakao_is_download ) {       //다운로드 가능
					if(pos.z > 0)
						this.btn_select.gameObject.transform.Translate(0f, 0f, -10f);

                    // Alternates frames every two seconds. For example, Time.time 5.3 gives 1.3
                    // and frame 0, while 6.5 gives 2.5 and frame 1. A zero reward constant pins it
                    // to frame 0.
                    int frame = ( Time.time % 4f < 2f ) ? 0 : 1;

					if(Constant.SC_KAKAO_REWORD_SP == 0) 
						frame = 0;

                    if (user.kakao_blocked || user.kakao_is_invite) {
						this.btn_select.PlayAnim(3, 0);
                        this.btn_select.controlIsEnabled = false;
                    } else {
						this.btn_select.PlayAnim(0, frame);
                    }
				}
				else {
					if(pos.z < 0)
						this.btn_select.gameObject.transform.Translate(0f, 0f, 10f);
				}
			}
		}

        if (is_kakao()) {
            Vector3 pos = this.kakao_name.gameObject.transform.localPosition;
            if (pos.z > 0) {
                this.kakao_name.gameObject.transform.Translate(0f, 0f, -10f);
                this.kakao_photo.gameObject.transform.Translate(0f, 0f, -10f);
            }
        }
		#endregion

		#region back
		// State 0 picks background 1 and any other state picks 0. PlayAnim runs only when the
		// index changes, so the animation is not restarted each frame.
		int back_num = 0;
        if (this.user.state == 0)
            back_num = 1;
        else
            back_num = 0;
		if(this.img_back.CurAnimIndex != back_num) {
			this.img_back.PlayAnim(back_num);
		}
		#endregion

        //다운로드 금지.
        if (is_kakao() && !user.kakao_is_download) {
            this.img_back.PlayAnim(2);
        }

		Room_Chatting.instance.send_PlayerPosition(this.user);

        //카카오 파트.
        if (is_kakao() && !is_downlaod) {
            this.kakao_name.Text = this.user.kakao_name;
            //다운로드 진행.
            if (this.user.kakao_url != null && this.user.kakao_url != string.Empty) {
                StartCoroutine(this.down_Img());
            }
        }
	}

	//추가기능.
	#region 카카오 추가.
    public bool is_kakao() {
        if (user.kakao_id != null && this.user.kakao_id != string.Empty) {
            return true;

        }
        return false;
    }

    IEnumerator down_Img() {
        // Set before the request, so Update does not start it again while it is in flight or
        // after it failed.
        is_downlaod = true;
        WWW www = new WWW(this.user.kakao_url);
        yield return www;

        if (www.error == null) {
            //1. gif면 아예 통과시켜 버리자!
            if (this.user.kakao_url.Substring(this.user.kakao_url.Length - 3, 3) != "gif") {
                //2. 텍스쳐를 붙이자!
                this.kakao_photo.renderer.material.mainTexture = www.texture;
            }
        }

        www.Dispose();
        www = null;

        yield break;
    }
    #endregion
}
