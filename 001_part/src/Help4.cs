/*
 * Sets the dash and skill help labels and their titles from localized strings once, in Start.
 */
using UnityEngine;

public class Help4 : MonoBehaviour {

	public SpriteText txt_dash;
	public SpriteText txt_skill;
	public SpriteText txt_dashTitle;
	public SpriteText txt_skillTitle;

	void Start() {
		txt_dash.Text		= Language.getStr ("help_dash");
		txt_skill.Text		= Language.getStr ("help_skill");
		txt_dashTitle.Text	= Language.getStr ("help_dash_title");
		txt_skillTitle.Text	= Language.getStr ("help_skill_title");
	}

	/// <summary>
	/// Empty, so nothing changes per frame.
	/// </summary>
	void Update() {
	}
}
