/*
 * Keeps a scrolling row of treasure-box sprites. Each box is built from an atlas sprite chosen by
 * rank and then either dropped straight into the scroll container or first lifted and flown in
 * from a source transform. Awake clears the container, and ResetPosition re-lays the grid,
 * smoothly when asked.
 */
using UnityEngine;
using System.Collections;

public class TreasureBox : MonoBehaviour
{
	public Transform			pivot;
	public UIGrid				container;
	public UIAtlas				uiAtlas;
	public TANGUIScrollContainer scrollContainer;

	private int		m_nItemNo;

	static string	eTAG	= "TreasureBox";

	//初期化
	void Awake()
	{
		BoxClear();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//宝箱クリア
	void BoxClear()
	{
		scrollContainer.Clear();
	}

	//宝箱を生成
	GameObject BoxCreate(int p_nRank)
	{
		GameObject Box	= new GameObject("Rank" + p_nRank);
		// The rank indexes def.c_TreasureBoxSp to pick the sprite name.
		UISprite Sprite = NGUITools.AddSprite(Box, uiAtlas, def.c_TreasureBoxSp[p_nRank]);
		Sprite.MakePixelPerfect();
		return (Box);
	}

	//宝箱を追加する
	public void Add(int p_nRank)
	{
		GameObject Rank = BoxCreate(p_nRank);
		Rank.transform.position = container.transform.position;
		AddToContainer(Rank);
	}

	//宝箱を追加する（とんでくる演出つき）
	public void AddFrom(int p_nRank, Transform p_From)
	{
		GameObject Rank = BoxCreate(p_nRank);

		StartCoroutine(BoxFly(Rank, p_From, container.transform));
	}

	//宝箱が飛んでくる演出
	IEnumerator BoxFly(GameObject p_Box, Transform p_From, Transform p_To)
	{
		GameUtils.AttachChild(p_To.gameObject, p_Box);
		p_Box.transform.position = p_From.position;
		Vector3		Pos = new Vector3();
		Vector3		From = p_From.position;
		Vector3		To   = p_To.position;

		//箱を持ち上げる
		Pos			= p_From.localPosition;
		Pos.y		+= 100;
		// The box starts at p_From's world position and rises 0.3 in local y while growing to 1.5
		// scale; the 0.75 s wait matches that rise.
		iTween.MoveBy(p_Box,
			iTween.Hash("y", 0.3f,
				"space", Space.Self,
				"time", 0.75f,
				"easetype", iTween.EaseType.easeOutElastic));
		iTween.ScaleTo(p_Box,
			iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.0f),
				"islocal", true,
				"time", 0.4f,
				"easetype", iTween.EaseType.easeOutElastic));
		yield return new WaitForSeconds(0.75f);

		//飛ばす
		iTween.MoveTo(p_Box,
			iTween.Hash("position", To,
				"islocal", false,
				"time", 0.2f,
				"easetype", iTween.EaseType.easeInSine));
		// Only half of the 0.2 s flight is waited out before the box is added to the container and
		// the grid is repositioned smoothly.
		yield return new WaitForSeconds(0.1f);

		AddToContainer(p_Box);
		ResetPosition(true);
	}

	//コンテナに宝箱を詰める。宝箱がスケール可能な状態で返ってくるとき専用
	void AddToContainer(GameObject p_Box)
	{
		scrollContainer.Add(p_Box);
		// Setting scale to one after adding undoes the 1.5 enlargement applied in BoxFly.
		p_Box.transform.localScale = Vector3.one;
	}

	//宝箱を整列する
	public void ResetPosition(bool p_bSmooth)
	{
		scrollContainer.grid.animateSmoothly = p_bSmooth;
		scrollContainer.Reposition();
	}
}
