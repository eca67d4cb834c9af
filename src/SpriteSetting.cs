/*
 * Finds a sprite path for the GameObject from its place in the hierarchy and loads that sprite
 * into its SpriteRenderer through Util.GetSprite. Start caches DataManager and runs Init. Init
 * polls until ServerManager reports that it has initialized, then builds the path unless
 * isCommonSprite or isDynamicSprite is set. Nested SpriteSetting objects pass paths down through
 * the public path field, so a child waits until its parent's path is filled in.
 */
using System.Collections;


using UnityEngine;

using UnityEngine.UI;

using SylaRiaFramework;



// 비동기로 불러옴

public class SpriteSetting : SMonoBehaviour<SpriteSetting>

{

	private void Start()

	{		

		DM = DataManager.Instance;



		StartCoroutine(Init());

	}



	public IEnumerator Init()

	{

		while(!ServerManager.Instance.isServerInited)

		{

			// Polls every tenth of a second rather than every frame.
			yield return new WaitForSeconds(0.1f);

		}



		// When either flag is set, path keeps its inspector value.
		if(isCommonSprite == false 

		   && isDynamicSprite == false)

		{

			if(transform.parent != null)

			{

				if(transform.parent.GetComponent<SpriteSetting>() != null)

				{

					// Waits until the parent's Init has given it a path. Parent "Title/Bg.png"
					// and child "Star" give "Title/Bg/Star.png".
					while(transform.parent.GetComponent<SpriteSetting>().path == string.Empty)

					{

						yield return null;

					}

					path = transform.parent.GetComponent<SpriteSetting>().path;



					// When the parent path contains ".png", its last four characters are cut off,
					// so the extension is expected to end the path.
					if(path.IndexOf(".png") >= 0)

					{

						path = path.Substring(0, path.Length-4) + "/" + gameObject.name + ".png";

					}

					else

					{

						path = path + "/" + gameObject.name + ".png";

					}

				}

				else

				{

					SceneCreator SC = SceneCreator.Instance;





					// Parents with these five names map to the CommonScene folder, for example
					// "Popup" with child "Close" gives "CommonScene/Popup/Close.png".
					if(transform.parent.gameObject.name == "Debugger"

					   || transform.parent.gameObject.name == "Popup"  

					   || transform.parent.gameObject.name == "Renew"

					   || transform.parent.gameObject.name == "SceneSelect"

					   || transform.parent.gameObject.name == "ScoreBoard")

					{

						path = "CommonScene/" + transform.parent.gameObject.name + "/" + gameObject.name + ".png";

					}

					else if(transform.parent.gameObject.name == "EnemyManager")

					{

						path = "ProdScene/" + transform.parent.gameObject.name + "/" + gameObject.name + ".png";

					}

					else

					{						

						// Any other top-level parent is placed under the current scene name taken
						// from SceneCreator.
						path = SC.nowScene.name + "/" + transform.parent.gameObject.name + "/" + gameObject.name + ".png";

					}

				}

			}

			else

				path = gameObject.name;

		}



		// The sprite is loaded only when a SpriteRenderer exists and path is non-empty.
		if(gameObject.GetComponent<SpriteRenderer>() != null)

			isAddSprite = true;



		if(path != string.Empty && isAddSprite == true)

		{

			SetSprite(path, isPivotCenter, isAutoAddCollision);

		}

	}





	

	public void SetSprite(string path, bool isCenter=true, bool isAddCollison=false)

	{				

		// Collapses icon paths, so "Shop/Icon.png" becomes "Shop.png".
		path = path.Replace("/Icon.png", ".png");		

		

		Vector2 vec2;



		// The pivot is either the centre (0.5, 0.5) or Vector2.up, which is the top-left corner in
		// normalized pivot coordinates.
		if(isCenter == true)

			vec2 = new Vector2(0.5f, 0.5f);

		else

			vec2 = Vector2.up;



		gameObject.GetComponent<SpriteRenderer>().sprite = Util.GetSprite(path, vec2);



		if(isAddCollison == true)

		{

			// Any existing BoxCollider2D is destroyed before a new one is added after the sprite
			// is assigned.
			if(gameObject.GetComponent<BoxCollider2D>() != null)

				Destroy(gameObject.GetComponent<BoxCollider2D>());

			

			gameObject.AddComponent<BoxCollider2D>();

		}

	}



	private DataManager DM;

	private bool isAddSprite = false;















	public bool isDynamicSprite = false;



	public bool isCommonSprite = false;



	public bool isPivotCenter = true;



	public bool isAutoAddCollision = true;



	/// <summary>
	/// An empty value means not yet resolved; child SpriteSetting objects poll this field until it
	/// is filled. A root object with no parent uses its own name as the path.
	/// </summary>
	public string path = "";



	private Sprite sp;

}
