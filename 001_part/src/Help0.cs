/*
 * Fills the help screen's eleven text labels and its title once at start, looking up each string
 * by key (uihelp1 to uihelp11, then uihelpTitle) through Language.getStr.
 */
using UnityEngine;

public class Help0 : MonoBehaviour 
{
	public SpriteText txt1;
	public SpriteText txt2;
	public SpriteText txt3;
	public SpriteText txt4;
	public SpriteText txt5;
	public SpriteText txt6;
	public SpriteText txt7;
	public SpriteText txt8;
	public SpriteText txt9;
	public SpriteText txt10;
	public SpriteText txt11;
	public SpriteText txtTitle;
	
	// Use this for initialization
	void Start () 
	{
		// Every field must be linked in the inspector, because an unset one throws here and leaves
		// the labels after it unfilled.
		txt1.Text = Language.getStr("uihelp1");
		txt2.Text = Language.getStr("uihelp2");
		txt3.Text = Language.getStr("uihelp3");
		txt4.Text = Language.getStr("uihelp4");
		txt5.Text = Language.getStr("uihelp5");
		txt6.Text = Language.getStr("uihelp6");
		txt7.Text = Language.getStr("uihelp7");
		txt8.Text = Language.getStr("uihelp8");
		txt9.Text = Language.getStr("uihelp9");
		txt10.Text = Language.getStr("uihelp10");
		txt11.Text = Language.getStr("uihelp11");
		txtTitle.Text = Language.getStr("uihelpTitle");
	}
}
