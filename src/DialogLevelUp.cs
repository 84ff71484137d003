/*
 * Shows a level-up popup with the old and new level and a player status view. When it opens, it
 * adds a particle effect and plays a sound. Create loads the prefab, attaches it, leaves it
 * inactive and calls Init, which fills the label and builds the status view. Start polls every
 * frame until the dialog is open and only then creates the effect and plays the sound.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// レベルアップのポップアップ
/// </summary>
public class DialogLevelUp : Dialog {

	/// <summary>
	/// TAGのようなもの。
	/// </summary>
	public static string eTAG = "DialogLevelUp";

	/// <summary>
	/// レベルの表示場所.
	/// </summary>
    public UILabel levelLabel;

    /// <summary>
    /// パーティクルの付与する場所.
    /// </summary>
    public GameObject particleRoot;

    /// <summary>
    /// Particle prefab. Start creates it under particleRoot once the dialog is open.
    /// </summary>
    public GameObject prefParticle;

    /// <summary>
    /// player status の付与する場所.
    /// </summary>
    public GameObject playerStatusDrawRoot;

	/// <summary>
	/// プレイヤー　ステータス.
	/// </summary>
	public PlayerStatusDraw prefPlayerStatusDraw;

	/// <summary>
	/// プレイヤー　ステータス.
	/// </summary>
	private PlayerStatusDraw m_PlayerStatusDraw;

	/// <summary>
	/// 複製する.
	/// </summary>
	public static DialogLevelUp Create( GameInfo.stBattleResult.stLevelUp p_LevelUp, Transform parent, Dialog.onDialogButtonDidPush del )
	{
		DialogLevelUp go = ResourceManager.PrefabLoadAndInstantiate<DialogLevelUp>("Menu/DialogLevelUp");
		
		go.AttachParent(parent);
		go.gameObject.SetActive(false);
		
		go.Init( p_LevelUp, del );
		return go;
	}
	
	/// <summary>
	/// 初期化する.
	/// </summary>
	public void Init( GameInfo.stBattleResult.stLevelUp p_LevelUp, Dialog.onDialogButtonDidPush p_Del )
	{
		del = p_Del;
		// currentLevel fills the first slot and nextLevel the second.
		levelLabel.text = string.Format( "`L{0} `> `L{1}", p_LevelUp.currentLevel, p_LevelUp.nextLevel );

		m_PlayerStatusDraw = UnityEngine.Object.Instantiate( prefPlayerStatusDraw ) as PlayerStatusDraw;
		// The status view is built in its LevelUp kind from the same level-up data. It is attached
		// first and then offset by 4 in depth.
		m_PlayerStatusDraw.Init( PlayerStatusDraw.eKind.LevelUp, p_LevelUp );
		GameUtils.AttachChild( playerStatusDrawRoot, m_PlayerStatusDraw.gameObject );
		TANGUIUtil.DepthOffset( m_PlayerStatusDraw.gameObject, 4 );
	}
	
	/// <summary>
	/// 破棄する.
	/// </summary>
	void OnDestroy()
	{
	}
	
	IEnumerator Start()
	{
		// This waits one frame at a time until the dialog is open, so the effect and sound are
		// never shown before the popup is.
		while(!m_bOpened)
		{
			yield return 0;
		}

		FxDraw a_FxDraw = FxDraw.Create( prefParticle, particleRoot.transform, new Vector3( 0.0f, 0.0f, 0.0f ), 24 );
		// The effect is offset by 8 in depth.
		a_FxDraw.DepthOffset( 8 );

		SoundHelper.instance.SePlay( SoundHelper.eNo.jin_levelup );
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{

	}
}
