/*
 * Draws an IMGUI dropdown. A MouseDown inside the button rect opens the list. The next MouseUp
 * while it is open returns true and closes the list, after SelectionGrid has written any clicked
 * row into listEntry.
 */
using UnityEngine;

/**
 * @brief GUIコンポーネント
 * プルダウン表示
 * Popupをクリックした時にGUIを消す
 */

public class GUIPopup {
	private static int popupListHash = "PopupList".GetHashCode();
	
	public static bool List( Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle  ) 
	{
		// The style names convert to GUIStyle from the current skin.
		return List( position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle );
	}

	public static bool List( Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle ) 
	{
		int controlID = GUIUtility.GetControlID( popupListHash, FocusType.Passive );
		bool done = false;
		switch( Event.current.GetTypeForControl(controlID) ) 
		{
			case EventType.MouseDown:
				if( position.Contains(Event.current.mousePosition) ) 
				{
					GUIUtility.hotControl = controlID;
					showList = true;
				}
			break;
		case EventType.MouseUp:
			if( showList ) 
			{

					done = true;

			}
			break;
		}
		
		GUI.Label(position, buttonContent, buttonStyle);
		
		if( showList ) 
		{
			// The height is row 0's height times the row count, drawn from the button's top, so
			// listContent must not be empty.
			Rect listRect = new Rect(position.x, position.y, position.width, listStyle.CalcHeight(listContent[0], 1.0f) * listContent.Length);
			GUI.Box(listRect, string.Empty, boxStyle);

			listEntry = GUI.SelectionGrid(listRect, listEntry, listContent, 1, listStyle);
		}
		
		if( done ) 
		{
			showList = false;
		}
		
		return done;
	}
}
