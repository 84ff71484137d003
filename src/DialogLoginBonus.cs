/*
 * Shows a daily login bonus popup with one item row and a message. Create loads the prefab,
 * attaches it, leaves it inactive and calls Init. Init builds the row in its Bonus kind and shows
 * the message after def.Keyword_Conv converts it.
 */
using UnityEngine;

/// <summary>
/// デイリーログインのポップアップ
/// </summary>
public class DialogLoginBonus : Dialog {

	/// <summary>
	/// TAGのようなもの。
	/// </summary>
	static string eTAG = "DialogLoginBonus";

	/// <summary>
	/// アイテムリストアイテムの付与する場所.
	/// </summary>
    public UIWidget itemListItemRoot;

	/// <summary>
	/// アイテムリストアイテム　プレファブ.
	/// </summary>
	public DialogItemListItem prefItemListItem;

	/// <summary>
	/// アイテムリストアイテム.
	/// </summary>
	private DialogItemListItem m_ItemListItem;

	/// <summary>
	/// 複製する.
	/// </summary>
	public static DialogLoginBonus Create( NItem p_NItem, string p_Message, Transform parent, Dialog.onDialogButtonDidPush del )
	{
		DialogLoginBonus go = ResourceManager.PrefabLoadAndInstantiate<DialogLoginBonus>("Menu/DialogLoginBonus");
		
		go.AttachParent(parent);
		go.gameObject.SetActive(false);
		
		go.Init( p_NItem, p_Message, del );
		return go;
	}
	
	/// <summary>
	/// 初期化する.
	/// </summary>
	public void Init( NItem p_NItem, string p_Message, Dialog.onDialogButtonDidPush p_Del )
	{
		// The callback is stored directly in m_Del here.
		m_Del = p_Del;

		// アイテム.
		m_ItemListItem = Object.Instantiate( prefItemListItem ) as DialogItemListItem;
		// The row is built as a Bonus item at index 0, with both flags false.
		m_ItemListItem.Init( DialogItemListItem.eKind.Bonus, 0, p_NItem, false, false );
		TANGUIUtil.DepthOffset( m_ItemListItem.gameObject, 8 );
		GameUtils.AttachChild( itemListItemRoot.gameObject, m_ItemListItem.gameObject );
		
		// The message is shown only after def.Keyword_Conv converts it.
		messageLabel.text = def.Keyword_Conv( p_Message );
	}
	
	/// <summary>
	/// Nothing happens here, because Init already builds the row.
	/// </summary>
	void Start()
	{

	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{

	}
}
