/*
 * Refreshes one channel list row every frame from its ST_CHANNEL: its name, an occupancy bar, a
 * background cycled by row number, and a grade range.
 */
using UnityEngine;

public class Item_Channel : MonoBehaviour {

	public UIListItem item;
	public SpriteText text_name;
	public SpriteText text_limit;
	public PackedSprite img_bar, img_back;

	public int ind_bar = 0;
	public int ind_img = 0;

	public ST_CHANNEL ch;

	void Update () {
		text_name.Text = this.ch.ch_name;

		// For example, 30 of 60 users gives 50 percent; 50/20 = 2 selects bar frame 2, and the
		// frame is capped at 4.
		int per = this.ch.connect_user * 100 / this.ch.connect_max;
		int birdCount = Mathf.Min ( 4, per / 20 );

		int index = int.Parse(this.item.name);
		this.img_bar.PlayAnim (birdCount);
		this.img_back.PlayAnim (index%3);

		this.text_limit.Text = "";
		// When both limits are zero the row has no grade range, so the label stays empty.
		if ( this.ch.limit_min != 0 || this.ch.limit_max != 0 ) {
			string rank1 = Data.grade[ch.limit_min].getName();
			string rank2 = Data.grade[ch.limit_max].getName();
			this.text_limit.Text = rank1+" ~ "+rank2;
		}
	}
}
