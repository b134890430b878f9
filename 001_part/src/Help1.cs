/*
 * Sets the movement and shooting help texts and their titles once at start, using Language.getStr
 * keys.
 */
using UnityEngine;

public class Help1 : MonoBehaviour 
{
	public SpriteText txt_move;
	public SpriteText txt_shot;
	public SpriteText txt_moveTitle;
	public SpriteText txt_shotTitle;
	// Use this for initialization
	void Start () 
	{
		txt_move.Text = Language.getStr("help_character");
		txt_shot.Text = Language.getStr("help_shot");
		txt_moveTitle.Text = Language.getStr("help_character_title");
		txt_shotTitle.Text = Language.getStr("help_shot_title");
	}
}
