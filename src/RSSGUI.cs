/*
 * Shows the entries of a shared feed reader as a scrolling list inside the screen rectangle
 * spanned by two child markers. Start takes children 1 and 2 as the corners, sets the reader's
 * stream and runs its reading coroutine on this component. Update projects the corners to screen
 * space every frame. OnGUI then draws whatever items the reader holds at that moment into that
 * rect.
 */
using UnityEngine;

public class RSSGUI : MonoBehaviour {

	GameObject corner1;
	GameObject corner2;
	Vector3 v1;
	Vector3 v2;
	
	Rect rect;
	
	float fStreamVel = 0f;
	float fOffset = 0f;
	
	bool bShouldUseInput = false;
	
	bool bHasDisplayableInfo = false;

	// Use this for initialization
	void Start () {
		
		// Fixed child indices: the object needs at least three children for both lookups to
		// succeed.
		corner1 = this.gameObject.transform.GetChild(1).gameObject;
		corner2 = this.gameObject.transform.GetChild(2).gameObject;
		
		RSSFeedReader.Instance.SetStream("http://www.cynono.example/games/xml/games.xml");
		
		this.StartCoroutine(RSSFeedReader.Instance.ReadFromStream());
	}
	
	// Update is called once per frame
	void Update () {
		
		v1 = Camera.mainCamera.WorldToScreenPoint( corner1.transform.position );
		v2 = Camera.mainCamera.WorldToScreenPoint( corner2.transform.position );
		
		float y;
		
		if( v1.y > v2.y ) y = v1.y;
		else y = v2.y;
		
		float x;
		
		if( v1.x < v2.x ) x = v1.x;
		else x = v2.x;
		
		// GUI y grows downward, so the higher screen y becomes the top edge once flipped. With
		// corners at y 500 and 300 on an 800-pixel screen, the top is 800 − 500 = 300 and the
		// height is 200.
		y = Screen.height - y;
	
		rect.y 		= y;
		rect.x 		= x;
		rect.width 	= Mathf.Abs( v1.x - v2.x );
		rect.height = Mathf.Abs( v1.y - v2.y );
	}
	
	void OnGUI()
	{
		GUI.skin.box.alignment = TextAnchor.UpperLeft;
		GUI.skin.box.normal.background = null;
		GUI.skin.box.normal.textColor = Color.black;
		GUI.skin.box.wordWrap = true;
		
		GUI.skin.button.alignment = TextAnchor.UpperLeft;
		GUI.skin.button.normal.background = null;
		GUI.skin.button.normal.textColor = Color.blue;
		GUI.skin.button.wordWrap = true;
		
		GUI.BeginGroup(rect);
		
		int arrayCount = RSSFeedReader.Instance.rssItems.Count;
		
		// The scroll range runs from 0 to (count − 1) × 0.3 of the rect height. With 5 items in a
		// 200-pixel rect the maximum is 240; an empty list gives 0.
		fOffset = GUI.VerticalScrollbar(new Rect(rect.width*0.925f, rect.height*0.05f, rect.width*0.075f, rect.height*0.9f),fOffset,1f,0f,(((arrayCount>0) ? arrayCount-1 : 0)*(rect.height*0.3f)));
		
		for(int i = 0; i < arrayCount;i++)
		{
			// Each item fills a slot 0.3 of the rect tall. It holds a title box 0.2 tall and,
			// 0.175 down, a link button 0.125 tall that opens the link text as a URL.
			GUI.Box(new Rect(rect.width*0.05f, -fOffset + rect.height*0.05f + i*(rect.height*0.3f), rect.width*0.9f, rect.height*0.2f), "- " + RSSFeedReader.Instance.rssItems[i].title);
		
			GUI.skin.button.normal.textColor = Color.blue;
			
			if(GUI.Button(new Rect(rect.width*0.05f, -fOffset + rect.height*0.05f + i*(rect.height*0.3f) + rect.height*0.175f, rect.width*0.9f, rect.height*0.125f), RSSFeedReader.Instance.rssItems[i].link))
			{
				Application.OpenURL(RSSFeedReader.Instance.rssItems[i].link);	
			}
		}
		
		GUI.EndGroup();
	}
	
	public void Enable()
	{
		bHasDisplayableInfo = true;	
	}
	
	public void Disable()
	{
		bHasDisplayableInfo = false;	
	}
}
