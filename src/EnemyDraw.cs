/*
 * Presents one enemy on screen: Create instantiates the prefab, and Init loads the monster
 * texture, picks a size class from its pixel width and fits the tap collider to the image.
 * EnemyBattle drives it through the condition icons, the idle tween, the name label and the death
 * effect, while taps are forwarded through onTouch with this enemy's placement index.
 */
using System.Collections;
using System;
using UnityEngine;
using obvitro.consts;

public class EnemyDraw : MonoBehaviour
{
	/// <summary>
	/// Size class chosen in Init from the texture width; Dead_Exec uses it to pick the small or
	/// large vanish effect.
	/// </summary>
	public enum eSIZE
	{
		NORMAL = 0,
		L,
	}

	//--/Access
	//------------------------------------------------------------

	public Transform pivot;
	public UITexture enemyIcon;
	public UIButtonTween enemyButton;
	public UILabel dbgLabel;
	public UISprite[] conditionIcons;
	public actionLabel actionLabel;
	public BattleName nameLabel;

	public TweenScale idle;

	//	演出がらみの変数
	[HideInInspector] public int charID;
	[HideInInspector] public int index;
	[HideInInspector] public eSIZE size;

	/// <summary>
	/// Set by the owner; it receives index when the enemy button is pushed and is skipped when
	/// null.
	/// </summary>
	[HideInInspector] public Action<int> onTouch;


	private static string eTAG = "EnemyDraw";


	//--------------------------------------------------------------
	/*!
	 * @brief	敵の待機モーションを登録する
	 * @parma[in[	nothing
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void Idle_Resume()
	{
		idle.enabled = true;
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	敵の待機モーションを解除
	 * @parma[in[	nothing
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void Idle_Stop()
	{
		// Disabling the tween leaves the icon at whatever scale it reached, so the scale is reset
		// to one.
		idle.enabled = false;
		enemyIcon.transform.localScale = Vector2.one;
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	状態アイコン
	 * @parma[in]	p_nIndex	アイコンインデックス
	 * @parma[in]	p_bActive	アイコン表示
	 * @parma[in]	p_SpriteName	SpriteName
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void CondIcon_Set(int p_nIndex, bool p_bActive, string p_SpriteName)
	{
		// Indexes outside the icon array are ignored rather than throwing.
		if (p_nIndex < 0 || p_nIndex >= conditionIcons.Length)
		{
			return;
		}
		UISprite cond = conditionIcons[p_nIndex];

		cond.gameObject.SetActive(p_bActive);
		cond.spriteName = p_SpriteName;
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	生成
	 * @parma[in]	p_CharID	キャラID
	 * @parma[in]	p_nIndex	配置場所
	 * @parma[in]	p_CharInfo	キャラ情報
	 * @parma[in]	p_Parent	親
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public static EnemyDraw Create(int p_nCharID, int p_nIndex, CharTable.Data p_CharInfo,
	                               GameObject p_Parent)
	{
		// The prefab is created under p_Parent at the local origin and initialised right away.
		EnemyDraw draw = ResourceManager.PrefabLoadAndInstantiate<EnemyDraw>("Game/EnemyDraw", Vector3.zero, p_Parent.transform);
		draw.Init(p_nCharID, p_nIndex, p_CharInfo);
		return draw;
	}


	//	初期化
	private void Init(int p_nCharID, int p_nIndex, CharTable.Data p_CharInfo)
	{
		charID = p_nCharID;
		index = p_nIndex;

		// 画像
		string textureName = string.Format("monster/{0}a", p_CharInfo.FileName);
		// The texture path is the character row's file name with an "a" suffix under monster/,
		// loaded as png.
		Texture2D texture = ResourceManager.TextureLoad(textureName, "png", true);

		enemyIcon.mainTexture = texture;
		// MakePixelPerfect sizes the widget to the texture, so the widths read below are the
		// image's own pixel size.
		enemyIcon.MakePixelPerfect();

		// Images 480 pixels wide or more count as large.
		if(enemyIcon.localSize.x >= 480.0f)
		{
			size = eSIZE.L;
		}
		else
		{
			size = eSIZE.NORMAL;
		}

		// The collider width is capped at half the screen width and its centre raised by half the
		// height so the box spans y 0 to height; e.g. a 900 by 400 image with a half-screen width
		// of 360 gets a 360 by 400 collider centred at y 200.
		float width = Mathf.Min(enemyIcon.width, def.c_ScreenSize.x/2);
		BoxCollider collider = enemyButton.GetComponent<BoxCollider>();
		collider.size   = new Vector3(width, enemyIcon.height, 1.0f);
		collider.center = new Vector3(0.0f, enemyIcon.height/2, 0.0f);
	}

	//	開始
	void Start()
	{

	}

	//	更新
	void Update()
	{
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	消滅演出
	 * @parma[in]	p_CallBack	演出終了時に呼ばれる処理
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public IEnumerator Dead_Exec(Action p_CallBack)
	{
		//演出
		string fx = String.Empty;
		if (size == eSIZE.NORMAL)
		{
			fx = "消滅　小";
		}
		else if (size == eSIZE.L)
		{
			fx = "消滅　大";
		}

		Transform t_Parent = enemyIcon.transform;

		// The effect is parented to the icon with sorting order 24, and its particle resume time
		// sets how long to wait.
		GameObject t_Effect = FxDraw.Create(def.instance.fxTable.table[fx], t_Parent, new Vector3(0, 0, 0), 24).gameObject;

		float t_fWait = GameUtils.ParticleResumeTime_Get(t_Effect);

		// The half-second fade runs alongside and is not awaited; the callback fires only after
		// the particle wait.
		StartCoroutine(AlphaAnim(0.5f, 1.0f, 0.0f));
		yield return new WaitForSeconds(t_fWait);
		p_CallBack.Invoke();
	}

	public IEnumerator AlphaAnim(float p_fTime, float p_fFrom, float p_fTo)
	{
		float t_fTime = 0;
		// Progress is elapsed time over p_fTime, and Mathf.Lerp clamps it, so the last frame lands
		// exactly on p_fTo; e.g. 0.5 s from 1 to 0 at 0.1 s frames gives 0.8, 0.6, 0.4, 0.2, 0. A
		// time of zero or less skips the loop and leaves alpha unchanged.
		while(t_fTime < p_fTime)
		{
			t_fTime += Time.deltaTime;
			float t_fAlpha = Mathf.Lerp(p_fFrom, p_fTo, t_fTime*(1.0f/p_fTime));
			//相手がNGUIウィジットでポイントして変更するとハマる
			enemyIcon.color = new Color(enemyIcon.color.r, enemyIcon.color.g, enemyIcon.color.b, t_fAlpha);
			yield return 0;
		}
	}

	//--------------------------------------------------------------
	/*!
	 * @brief	状態異常アイコンセット
	 * @parma[in]	p_Enemy
	 * @parma[in]	p_Cond
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void ConditionIcon_Set(EnemyBattle p_Enemy, BattleCharWork.eCOND p_Cond)
	{
		// Works on the given enemy's draw component, not necessarily this one; slot 0 shows
		// attack, slot 1 guard and slot 2 heal block, with up taking precedence over down. Any
		// other condition changes nothing.
		EnemyDraw draw = p_Enemy.draw;
		string fix = "slot_icon_";

		switch (p_Cond)
		{
		case BattleCharWork.eCOND.AttackUp:
		
			if (p_Enemy.work.isAttackUp) 
			{
				draw.conditionIcons[0].gameObject.SetActive(true);
				draw.conditionIcons[0].spriteName = fix + "atk_up";
			}
			else if (p_Enemy.work.isAttackDown)
			{
				draw.conditionIcons[0].gameObject.SetActive(true);
				draw.conditionIcons[0].spriteName = fix + "atk_down";
			}
			else
			{
				draw.conditionIcons[0].gameObject.SetActive(false);
			}
			
			break;
		case BattleCharWork.eCOND.GuardUp:
			
			if (p_Enemy.work.isGuardUp) 
			{
				draw.conditionIcons[1].gameObject.SetActive(true);
				draw.conditionIcons[1].spriteName = fix + "def_up";
			}
			else if (p_Enemy.work.isGuardDown)
			{
				draw.conditionIcons[1].gameObject.SetActive(true);
				draw.conditionIcons[1].spriteName = fix + "def_down";
			}
			else
			{
				draw.conditionIcons[1].gameObject.SetActive(false);
			}

			break;
		case BattleCharWork.eCOND.InvalidHeal:

			if( p_Enemy.work.isInvalidHeal )
			{
				draw.conditionIcons[2].gameObject.SetActive(true);
				draw.conditionIcons[2].spriteName = fix + "life_down";
			}
			else
			{
				draw.conditionIcons[2].gameObject.SetActive(false);
			}
			break;
		}
	}

	public void ConditionIcon_Reset(EnemyBattle p_Enemy, BattleCharWork.eCOND p_Cond)
	{
		// Only the attack and guard slots are hidden here; other conditions, heal block included,
		// are ignored.
		switch (p_Cond)
		{
		case BattleCharWork.eCOND.AttackUp:
			
			p_Enemy.draw.conditionIcons[0].gameObject.SetActive(false);
			break;
		case BattleCharWork.eCOND.GuardUp:
			
			p_Enemy.draw.conditionIcons[1].gameObject.SetActive(false);
			break;
		}
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	敵の名前ラベルアクティブ
	 * @parma[in]	p_bActive
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void NameLabel_ActiveSet(bool p_bActive)
	{
		// The name label may be attached later by BattleName_Create, so a missing one is
		// tolerated.
		if(nameLabel == null)
		{
			return;
		}

		nameLabel.gameObject.SetActive(p_bActive);
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	入力処理
	 * @parma[in]	p_Sendar	タップされたボタン
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void onButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG,	"onButtonDidPush " + p_Sender.stringValue + " / "
		            + p_Sender.intValue);

		// The listener receives the placement index, not the character ID.
		if (onTouch != null)
		{
			onTouch.Invoke(index);
		}
	}
}
