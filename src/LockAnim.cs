using UnityEngine;
using System.Collections;

/*
	<class name="LockAnim">
		<method path="Awake">
			Awake is called when the script instance is being loaded. Stores the original rotation.
		</method>

		<method path="Start">
			Start is called just before any of the Update methods is called the first time.
		</method>

		<method path="Update">
			Update is called once per frame. Sways the lock back and forth.
		</method>
		
		<method path="ResetRotation">
			Animate the rotation back to zero.
			<seealso cref="LockAnim.RotateZero"/>
		</method>
		
		<method path="RotateZero">
			Perform a rotation animation to zero, then restore the original rotation and disable the script.
			<seealso cref="LockAnim.ResetLock"/>
		</method>

		<method path="ResetLock">
			Starts the coroutines that animate the rotation back to zero and the scale down
			to the locked size.
			<seealso cref="LockAnim.RotateZero"/>
		</method>
		
		<method path="OnEnable">
			Called when the script becomes enabled. Animates up to normal size and resumes swaying.
		</method>

		<method path="ScaleAnimDown">
			Perform a scaling animation down to the locked size.
			<seealso cref="LockAnim.ResetLock"/>
		</method>

		<method path="ScaleAnimUp">
			Perform a scaling animation up to normal size.
		</method>

		<method path="Unlock">
			Fade out the lock.
			<seealso cref="LockAnim.FadeLock"/>
		</method>
	
		<method path="FadeLock">
			Shows the unlock texture and fades the lock out, then restores the lock texture,
			colour and the locked size.
		</method>
	</class>
*/

public class LockAnim : MonoBehaviour
{
	public Texture2D ttLock, ttUnlock;

	private float fAngle;
	private Quaternion orig;

	private bool bClockwise = true;
	private bool bRotate = true;

	void Awake()
	{
		// This is the rest rotation that RotateZero restores.
		orig = transform.rotation;
	}

	void Start()
	{
	}

	void Update()
	{
		if ( !bRotate )
			return;

		if ( bClockwise )
		{
			float fDistance = 75.0f * Time.deltaTime;
			fAngle += fDistance;
			transform.Rotate( Vector3.up, fDistance );
			
			// At 75 degrees per second, a full swing of 40 degrees takes about 0.53 s. Each turn
			// may overshoot 20 by one frame's step.
			if ( fAngle > 20.0f )
				bClockwise = false;
		}
		else
		{
			float fDistance = -75.0f * Time.deltaTime;
			fAngle += fDistance;
			transform.Rotate( Vector3.up, fDistance );
			
			if ( fAngle < -20.0f )
				bClockwise = true;
		}
	}

	public void ResetRotation()
	{
		StartCoroutine( RotateZero() );
	}

	IEnumerator RotateZero()
	{
		// This stops Update from swaying while the lock returns to zero.
		bRotate = false;

		while ( fAngle != 0.0f )
		{
			if ( fAngle > 0.0f )
			{
				float fDistance = -75.0f * Time.deltaTime;
				fAngle += fDistance;
				transform.Rotate( Vector3.up, fDistance );
				
				// The step has crossed zero. The loop stops, and the rotation is snapped back to
				// the stored one.
				if ( fAngle < 0.0f )
					break;
			}
			else if ( fAngle < 0.0f )
			{
				float fDistance = 75.0f * Time.deltaTime;
				fAngle += fDistance;
				transform.Rotate( Vector3.up, fDistance );
				
				if ( fAngle > 0.0f )
					break;
			}

			yield return 0;
		}

		// Any overshoot from the last step is discarded here.
		fAngle = 0.0f;
		transform.rotation = orig;
		// Disabling stops Update and makes the next enable run OnEnable, restarting growth and
		// sway. Coroutines on an enabled object keep running after this, so a concurrent
		// ScaleAnimDown still finishes.
		enabled = false;
	}

	public void ResetLock()
	{
		StartCoroutine( RotateZero() );
		StartCoroutine( ScaleAnimDown() );
	}

	void OnEnable()
	{
		StartCoroutine( ScaleAnimUp() );
		bRotate = true;
	}

	IEnumerator ScaleAnimDown()
	{
		Vector3 vGoal = new Vector3( 0.058f, 0.1f, 0.058f );

		while ( transform.localScale.x > vGoal.x )
		{	
			// Only x and z change, at 0.05 per second. Going from 0.08 to 0.058 takes about 0.44
			// s.
			transform.localScale -= new Vector3( 0.05f * Time.deltaTime, 0.0f, 0.05f * Time.deltaTime );
			yield return 0;
		}
		
		// Snaps to the exact goal, because the last step usually passes it.
		transform.localScale = vGoal;
	}

	IEnumerator ScaleAnimUp()
	{
		Vector3 vGoal = new Vector3( 0.08f, 0.1f, 0.08f );

		while ( transform.localScale.x < vGoal.x )
		{	
			transform.localScale += new Vector3( 0.05f * Time.deltaTime, 0.0f, 0.05f * Time.deltaTime );
			yield return 0;
		}
		
		transform.localScale = vGoal;
	}

	public void Unlock()
	{
		StartCoroutine( FadeLock() );
	}

	IEnumerator FadeLock()
	{
		renderer.material.mainTexture = ttUnlock;

		while ( renderer.material.color.a > 0.0f )
		{
			// Alpha falls 0.8 per second, so fading from 1 takes 1.25 s.
			renderer.material.color = new Color( renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, renderer.material.color.a - 0.8f * Time.deltaTime );
			yield return 0;	
		}

		renderer.material.color = new Color( 0.5f, 0.5f, 0.5f, 0.0f );
		renderer.material.mainTexture = ttLock;
		transform.localScale = new Vector3( 0.058f, 0.1f, 0.058f );
	}
}
