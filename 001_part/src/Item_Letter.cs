/*
 * One row of the letter list, redrawn every frame from its `letter`.
 */
using UnityEngine;

public class Item_Letter : MonoBehaviour
{
	public UIButton				btn;
	public ST_LETTER			letter;
	public PackedSprite			bar;
	public PackedSprite			img_read;
	public PackedSprite			img_type;
	public SpriteText			txt_sender;
	public SpriteText			txt_date;

    void Start()
    {

    }

    //---------------------------------------------------------------------
    void Update()
    {
        // The read flag is used directly as the frame index for both the bar and the read icon.
        bar.PlayAnim(letter.check);
        img_read.PlayAnim(letter.check);

        img_type.PlayAnim(letter.type);
        txt_sender.Text = letter.sender;
		txt_date.Text = letter.date;

        // Rows whose id is 0 cannot be pressed.
        btn.controlIsEnabled = (letter.id == 0) ? false : true;
    }
}
