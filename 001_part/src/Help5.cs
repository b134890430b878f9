/*
 * Sets the letter help label and its title from localized strings once, in Start.
 */
using UnityEngine;

public class Help5 : MonoBehaviour {

	public SpriteText txt_letter;
	public SpriteText txt_letterTitle;

	void Start() {
		txt_letter.Text		= Language.getStr ("help_letter");
		txt_letterTitle.Text	= Language.getStr ("help_letter_title");
	}
}
