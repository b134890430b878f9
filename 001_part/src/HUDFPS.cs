using UnityEngine;
using System;

public class HUDFPS : MonoBehaviour
{
	// Update this often
	private float	updateInterval = 0.1f;

	private float	accum;   // FPS accumulated over the interval
	private int	frames;   // Frames drawn over the interval
	private float	timeleft; // Left time for current interval

	private SpriteText text;

    public static HUDFPS instance;

	void Start ()
	{
        if( instance == null )
        {
            instance = this;
        }

		timeleft = updateInterval;
        text = GetComponent<SpriteText>();
	}

	void Update ()
	{
        UserData ud = UserData.instance;
        if( ud == null )
        {
            // Nothing is counted until UserData exists.
            return;
        }

		timeleft -= Time.deltaTime;
		// Adds each frame's rate scaled by timeScale, so a paused game (timeScale 0) reports 0 FPS
		// and shows red.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
            // Mean of per-frame rates, not frames over elapsed time: frames of 0.02s and 0.08s
            // give (50+12.5)/2 = 31.25.
            float fps = accum / frames;
			string fmt = System.String.Format("{0:F2} FPS",  fps);

            Net net = ud.net;
            string msg;
            msg  = fmt + " [" + Screen.width + "," + Screen.height + "]";
            msg += " N=" + net.isConnect() + " R[" + net._dbg_read_count + "] W[" + net._dbg_write_count + "] ";
            if( Constant.is_Gyro() )
            {
                msg += "\n" + 
                    " Gyro = " + Constant.get_Gyro().x +
                    " " + Constant.get_Gyro().y
                    ;
            }

            text.Text = msg;
			// Color it red if frame rate is below 10, yellow if below 30
			if( fps < 10 )
            {
				text.SetColor(Color.red);
            }
			else
            {
				if( fps < 30 )
                {
					text.SetColor(Color.yellow);
                }
				else
                {
					text.SetColor(Color.green);
                }
            }
			// Restarts a full interval; time overshot past zero is dropped.
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
