/*
 * Draws one row of the room list every frame from its `st_room`. A positive type is a real room:
 * id, mode, state, player count, map, game mode, clan names and hidden flag each choose a sprite
 * frame or text. Any other type is an empty slot showing a "loading" or "make" state. Sprites and
 * texts are changed only when the value differs, so running animations are not restarted every
 * frame.
 */
using UnityEngine;

public class Item_Lobby : MonoBehaviour 
{
	public UIListItem			item;
    public PackedSprite         img_map;
	public SpriteText			txt_name;
	public PackedSprite			img_mode;
    public PackedSprite         img_player;
    public PackedSprite         img_state;
	public PackedSprite			img_mode_game;

    public PackedSprite         img_clan;
    public PackedSprite         img_hide;

    public SpriteText           txt_clan1;
    public SpriteText           txt_clan2;

	public ST_ROOM				st_room;


    void Update()
    {
        // Hidden list items are deactivated along with all their children, and nothing else is
        // drawn.
        if (item.IsHidden())
        {
            item.gameObject.SetActiveRecursively(false);
            return;
        }

        int type = st_room.TYPE;
        int id = st_room.ID;
        int state = st_room.STATE;
        int join_player = st_room.get_CountRoomPlayers();

        if (type > 0)     // 방정보
        {
            string id_text = "" + id;
            if (txt_name.Text != id_text)
                txt_name.Text = id_text;


            int ind_anim = 0;

            switch (type)
            {
                // Room types map to the named states of the mode sprite; any other positive type
                // keeps frame 0.
                case ST_ROOM.TYPE_SINGLE: ind_anim = img_mode.GetStateIndex("single"); break;
                case ST_ROOM.TYPE_TEAM: ind_anim = img_mode.GetStateIndex("team"); break;
                case ST_ROOM.TYPE_CLAN: ind_anim = img_mode.GetStateIndex("clan"); break;
                case ST_ROOM.TYPE_PRACTICE: ind_anim = img_mode.GetStateIndex("practice"); break;
            }

            if (ind_anim != img_mode.CurAnimIndex)
                img_mode.PlayAnim(ind_anim);

            ind_anim = 0;
            if (type == ST_ROOM.TYPE_PRACTICE)
            {
                // Practice rooms have no wait or playing state.
                ind_anim = img_state.GetStateIndex("NONE");
            }
            else
            {
                ind_anim = (state == ST_ROOM.STATE_READY) ? img_state.GetStateIndex("wait") : img_state.GetStateIndex("playing");
            }

            if (ind_anim != img_state.CurAnimIndex)
                img_state.PlayAnim(ind_anim);


            // The player count selects a state named by its number, so 3 players plays state "3".
            ind_anim = img_player.GetStateIndex("" + join_player);
            if (img_player.CurAnimIndex != ind_anim)
                img_player.PlayAnim(ind_anim);


            ind_anim = 0;
            // Map numbers below MAP_RANDOM are used directly as frame indexes; any other value
            // shows the RANDOM state.
            if (st_room.MAP < ST_ROOM.MAP_RANDOM)
            {
                ind_anim = st_room.MAP;
            }
            else
            {
                ind_anim = img_map.GetStateIndex("RANDOM");
            }

            if (ind_anim != img_map.CurAnimIndex)
                img_map.PlayAnim(ind_anim);


            ind_anim = 0;
            // Modes 0 to 5 use frames 1 to 6, and any other mode uses frame 0.
            switch (st_room.MODE)
            {
                case 0: ind_anim = 1; break;
                case 1: ind_anim = 2; break;
                case 2: ind_anim = 3; break;
                case 3: ind_anim = 4; break;
                case 4: ind_anim = 5; break;
                case 5: ind_anim = 6; break;
            }

            if (ind_anim != img_mode_game.CurAnimIndex)
                img_mode_game.PlayAnim(ind_anim);


            ind_anim = (type == ST_ROOM.TYPE_CLAN) ? 1 : 0;
            if (img_clan.CurAnimIndex != ind_anim)
                img_clan.PlayAnim(ind_anim);



            // Clan names are only shown for clan rooms and are cleared for all other rooms.
            if (type == ST_ROOM.TYPE_CLAN)
            {
                if (txt_clan1.Text != st_room.clan1)
                    txt_clan1.Text = st_room.clan1;

                if (txt_clan2.Text != st_room.clan2)
                    txt_clan2.Text = st_room.clan2;
            }
            else
            {
                if (txt_clan1.Text != string.Empty)
                    txt_clan1.Text = string.Empty;

                if (txt_clan2.Text != string.Empty)
                    txt_clan2.Text = string.Empty;
            }

            // The hidden flag is used directly as the frame index.
            if (img_hide.CurAnimIndex != st_room.hide)
                img_hide.PlayAnim(st_room.hide);
        }
        else    // 빈방
        {
            txt_name.Text = "" + st_room.ID;

			// Type -1 shows the loading state; any other non-positive type shows the make-room
			// state.
			img_mode.PlayAnim((type == -1) ? "loading" : "make");

            img_state.PlayAnim("NONE");
            img_player.PlayAnim("0");
            img_map.PlayAnim("NONE");

            img_mode_game.PlayAnim(0);
            img_clan.PlayAnim(0);
            img_hide.PlayAnim(0);

            txt_clan1.Text = txt_clan2.Text = string.Empty;
        }
    }
}
