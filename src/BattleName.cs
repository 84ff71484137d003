/*
 * Builds the name plate over a battle enemy: a level tag colored by how far the enemy outranks the
 * player, the name, and an attribute label with icon, with fills sized from character counts. Set
 * places it, and SetActive shows it and calls PositionAjust to pull it back when it crosses ±320
 * local units.
 */
using UnityEngine;

public class BattleName : MonoBehaviour
{
	public UISprite name_fill;
	public UILabel namelabel;
	public UISprite attrName_fill;
	public UISprite attrSprite;
	public UILabel attrLabel;

	public void Set( EnemyBattle p_Enemy )
	{
		/* モンスター名の先頭に囲まれている部分の表示　*/
		//プレイヤーとのレベル差によって、囲まれている部分の色を変更する
		int playerLv = GameInfo.instance.myInfo.level;
		int charaLv = p_Enemy.work.nLevel;

		string colorStart = string.Empty;
		string colorEnd = "[-]";
		string lvStart = "Lv.";

		int lvDiff = charaLv - playerLv;

		// A gap of 1 to 5 levels is yellow, above 5 is red, and anything else keeps the default
		// color: player 10 against enemy 17 gives a gap of 7, so red.
		if( lvDiff > 0 && lvDiff <= 5 )
		{
			colorStart = "[ffff00]";
		}
		else if( lvDiff > 5 )
		{
			colorStart = "[ff0000]";
		}

		string lv = string.Format(
				"{0}{1}{2}{3}　", 
				colorStart, 
				lvStart,
				charaLv,
				colorEnd );
		namelabel.text = lv;

		/* モンスター名の表示処理*/
		string name = p_Enemy.work.charInfo.DispName;
		namelabel.text += name;

		// Counts visible text only: "Lv.12" plus a four-character name gives 9.
		int txt_len = ( lvStart + charaLv.ToString() + name ).Length;

		/* 名前を線に揃える */
		transform.parent = p_Enemy.draw.pivot;
		// Reparenting keeps the world transform, so scale and position are reset to sit 200 units
		// above the pivot.
		transform.localScale = Vector3.one;
		Vector3 pos = Vector3.zero;
		pos.y = 200;
		transform.localPosition = pos;

		const int MARGIN = 12;

		// Font size 24 with 9 characters gives width 180 and fill 192, and the label then moves
		// right by 6.
		int width = ( namelabel.fontSize - 4) * txt_len;
		name_fill.width = width + MARGIN;
		namelabel.width = width;
		Vector3 enemyPos = p_Enemy.transform.localPosition;
		namelabel.transform.localPosition = new Vector3( 
				namelabel.transform.localPosition.x + MARGIN / 2, 
				namelabel.transform.localPosition.y );

		//属性のラベルの表示処理
		string attr = obvitro.consts.eATTR_table.table[ (int)p_Enemy.work.charInfo.Attr ] + "族";
		attrLabel.text = attr;
		txt_len = attr.Length;
		width = attrLabel.fontSize * txt_len;
		width += MARGIN;
		attrName_fill.width = (int)( width + attrSprite.localSize.x );
		attrLabel.width = width;

		//属性のスプライトの表示処理
		string sprName = "slot_tribu_0" + ((int)p_Enemy.charInfo.Attr).ToString();
		attrSprite.spriteName = sprName;
	}

    public void SetActive( EnemyBattle p_Enemy, bool p_bActive )
    {
        gameObject.SetActive( p_bActive );
		
		if (p_bActive)
		{
			PositionAjust(p_Enemy.transform.localPosition, false);
		}
		else
		{
			transform.localPosition = new Vector2(0f, transform.localPosition.y);
		}
    }

	// 座標補正　補正したらtrue
	public bool PositionAjust( Vector3 p_ParentPos, bool p_bRecursive )
	{
		// A left edge at -350 shifts right by 30 + 10 = 40.
		float left = transform.localPosition.x + p_ParentPos.x;
		bool bAjust = false;
		if ( left < -320f )
		{
			float ajust = (left + 320f ) * -1f + 10f;
			transform.localPosition = new Vector3( transform.localPosition.x + ajust, transform.localPosition.y );
			bAjust = true;
		}

		int max_width = Mathf.Max( attrName_fill.width, name_fill.width );
		float right = p_ParentPos.x + max_width / 2;
		if ( right > 320f )
		{
			// With the parent at 250 and the widest fill at 200, right is 350 and the shift is 350
			// + 100 - 320 + 10 = 140. Widths are halved in integer math.
			float ajust = right + max_width / 2 - 320f + 10f;
			transform.localPosition = new Vector3( transform.localPosition.x - ajust, transform.localPosition.y );
			bAjust = true;
		}

		// If nothing moved, the plate slides left by half its widest fill and is checked once
		// more.
		if ( !bAjust && !p_bRecursive )
		{
			float maxsize = Mathf.Max( name_fill.localSize.x, attrName_fill.localSize.x ) / 2;
			transform.localPosition = new Vector3( transform.localPosition.x -maxsize, transform.localPosition.y );
			PositionAjust( p_ParentPos, true );
		}

		return bAjust;
	}
}
