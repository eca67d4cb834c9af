/*
 * Drives a persistent loading spinner. While isUse is true, it shows the "Indicator" and
 * "IndicatorBG" children, enables the background's collider and steps through eight sprites loaded
 * from Resources, moving on once at least 0.1 s has passed. While isUse is false, it hides both
 * children and disables the collider. Children are gathered by name on the first Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class Indicator : MonoBehaviour {

    /// <summary>
    /// Child GameObjects keyed by name; Dictionary.Add throws if two children share a name.
    /// </summary>
    Dictionary<string, GameObject> obj;
    public static Indicator instance;

    Sprite[] sprites;
    int loopCnt = 8;
    SpriteRenderer sr;
    float timer = 0;
    int animeCnt = 0;

	public bool isUse = false;

    private void Awake()
    {
        if( instance != null )
        {
            Destroy( gameObject );
            return;
        }

        instance = this;
        DontDestroyOnLoad( gameObject );

		isUse = false;
    }

    /// <summary>
    /// Needs children named exactly "Indicator" and "IndicatorBG", or the lookups in Update throw.
    /// </summary>
    void Init(){
        obj = new Dictionary<string, GameObject>();
        foreach( Transform child in transform ) {
            obj.Add( child.gameObject.name, child.gameObject );
        }

        sr = obj["Indicator"].GetComponent<SpriteRenderer>();
        sprites = new Sprite[loopCnt+1];
        for (int i= 0; i < loopCnt; i++) {
            // Loads img1 through img8 into indexes 0 to 7.
            sprites[i]  = Resources.Load<Sprite>("Image/Indicator/img"+ (i+1));
        }

        animeCnt = 0;
    }

    // Update is called once per frame
    void Update()
    {
		if(!isUse){
			if(obj == null){
				Init();
			}
			obj["Indicator"].GetComponent<Renderer>().enabled = false;
			obj["IndicatorBG"].GetComponent<Renderer>().enabled = false;
			obj["IndicatorBG"].GetComponent<Collider2D>().enabled = false;
			return;
		}

        if(obj == null){
            Init();
        }
        obj["Indicator"].GetComponent<Renderer>().enabled = true;
        obj["IndicatorBG"].GetComponent<Renderer>().enabled = true;
        obj["IndicatorBG"].GetComponent<Collider2D>().enabled = true;

        timer += Time.deltaTime;
        // Time adds up across frames until it reaches 0.1 s; the timer then resets to zero, so any
        // time past 0.1 s is dropped.
        if(timer < 0.1f){
            return;
        }

        sr.sprite = sprites[animeCnt];
        animeCnt++;
        // Wraps after the eighth frame so only the loaded sprites are shown.
        if(animeCnt >= loopCnt) {
            animeCnt = 0;
        }

        timer = 0;
    }
}
