/*
 * Sets the clan help label and its title from localized strings in Start.
 */
using UnityEngine;

public class Help6 : MonoBehaviour {

	public SpriteText txt_clan;
	public SpriteText txt_clanTitle;

	void Start() {
		txt_clan.Text		= Language.getStr ("help_clan");
		txt_clanTitle.Text	= Language.getStr ("help_clan_title");
	}
}
