/*
 * Plays the newspaper's animation and waits 0.8 seconds. It then waits out tutorial 10, shrinks
 * the paper toward the "vEnd" marker, and fades it out. Finally it awards key-bar progress and
 * destroys itself. Three coroutines run in sequence, each starting the next.
 */
using UnityEngine;
using System.Collections;

public class Newspaper : MonoBehaviour {
    private MainGameScript main;
    private bool bMoved;

    private Vector3 vBarPos;
    private Vector3 vStartPos;

    void Start()
    {
        main = GameObject.Find("SceneManager").GetComponent<MainGameScript>();
        vBarPos = GameObject.Find("vEnd").transform.position;
        vStartPos = gameObject.transform.position;
        StartCoroutine(Animate());
    }

    private IEnumerator Animate()
    {
        float fTimer = 0.8f;
        animation.Play();
        while (animation.isPlaying)
        {
            yield return 0;
        }

        while (fTimer > 0)
        {
            fTimer -= Time.deltaTime;
            yield return 0;
        }

        StartCoroutine(MoveToBar());
    }

    private IEnumerator MoveToBar()
    {
        bMoved = false;

        // Holds the paper in place while the tutorial is up and the Tutorial10 bit is still clear.
        while (((main.BitFieldTutorial & MainGameScript.Constants.Tutorial10) == 0) && main.bTutorialUp)
        {
            yield return null;
        }

        while (!bMoved)
        {
            gameObject.transform.localScale = Vector3.Lerp(gameObject.transform.localScale, Vector3.zero, 10.0f*Time.deltaTime);
            gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, vBarPos, 10.0f * Time.deltaTime);
            // Lerp only ever approaches the target, so arrival is judged by a 0.25 distance
            // threshold.
            if ((gameObject.transform.position - vBarPos).magnitude < 0.25f)
            {
                bMoved = true;
            }
            yield return null;
        }

        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        Color c = gameObject.GetComponentInChildren<MeshRenderer>().material.color;
        while (c.a > 0)
        {
            // At 2 per second, a fully opaque paper fades out in half a second.
            c.a -= 2.0f * Time.deltaTime;
            gameObject.GetComponentInChildren<MeshRenderer>().material.color = c;
            yield return 0;
        }

        // No progress is awarded on turn 0 while the tutorial is enabled.
        if (main.IsTutorialEnabled() && (main.nTurnCount == 0))
        {
        }
        else
        {
            // The full version doubles the award, from 1 to 2.
            GameObject.Find("SceneManager").GetComponent<KeyBar>().AddProgress(1 * Version.HeroPointScaleFactor);
        }

        // Set before Destroy so MainGameScript can see the first newspaper finished.
        main.bFirstNewspaperGenerated = true;
        GameObject.Destroy(gameObject);
    }
}
