/*
 * Slides an object between the local positions of two scene markers named after it with "_Start"
 * and "_End" suffixes. Callers set a request flag, and Update eases the object toward the target
 * each frame until it snaps there. While it moves, bObjectMoving is true, and MenuManger uses that
 * flag to wait for or refuse new transitions.
 */
using UnityEngine;

public class MenuMoving : MonoBehaviour {

    private Vector3 EndPos;
    private Vector3 StartPos;

    internal bool bObjectMoving;
    private bool bObjectDone;
    private bool bMoveToEnd;
    private bool bMoveToStart;

    /// <summary>
    /// Records the last completed destination and drives ToggleLocation.
    /// </summary>
    private bool bIsObjectAtStart = true;

    private void Start()
    {
        // Both markers must exist; if one is missing, Find returns null and this line throws.
        EndPos = GameObject.Find(gameObject.name + "_End").transform.localPosition;
        StartPos = GameObject.Find(gameObject.name + "_Start").transform.localPosition;
    }
    
    private void Update()
    {
        // A start request wins when both flags are set.
        if (bMoveToStart)
        {
            bObjectDone = false;
            bObjectMoving = true;
            Vector3 dif = gameObject.transform.localPosition - StartPos;
            if (dif.magnitude > 0.01f)
                gameObject.transform.localPosition -= dif * Time.deltaTime * 10;
            else
            {
                gameObject.transform.localPosition = StartPos;
                bObjectDone = true;
                bMoveToStart = false;
            }

            if (bObjectDone)
            {
                bObjectMoving = false;
                bIsObjectAtStart = true;
				Debug.Log(gameObject.name + " Finished Moving!");
            }
        }
        else if (bMoveToEnd)
        {
            bObjectDone = false;
            bObjectMoving = true;
            Vector3 dif = gameObject.transform.localPosition - EndPos;
            if (dif.magnitude > 0.01f)
                gameObject.transform.localPosition -= dif * Time.deltaTime * 10;
            else
            {
                gameObject.transform.localPosition = EndPos;
                bObjectDone = true;
                bMoveToEnd = false;
            }

            if (bObjectDone)
            {
                bObjectMoving = false;
                bIsObjectAtStart = false;
                Debug.Log(gameObject.name + " Finished Moving!");
            }
        }
    }

    public void MoveToEnd()
    {
        bMoveToEnd = true;
        Debug.Log(gameObject.name + " Moving To End");
    }

    public void MoveToStart()
    {
        bMoveToStart = true;
        Debug.Log(gameObject.name + " Moving To Start");
    }

    /// <summary>
    /// Chooses by the last completed location, not by a pending request.
    /// </summary>
    public void ToggleLocation()
    {
        if (bIsObjectAtStart)
        {
            bMoveToEnd = true;
            bMoveToStart = false;
        }
        else
        {
            bMoveToStart = true;
            bMoveToEnd = false;
        }
    }
}
