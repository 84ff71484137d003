/*
 * Drives one NGUI UILabel that pops up battle numbers: damage, heals, attack, defence and coin
 * changes, and HP and LP changes. Create loads the prefab, sizes it from the font size and places
 * it. Copy clones one label's text, size and home into a new instance that can destroy itself.
 * Each display routine writes tagged text and then runs a coroutine chain: IncreaseNum_Anim counts
 * the number up, CatParamAnim or iTween moves and scales the label, and GameUtils.AlphaAnim fades
 * it. Clear puts the label back at DefaultPos, DefaultParent, scale one and white, which is why
 * most routines call it first.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// アクションポイントラベルクラス
/// </summary>
public class actionLabel : MonoBehaviour {
	/// <summary>
	/// The NGUI label every routine writes to; Create and Copy use it right after instantiation, so
	/// the prefab must have it assigned.
	/// </summary>
	public UILabel label;
	/// <summary>
	/// Home position: Start records it, Copy overwrites it, and both Clear and CatParamAnim move
	/// the label back to it.
	/// </summary>
	public Vector3 DefaultPos;
	/// <summary>
	/// Optional home parent; Clear reattaches the label to it only when it is not null.
	/// </summary>
	public Transform DefaultParent;
	public UIWidget widget;

	/// <summary>
	/// Bitmap font that CatDamageAnim switches the label to.
	/// </summary>
	public UIFont damageNumber;

	/// <summary>
	/// Set only by Copy; when true, the routines that check it destroy the GameObject at the end of
	/// their animation.
	/// </summary>
	bool	autoDestroy;
	/// <summary>
	/// Extra seconds EnemyDamageAnim holds before its final Clear; 0 means no heal display is
	/// running, which is how HealText chooses between starting a display and stacking onto one.
	/// </summary>
	float	m_fClearRemainTime;
	/// <summary>
	/// Heal added by HealText while a display is already running; EnemyDamageAnim adds it back
	/// after the count-up.
	/// </summary>
	int	m_nStackedHeal;


	/// <summary>
	/// NGUI colour markup: a [RRGGBBAA] tag starts a colour and the [-] tag ends it, so text
	/// wrapped in them renders in that colour.
	/// </summary>
	public static string c_RedTag = "[FF0000FF]";
	public static string c_GreenTag = "[00FF00FF]";
	public static string c_YellowTag = "[FFFF00FF]";
	public static string c_TagEnd = "[-]";
	/// <summary>
	/// A newline, which puts the icon on the line above the number.
	/// </summary>
	public static string c_TagSpace = "\n";


	public static Color	c_AttackUpColor = new Color(0.419607848f, 0.9529412f, 1);

	public static string c_AttackIcon = "`A";
	public static string c_DefenceIcon = "`D";
	public static string c_HealIcon = "`H";
	public static string c_CoinIcon = "`c";
	public static Color	c_CoinColor = Color.yellow;
		
	public static string	c_DamageLabel_Name = "damageLabel";
	//------------------------------------------------------------------ 
	void Start () {
		// Start runs after Create has set localPosition, so the position passed to Create becomes
		// home.
		DefaultPos = transform.localPosition;
	}

	//------------------------------------------------------------------ 
	void Update () {
		
	}


	/// <summary>
	/// 新しいラベルプレハブから、ラベルを生成する
	/// </summary>
	/// <param name="p_Parent">親</param>
	/// <param name="p_Pos">ポジション</param>
	/// <param name="p_nFontSize">フォントサイズ</param>
	/// <param name="p_Name">名前(デフォルトはnull)</param>
	/// <returns>生成したアクションラベル</returns>
	public static actionLabel Create(Transform p_Parent, Vector3 p_Pos, int p_nFontSize = 32, string p_Name = ""){
		GameObject newGameObject = ResourceManager.PrefabLoadAndInstantiate ("Game/actionLabel", p_Pos, p_Parent,false);

		// A null or empty name keeps the instantiated object's default name.
		if (!string.IsNullOrEmpty (p_Name)) {
			newGameObject.name = p_Name;
		}

		actionLabel	AL = newGameObject.GetComponent<actionLabel>();
		newGameObject.transform.parent = p_Parent;

		AL.label.fontSize = p_nFontSize;
		AL.label.depth = 10;

		// Clear resets localScale to one and position to DefaultPos, so it must run before the
		// real scale and position are applied below.
		AL.Clear ();

		// Scale is the requested size over the label's default size; for example, 48 over a
		// default of 32 gives 1.5.
		float	scale = p_nFontSize / (float)AL.label.defaultFontSize;
		AL.transform.localScale = new Vector2( scale, scale );
		
		AL.transform.localPosition = p_Pos;

		return AL;
	}

	/// <summary>
	/// 相手ラベルを丸コピーして返す（ダメージ表示などで利用）
	/// </summary>
	/// <param name="a_CopyTo">コピー先</param>
	/// <param name="p_bAutoDestroy">自動的に消滅させるか</param>
	/// <returns></returns>
	public static actionLabel Copy(actionLabel a_CopyTo, bool p_bAutoDestroy){

		// Builds a fresh label from a_CopyTo's parent, position, font size and name plus "(copy)",
		// then overwrites its size, scale and text from a_CopyTo.
		actionLabel	copyInstance = Create (a_CopyTo.transform.parent, a_CopyTo.transform.localPosition, a_CopyTo.label.fontSize, a_CopyTo.gameObject.name + "(copy)");

		copyInstance.label.width = a_CopyTo.label.width;
		copyInstance.label.height = a_CopyTo.label.height;
		copyInstance.transform.localPosition = a_CopyTo.transform.localPosition;
		// Applied after Create's font-based scale, so the copy matches a_CopyTo's current scale
		// even in the middle of an animation.
		copyInstance.transform.localScale = a_CopyTo.transform.localScale;

		copyInstance.label.text = a_CopyTo.label.text;

		copyInstance.DefaultParent = a_CopyTo.DefaultParent;
		copyInstance.DefaultPos = a_CopyTo.DefaultPos;
		
		// This is the only place autoDestroy is set; labels made by Create alone keep false.
		copyInstance.autoDestroy = p_bAutoDestroy;

		return copyInstance;
	}

	//------------------------------------------------------------------ 
	// p_Damage	今回のダメージ
	public void EnemyDamageText(float p_fDamage)
	{
		Clear();
		
		// Negates the truncated damage so the label shows a minus sign; for example, 25.7 becomes
		// -25.
		int nDamage = -(int)p_fDamage;
		// Drops any stacked heal so that EnemyDamageAnim does not add it back after counting.
		m_nStackedHeal = 0;

		label.color = Color.red;
		
		StartCoroutine(EnemyDamageAnim(nDamage));
	}

	//------------------------------------------------------------------ 
	// 数字が増えていくアニメーション
	//		@param	p_nPurpose				目的の数値
	//		@param	p_Action				アニメーションの最後に行う処理
	//		@param	p_bHeal					回復表示かどうか
	//------------------------------------------------------------------ 
	public IEnumerator IncreaseNum_Anim(int p_nPurpose, Action p_CallBack, bool p_bHeal = false)
	{
		// 表示する回復値の桁数
		int a_nDamageRank = p_nPurpose.ToString().Length;
		// The minus sign is not counted as a digit: -25 has length 3 but counts as 2 digits.
		if (p_nPurpose < 0) {
			a_nDamageRank--;
		}

		//値が一桁ならアニメーションをスキップ
		if(a_nDamageRank <= 1) {
			// One-digit values (-9 to 9) are shown at once, and the callback is still called.
			label.text = p_nPurpose.ToString();

			if(p_CallBack != null) {
				p_CallBack();
			}

			yield break;
		}

		// 各桁のアニメーション秒数
		float	f_TimeToRank = 0.07f;
		
		//表示する桁数からアニメーション時間計算
		float	f_AniTime = a_nDamageRank * f_TimeToRank;

		// 最大表示桁数
		int	a_nRankMax = 5;

		// 桁数最大のアニメーション時間
		float	f_MaxTime = f_TimeToRank * a_nRankMax;


		// ----------------------------------------
		// 速度設定によっては再アニメーションが発生したと仕様追加要望のため変更
		// 回復数字更新アニメーションでウェイトをいれる
		// ----------------------------------------
		// 戦闘の速さがアニメーション限定なら、
		// ウェイトを入れる
		if (PlayerInfo.instance.BattleMessageTypeCheck (PlayerInfo.eMessageSpeed.VERYFAST) == true) {
			// Under VERYFAST this receives the uncapped time, because the five-digit cap is
			// applied only afterwards; the return value is not used.
			PlayerInfo.instance.MessageWaitSeconds( f_AniTime );
		}


		//計算したアニメーション時間が最大を越えていたら、最大に丸める
		if(f_AniTime > f_MaxTime) {
			// 0.07 s per digit, capped at five digits: 1234 takes 0.28 s, and 123456 would take
			// 0.42 s but is cut to 0.35 s.
			f_AniTime = f_MaxTime;
		}

		int a_nViewDamage = 0;
		float f_Time = 0f;   // 処理開始からの時間管理用

		// 時間によって値を補完していく
		while (f_Time < f_AniTime) {
			f_Time += Time.deltaTime; // 処理開始からの経過時間を加算

			// The time fraction reaches at least 1 on the last pass and Lerp clamps it, so the
			// loop ends showing p_nPurpose. FloorToInt rounds midway negatives down: Lerp(0, -25,
			// 0.5) = -12.5 shows -13.
			a_nViewDamage = Mathf.FloorToInt(
				Mathf.Lerp(0f, p_nPurpose, f_Time * (1 / f_AniTime)));
			
			//更新する文字列
			if(p_bHeal) {
				label.text = string.Empty;
				// Heal format: the heal icon on one line and the green number below it.
				label.text = c_HealIcon + c_TagSpace;
				label.text += c_GreenTag + a_nViewDamage.ToString() + c_TagEnd;
			}
			else {
				label.text = a_nViewDamage.ToString();
			}

			// Yielding 0 waits one frame.
			yield return 0;
		}

		//最終値に補正
		if(p_nPurpose != a_nViewDamage) {
			// Rewrites the final value, putting the heal icon in front when p_bHeal is set.
			label.text = string.Empty;
			
			if(p_bHeal) {
				label.text = c_HealIcon + c_TagSpace;
			}
			
			label.text += p_nPurpose.ToString();
		}

		if(p_CallBack != null) {
			p_CallBack();
		}
	}

	//------------------------------------------------------------------ 
	// p_fHeal	今回の回復量
	public void HealText(float p_fHeal) {
		if(p_fHeal == 0f) {
			return;
		}

		// Zero remain time starts a new count-up; a positive value means a display is running, so
		// the amount is stacked instead.
		if(m_fClearRemainTime == 0f) {
			Clear();

			int nHeal = (int)p_fHeal;

			label.color = Color.green;

			// Extra hold applied after the fade in EnemyDamageAnim.
			m_fClearRemainTime = 0.7f;
			m_nStackedHeal = 0;

			StartCoroutine(EnemyDamageAnim(nHeal));
		}
		else {
			// Each further heal lengthens the hold by 0.7 s and adds to the shown number. Example:
			// a heal of 30 starts a display; a heal of 20 during it makes the text 50,
			// m_nStackedHeal 20 and the hold 1.4 s.
			if(m_fClearRemainTime > 0f) {
				m_fClearRemainTime += 0.7f;
				m_nStackedHeal += (int)p_fHeal;

				// Reads the current number back from the label, so it needs the text to be a plain
				// integer at this moment.
				int nDamage = int.Parse(label.text);

				label.text = (nDamage + (int)p_fHeal).ToString(); ;
				label.color = Color.green;
			}
		}
	}

	//------------------------------------------------------------------ 
	//敵のダメージ表示用アニメーション処理
	public IEnumerator EnemyDamageAnim(int p_nNum){
		// Pops the label to double size over 0.2 s while the count-up runs.
		iTween.ScaleTo( this.gameObject, iTween.Hash( "x", 2f, "y", 2f, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad ) );

		

		//どちらかが1以上になったらループを出る
		while(transform.localScale.x < 1f && transform.localScale.y < 1f) {
			//一時的に処理を中断させて次のループまで待機
			yield return 0;
		}

		// ----------------------------------------
		// 数字が増えていくアニメーション
		// ----------------------------------------
		yield return StartCoroutine (IncreaseNum_Anim (p_nNum, null));
		// IncreaseNum_Anim writes only p_nNum, so heals stacked during the count are added back
		// here; for example, 30 + 20 shows 50.
		if(m_nStackedHeal != 0) {
			label.text = (p_nNum + m_nStackedHeal).ToString();
		}


		
		// Settles from double size down to 1.5.
		iTween.ScaleTo( this.gameObject, iTween.Hash( "x", 1.5f, "y", 1.5f, "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad ) );
		
		//指定した時間だけ待機して消滅処理に移る
		yield return new WaitForSeconds(0.5f);
		
		//消失アニメーション処理
		yield return StartCoroutine( GameUtils.AlphaAnim( label.color, 0.25f, 1f, 0f,
										(Color p_Res)=>{label.color = p_Res;} ) );
		// Stops the remaining tweens so the scale stays where it is during the hold.
		iTween.Stop(this.gameObject);
		// WaitForSeconds takes the remain time as it is at this moment; heals stacked later raise
		// the field but not this wait.
		yield return new WaitForSeconds(m_fClearRemainTime);
		// Zeroing both fields lets the next HealText start a new display instead of stacking.
		m_fClearRemainTime = 0f;
		m_nStackedHeal = 0;
		Clear();
		if(autoDestroy){
			MonoBehaviour.Destroy(this.gameObject);
		}
	}

	//------------------------------------------------------------------ 
	//猫の特技の文字表示用アニメーション処理
	public IEnumerator CatSpAnim(int p_nSp, Color p_Color){
		// Only positive values get a plus sign; zero and negatives show as they are.
		string a_Plus = string.Empty;
		if(0 < p_nSp){
			a_Plus = "+";
		}
		label.text = a_Plus + p_nSp.ToString();
		label.color = p_Color;

		Vector3 a_DefPos = transform.localPosition;

		// Floats 35 units up over 1 s; the 0.5 s fade starts after 0.8 s, so the move and the fade
		// overlap.
		iTween.MoveTo( this.gameObject, iTween.Hash( "y", a_DefPos.y + 35f, "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeOutQuad ) );

		//指定した時間だけ待機して消滅処理に移る
		yield return new WaitForSeconds(0.8f);
		
		//消失アニメーション処理
		yield return StartCoroutine( GameUtils.AlphaAnim( label.color, 0.5f, 1f, 0f,
		                                                 (Color p_Res)=>{label.color = p_Res;} ) );
		
		//消滅処理
		GameObject.Destroy(this.gameObject);
	}

	//------------------------------------------------------------------ 
	//攻撃力変化表示用アニメーション処理
	public IEnumerator CatAttackAnim(float p_fAttack, int p_nCombo = 0, bool p_bAnim = true){
		Clear();

		int a_nAttack = (int)p_fAttack;
		string a_Plus = string.Empty;
		if(0 < a_nAttack){
			a_Plus = "+";
		}
		label.text = c_AttackIcon + c_TagSpace;
		// For example, 12.9 shows as "+12%" in red under the attack icon.
		label.text += string.Format(c_RedTag + "{0}%" + c_TagEnd, a_Plus + a_nAttack.ToString() );

		// 速度が高速だったら
		// 以下のアニメーションをスキップ
		if (PlayerInfo.instance.BattleMessageTypeCheck (PlayerInfo.eMessageSpeed.VERYFAST) == true) {
			// Under VERYFAST the text is set but no motion plays, and a label with autoDestroy is
			// removed at once.
			if(autoDestroy){
				Destroy(this.gameObject);
			}
			yield break;
		}

		// When p_bAnim is false the text stays in place without motion.
		if( p_bAnim ){
			yield return StartCoroutine( CatParamAnim( ()=>{}, p_nCombo ) );
		}

		//自動削除が有効な場合は削除する
		if(autoDestroy){
			Destroy(this.gameObject);
		}
	}
	
	//------------------------------------------------------------------ 
	//攻撃アップ文字表示用アニメーション処理
	public IEnumerator CatAttackUpAnim(float p_fAttackUp){
		Clear();

		int a_nAttackUp = (int)p_fAttackUp;
		// Prints "x1" followed by the value and %, so 50 gives "x150%".
		label.text = string.Format("x1{0}%", a_nAttackUp.ToString());
		label.color = c_AttackUpColor;

		// 速度が高速だったら
		// 以下のアニメーションをスキップ
		if (PlayerInfo.instance.BattleMessageTypeCheck (PlayerInfo.eMessageSpeed.VERYFAST) == true) {
			// This exit returns before the autoDestroy check below.
			yield break;
		}


		// Uses index 1 of CatParamAnim's tables.
		yield return StartCoroutine( CatParamAnim( ()=>{}, 1 ) );

		//自動削除が有効な場合は削除する
		if(autoDestroy){
			Destroy(this.gameObject);
		}
	}
	

	//------------------------------------------------------------------ 
	//防御力変化表示用アニメーション処理
	public IEnumerator CatGuardAnim(float p_fGuard, int p_nCombo = 0, bool p_bAnim = true){
		Clear();
		
		int a_nGuard = (int)p_fGuard;
		string a_Plus = string.Empty;
		if(0 < a_nGuard){
			a_Plus = "+";
		}
		label.text = c_DefenceIcon + c_TagSpace;
		label.text += string.Format(c_GreenTag + "{0}%" + c_TagEnd, a_Plus + a_nGuard.ToString() );
		
		// 速度が高速だったら
		// 以下のアニメーションをスキップ
		if (PlayerInfo.instance.BattleMessageTypeCheck (PlayerInfo.eMessageSpeed.VERYFAST) == true) {
			// Unlike CatAttackAnim, this VERYFAST exit does not destroy a label that has
			// autoDestroy set.
			yield break;
		}


		if( p_bAnim ){
			yield return StartCoroutine( CatParamAnim( ()=>{}, p_nCombo ) );
		}
		
		//自動削除が有効な場合は削除する
		if(autoDestroy){
			Destroy(this.gameObject);
		}
	}

	//------------------------------------------------------------------ 
	/// <summary>
	/// 猫が相手を倒した時にもらえるコイン表示アニメーション
	/// </summary>
	/// <returns>The coin anim.</returns>
	/// <param name="p_nCoin">P_n coin.</param>
	/// <param name="p_Color">P_ color.</param>
	public IEnumerator CatCoinAnim(int p_nCoin, Color p_Color, int p_nCombo, Action<float> p_AniTimeGet = null){
		Clear();
	
		// アイコンとコインの数
		label.text = c_CoinIcon + c_TagSpace;
		// Coin icon on the first line and the yellow count below it.
		label.text += string.Format ("{0}{1}{2}",
		                             c_YellowTag,	// 黄色
		                             p_nCoin.ToString(),	// 数値
		                             c_TagEnd );	// カラータグ終了

		
		// Passes CatParamAnim's reported animation time on to p_AniTimeGet when one is given.
		yield return StartCoroutine (CatParamAnim (()=>{}, p_nCombo, (p_fAniTime)=>{
			if( p_AniTimeGet != null ){
				p_AniTimeGet(p_fAniTime);
			}
		}));

		
		//自動削除が有効な場合は削除する
		if(autoDestroy){
			Destroy(this.gameObject);
		}
	}

	//------------------------------------------------------------------ 
	// 猫のダメージ表示アニメーション
	public IEnumerator CatDamageAnim( CatBattle p_Cat, int p_nDamage ){
		// Switches to the damageNumber bitmap font and sets the width from the cat's attribute
		// icon.
		label.bitmapFont = damageNumber;
		label.width = (int)p_Cat.draw.attrIcon.localSize.x;

		// Shows the damage negated; for example, 40 becomes -40.
		label.text = (p_nDamage * -1).ToString ();
		label.color = Color.red;
		
		transform.localScale = Vector3.one;
		
		float	fTime = 0f;
		// Holds for 1.5 s, summed from frame times, before fading.
		while( fTime < 1.5f ){
			fTime += Time.deltaTime;
			
			//場合によってはここに到達する前に自身が破棄されるので無効になる
			if(label == null) {
				yield break;
			}
			yield return 0;
		}

		yield return StartCoroutine( GameUtils.AlphaAnim( label.color, 0.2f, 1f, 0f, (Color p_Color)=>{ label.color = p_Color; }) );

		// Destroyed whether or not autoDestroy is set.
		GameObject.Destroy (gameObject);

		yield break;
	}


	//------------------------------------------------------------------ 
	// HP変化を表示
	// @param	p_fAdd	増減ＨＰ
	// @param	p_Anim 	アニメーションをするか
	public IEnumerator CatHPChangeText( float p_fAdd, bool p_bAnim = true ){
		// Truncates toward zero, so -12.8 becomes -12; only negative changes turn the text red,
		// and other values keep the current colour.
		int nHeal = (int)p_fAdd;
		if( p_fAdd < 0f ){
			label.color = Color.red;
		}


		// アニメーションが始まる時間まで待つ
		yield return new WaitForSeconds (0.5f);


		// ----------------------------------------
		// ここにアニメーション処理
		// ----------------------------------------
		if(p_bAnim) {
			// The animated path applies the HP inside CatHPChangeAnim; the else path applies it at
			// once.
			yield return StartCoroutine( CatHPChangeAnim( nHeal ) );
		}
		else{
			// アニメーション無しでHP更新
			CommonUI.instance.header.HP_Apply( p_bAnim );
		}

		
		// Destroyed here whether or not autoDestroy is set.
		GameObject.Destroy(this.gameObject);
	}


	//------------------------------------------------------------------ 
	// @param	p_fAdd	増減ＨＰ
	public IEnumerator CatLPChangeText( float p_fAdd ){
		// Truncates toward zero before counting, as in CatHPChangeText.
		int nHeal = (int)p_fAdd;

		label.color = new Color( 1f, 105f / 255f, 180f / 255f, 1f );	// ピンク

		// アニメーションが始まる時間まで待つ
		yield return new WaitForSeconds (0.5f);

		
		// ----------------------------------------
		// ここにアニメーション処理
		// ----------------------------------------
		yield return StartCoroutine(CatLPChangeAnim( nHeal ) );
		
		// Destroyed after the animation regardless of autoDestroy.
		GameObject.Destroy(this.gameObject);
	}


	//------------------------------------------------------------------ 
	//文字が上に上がって優しく消えるアニメーション処理
	public IEnumerator CatParamAnim( Action p_CallBack, int p_nCombo, Action<float> p_AniTimeGet = null){
		// 速度が高速だったら
		// 以下のアニメーションをスキップ
		if (PlayerInfo.instance.BattleMessageTypeCheck (PlayerInfo.eMessageSpeed.VERYFAST)) {
			// The callback is invoked without a null check, so callers that need nothing pass an
			// empty lambda.
			p_CallBack();
			yield break;
		}

		
		// All three tables are indexed by p_nCombo, so it must be 0 to 6. Example, combo 3: rise
		// 30 + 45 = 75 units, scale 2, and base time 0.1 s passed through MessageWaitSeconds.
		float [] a_fPowerArray = new float[]{0f, 0f, 15f, 30f, 45f, 60f, 75f};
		float [] a_fTimeArray = new float[]{0.04f, 0.06f, 0.08f, 0.1f, 0.12f, 0.14f, 0.16f};
		float [] a_fScaleArray = new float[]{1f, 1.6f, 1.8f, 2f, 2.2f, 2.4f, 2.6f};

		float	a_fBasePoser	=30f;	// 一撃目にかかるべき力
		float a_fPower	= a_fBasePoser + a_fPowerArray[p_nCombo];	// 猫攻撃時に上がる力
		float a_fScale = a_fScaleArray[p_nCombo];
		float a_fTime = PlayerInfo.instance.MessageWaitSeconds(a_fTimeArray[p_nCombo]);
		
		PlayerInfo.eMessageSpeed a_Type = PlayerInfo.instance.BattleMessageTypeGet();
		
		float	a_fWait = 0.1f;	// ウェイト。停止時間はウェイトのあとに移動を驚かせるときの時間
		
		// Hold per message speed: FAST 0.8 s, SLOW 0.6 s, NORMAL 0.4 s, and 0.1 s for any other
		// speed.
		if (a_Type == PlayerInfo.eMessageSpeed.FAST)
		{
			a_fWait = 0.8f;	// ウェイト。停止時間はウェイトのあとに移動を驚かせるときの時間
		}
		else if (a_Type == PlayerInfo.eMessageSpeed.SLOW)
		{
			a_fWait = 0.6f;	// ウェイト。停止時間はウェイトのあとに移動を驚かせるときの時間
		}
		else if (a_Type == PlayerInfo.eMessageSpeed.NORMAL)
		{
			a_fWait = 0.4f;	// ウェイト。停止時間はウェイトのあとに移動を驚かせるときの時間
		}
		
		// Fades in over 0.1 s without waiting for it, so the fade runs alongside the move.
		StartCoroutine( GameUtils.AlphaAnim( label.color, 0.1f, 0f, 1f, (Color p_Color)=>{ label.color = p_Color; }) );
		
		// The hold includes the rise time itself.
		float	a_fStopTime = a_fTime + a_fWait;
		
		if( p_AniTimeGet != null ){
			// Reports the hold plus twice the tween time; for example, a_fTime 0.1 with a wait of
			// 0.4 reports 0.5 + 0.2 = 0.7 s.
			p_AniTimeGet(a_fStopTime + a_fTime * 2);
		}
		
		
		iTween.EaseType easeType = iTween.EaseType.easeOutCirc;

		// The target is measured from DefaultPos rather than the current position, so repeated
		// calls reach the same peak.
		iTween.MoveTo( this.gameObject, iTween.Hash( "y", DefaultPos.y + a_fPower, "islocal", true, "time", a_fTime, "easetype", easeType ) );
		iTween.ScaleTo( this.gameObject, iTween.Hash( "x", a_fScale, "y", a_fScale, "time", a_fTime, "easetype", easeType ) );
		
		//一定時間待機
		yield return new WaitForSeconds(a_fStopTime);
		
		easeType = iTween.EaseType.easeInCirc;
		
		// The return tween takes 0.03 s longer than the rise.
		float	a_fAddTime = 0.03f;

		//動かした文字を元の位置に戻す処理を予約
		iTween.MoveTo( this.gameObject, iTween.Hash( "y", DefaultPos.y, "islocal", true, "time", a_fTime + a_fAddTime, "easetype", easeType ) );
		iTween.ScaleTo( this.gameObject, iTween.Hash( "x", 1f, "y", 1f, "time", a_fTime + a_fAddTime, "easetype", easeType ) );

		// 移動処理終了を待つ
		yield return new WaitForSeconds (a_fTime + a_fAddTime);

		// Called only after the label is back at DefaultPos and scale one.
		p_CallBack();
	}

	//------------------------------------------------------------------ 
	// 猫のHPが変わるときの表示アニメーション処理
	// @param	p_nNum		表示させまたは回復させる数値
	public IEnumerator CatHPChangeAnim(int p_nNum){
		// Positive values use the green heal format with the icon; zero and negatives count up as
		// plain numbers.
		bool	a_bHeal = (p_nNum > 0)? true:false;
		

		// ----------------------------------------
		// 数字が増えていくアニメーション
		// ----------------------------------------
		yield return StartCoroutine (IncreaseNum_Anim (p_nNum, null, a_bHeal)); 
		
		yield return new WaitForSeconds (0.3f);
		


		// 速度が高速だったら
		// 以下のアニメーションをスキップ
		PlayerInfo.eMessageSpeed	a_Type = PlayerInfo.instance.BattleMessageTypeGet ();

		if (a_Type != PlayerInfo.eMessageSpeed.VERYFAST) {
			// 文字がフワッと消えるアニメーション
			float	a_fAniTime = 0.6f;
			// Drifts to x 0 and to y below the origin by the font size plus 4; for example, -36
			// for a size-32 font.
			iTween.MoveTo (gameObject, iTween.Hash( "x", 0, "y", -( label.fontSize + 4 ), "islocal", true, "time", a_fAniTime, "easetype", iTween.EaseType.easeInQuad ));

			yield return new WaitForSeconds(a_fAniTime);
		}




		//HPを反映させるアニメーションが加わったのでそちらを呼ぶ
		CommonUI.instance.header.HP_Apply(true);
		// HP_Apply(true) is called at every speed; under VERYFAST only the pauses around it are
		// skipped.
		if (a_Type != PlayerInfo.eMessageSpeed.VERYFAST) {
			yield return new WaitForSeconds(0.3f);
		}

		yield return StartCoroutine( GameUtils.AlphaAnim( label.color, 0.2f, 1f, 0f, (Color p_Color)=>{ label.color = p_Color; }) );
		
		//自動削除が有効な場合は削除する
		if(autoDestroy){
			// CatHPChangeText destroys the object after this in any case.
			Destroy(this.gameObject);
		}
	}

	//------------------------------------------------------------------ 
	// 屑カリカリが変わるときの表示アニメーション処理
	public IEnumerator CatLPChangeAnim(int p_nNum){
		yield return StartCoroutine(IncreaseNum_Anim(p_nNum, null));
		


		yield return new WaitForSeconds (0.3f);


		float	a_fAniTime = 0.5f;
		// Scales up with easeOutBack while the 0.2 s fade runs; the fade is awaited but the scale
		// tween is not.
		iTween.ScaleTo(gameObject, iTween.Hash("x",1.2f,"y",1.2f,"time", a_fAniTime, "easetype", iTween.EaseType.easeOutBack));
		
		yield return StartCoroutine( GameUtils.AlphaAnim( label.color, 0.2f, 1f, 0f, (Color p_Color)=>{ label.color = p_Color; }) );
	}


	//------------------------------------------------------------------ 
	//アニメーションに使用したパラメータをリセットする処理
	public void Clear(){
		// Resets everything the routines change: text, colour, scale, parent and position.
		label.text = string.Empty;
		label.color = Color.white;
		transform.localScale = Vector3.one;

		// 親の戻す処理は nullチェック
		//	親が指定されていない場合は常に元の親だと思う
		if (DefaultParent != null) {
			transform.parent = DefaultParent;
		}

		// Position is reset after reparenting, so DefaultPos is read in the home parent's space.
		transform.localPosition = DefaultPos;
		
		//動かし終わった状態で止めておく
		iTween.Stop(gameObject);

	}
}
