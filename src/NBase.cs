/// <summary>
/// Shared base that gives each derived server model a long uid field.
/// </summary>
[System.Serializable]
public class NBase {
	public long	uid;	//サーバー上のユニークID
}
