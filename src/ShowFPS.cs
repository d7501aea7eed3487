using UnityEngine;

/// <summary>
/// Averages per-frame FPS over each half second of scaled game time. Below 20 shows red, below 29
/// yellow, otherwise green.
/// </summary>
public class ShowFPS : MonoBehaviour
{
	SpriteText fpsLabel;
	
	float fpsUpdateInterval = 0.5f;
	
	float accum;
	float frames;
	float timeLeft;
	
	System.DateTime lastTime;
	float curTimeDelta;
	
	// GAME FEEDBACK
	float yellowFps = 29;
	float redFps = 20;
	
	// Use this for initialization
	void Start ()
	{
		fpsLabel = GetComponent<SpriteText>();
		if(!Settings.Debug.showFPS)
		{
			fpsLabel.Hide(true);
			// Disabling the component stops Update, so nothing is measured while the debug flag is
			// off.
			enabled = false;
		}
		
		lastTime = System.DateTime.Now;
		timeLeft = fpsUpdateInterval;	
	}
	
	// Update is called once per frame
	void Update ()
	{
		timeLeft -= Time.deltaTime;
		
		// The frame delta is wall-clock time, while the interval counts down in scaled
		// Time.deltaTime. E.g. a 0.02 s frame adds 50; a frame within the same clock tick adds nothing.
		curTimeDelta = (float)System.DateTime.Now.Subtract(lastTime).TotalSeconds;
		lastTime = System.DateTime.Now;
		
		if(curTimeDelta > 0f)
		{
			accum += 1f/curTimeDelta;
			++frames;
		}
		
		// Interval ended - update GUI text and start new interval
		if( timeLeft <= 0.0 )
		{
			float fps = accum/frames;
			string format = string.Format("{0:F2} FPS",fps);
			fpsLabel.Text = format;
			if(fps < redFps)
				fpsLabel.SetColor(Color.red);
			else if(fps < yellowFps)
				fpsLabel.SetColor(Color.yellow);
			else
				fpsLabel.SetColor(Color.green);
			
			// reset
			timeLeft = fpsUpdateInterval;
			accum 	 = 0.0f;
			frames 	 = 0;
		}
	}
}
