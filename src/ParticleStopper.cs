using UnityEngine;

/// <summary>
/// Stops emitting after EmitterLife seconds, then destroys the object once the last particles have
/// died out.
/// </summary>
public class ParticleStopper : MonoBehaviour {

	public float EmitterLife = 0;
	private bool hasstopped = false;
	
	// Use this for initialization
	void Start () {
		this.Invoke("StopEmitter", EmitterLife);
	}
	
	void StopEmitter()
	{
		this.gameObject.GetComponent<ParticleEmitter>().emit = false;
		hasstopped = true;
	}
	
	// Update is called once per frame
	void Update () {
	
		// hasstopped keeps an emitter with no particles yet from being destroyed before its life
		// is over.
		if(hasstopped && this.gameObject.GetComponent<ParticleEmitter>().particleCount <= 0)
			Destroy(this.gameObject);
	}
}
