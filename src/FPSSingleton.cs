using UnityEngine;

/// <summary>
/// Measures the frame rate. MainGameScript calls Update once per frame, and FPS is the number of
/// frames over the last half second of frame times.
/// </summary>
public class FPSSingleton
{
	private static FPSSingleton instance;

	internal static FPSSingleton Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new FPSSingleton();
			}
			return instance;
		}
	}

	internal float FPS = 30.0f;

	private int nFrames;
	private float fTime;

	internal void Update()
	{
		nFrames++;
		fTime += Time.deltaTime;
		if(fTime >= 0.5f)
		{
			FPS = nFrames / fTime;
			nFrames = 0;
			fTime = 0;
		}
	}
}
