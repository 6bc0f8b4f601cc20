/*
 * Swaps the texture on this object's renderer: while running it cycles through texs at ten
 * pictures a second and wraps back to the first, and while idle it shows the single tex.
 */
using UnityEngine;

public enum FlashAnimStatus
{
    STATE_NONE,
    STATE_RUNING
}

public class FlashAnimScript : MonoBehaviour {
	//显示的图片集 
	public Texture2D[] texs = new Texture2D [0]; 
	
	public Texture2D tex;

	private float fps = 10;

    public float time;
	
	private int nowFrame;

	public FlashAnimStatus  status;

	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
        if (status == FlashAnimStatus.STATE_RUNING)
        {

            time += Time.deltaTime;

            // With fps 10 a picture lasts 0.1 s; time is set to zero rather than reduced, so any
            // overshoot is dropped.
            if (time >= 1 / fps)
            {
                nowFrame++;
                time = 0;
            }

            if (nowFrame < texs.Length)
            {
                gameObject.GetComponent<Renderer>().material.mainTexture = texs[nowFrame];
            }
            else
            {
                nowFrame = 0;
            }
        }

	    if (status == FlashAnimStatus.STATE_NONE)
        {
            gameObject.GetComponent<Renderer>().material.mainTexture = tex;
        }
	}
}
