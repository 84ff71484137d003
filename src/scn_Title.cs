/*
 * Runs the title scene as one coroutine. After common init and sound are ready, it waits for taps
 * until the player is registered, then moves to the download scene with the room as the next
 * scene. After a new registration it loads the bundles before the first cat choice. The start
 * button only sets m_bStart, which the coroutine polls and clears, and BundleLoad reports its
 * result through m_bBundleReady.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// タイトルシーン
/// 未登録なら登録(または引き継ぎ)と最初の猫選択をしてから、ダウンロードを経てルームへ。
/// </summary>
public class scn_Title : SceneBase
{
	private const string eTAG = "scn_Title";
	private const string c_ForceDownloadKey = "AssetBundleForceDownload";	// キャッシュクリアで立つ

	public UIButtonTween startButton;		//!< タップしてスタート

	private bool m_bStart = false;
	private bool m_bBundleReady = false;

	// 最初のフレーム更新の前に呼ばれるイベントです。
	IEnumerator Start()
	{
		bool a_bWait = true;
		def.CommonInit(defSystem.Scene.TITLE, ()=>{
			a_bWait = false;
		});
		while(a_bWait){ yield return 0; }
		while(!SoundHelper.instance.isReady){ yield return 0; }

		CommonUI.instance.header.Close(false);
		CommonUI.instance.footer.Close(false);
		SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_title);

		startButton.onClickEventSet(this, "onStartButtonDidPush", "start");
		m_bInitialized = true;

		// 登録が済むまでタップを待つ
		while(true){
			while(!m_bStart){ yield return 0; }
			m_bStart = false;
			if(PlayerInfo.instance.isRegistered()){
				break;
			}

			// 新規登録か引き継ぎ
			GameInfo a_Info = GameInfo.instance;
			bool a_bRegisted = false;
			a_bWait = true;
			HotdogUtils.instance.Register((bool stat)=>{
				a_bRegisted = stat;
				a_bWait = false;
			});
			while(a_bWait){ yield return 0; }
			// Taps made while the registration dialog was open are dropped, so after a failed
			// registration the loop waits for a new tap.
			m_bStart = false;
			if(!a_bRegisted){
				continue;
			}

			// 引き継ぎはゲーム情報ごと入れ替わる。新規登録なら最初の猫を選ぶ (猫の絵はバンドルにあるので先に取る。取れなければ登録時の猫のまま)
			if(GameInfo.instance == a_Info){
				yield return StartCoroutine(BundleLoad());
				if(m_bBundleReady){
					a_bWait = true;
					HotdogUtils.instance.CatSelect((bool stat)=>{
						a_bWait = false;
					});
					while(a_bWait){ yield return 0; }
				}
			}
			break;
		}

		// キャッシュクリア後は全アセットを取り直す
		if(PlayerPrefs.HasKey(c_ForceDownloadKey)){
			yield return StartCoroutine(BundleLoad());
		}

		TADebug.Log(eTAG, "to DOWNLOAD");
		scn_Download.nextScene = defSystem.Scene.ROOM;
		GameSystem.SceneMove(defSystem.Scene.DOWNLOAD, ()=>{});
	}

	// バンドルの取得。キャッシュクリア後なら全て取り直す
	IEnumerator BundleLoad()
	{
		bool a_bForce = PlayerPrefs.HasKey(c_ForceDownloadKey);
		bool a_bWait = true;
		HotdogAssetBundleLoader.Create(a_bForce, (bool stat)=>{
			if(stat && a_bForce){
				// The key is removed only after a successful load, so after a failed load the next
				// call tries the full download again.
				PlayerPrefs.DeleteKey(c_ForceDownloadKey);
				PlayerPrefs.Save();
			}
			m_bBundleReady = stat;
			a_bWait = false;
		});
		while(a_bWait){ yield return 0; }
	}

	void onStartButtonDidPush(UIButtonTween p_Sender)
	{
		SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_ok);
		m_bStart = true;
	}
}
