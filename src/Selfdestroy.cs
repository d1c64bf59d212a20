using UnityEngine;

/// <summary>
/// Destroys its object once Life seconds of scaled game time have passed.
/// </summary>
public class Selfdestroy : MonoBehaviour {

	public float Life = 1f;
	
	float fTime = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	
		fTime += Time.deltaTime;
		
		if(fTime >= Life)
		{
			Destroy(this.gameObject);
		}
	}
}
