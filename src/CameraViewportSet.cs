using UnityEngine;

public class CameraViewportSet : MonoBehaviour
{
	public Transform leftTop;
	public Transform rightBottom;

	// Use this for initialization
	void Start ()
	{
		//カメラの参照を取得する
		Camera camera = GetComponent< Camera >();

		//ワールド座標の参照を取得する
		Vector3 lt = leftTop.position;
		Vector3 rb = rightBottom.position;

		//アスペクト比に応じた座標をスクリーン座標に変換する
		lt = Camera.main.WorldToScreenPoint (lt);
		rb = Camera.main.WorldToScreenPoint (rb);

		//スクリーン座標を正規化する
		lt.x /= Screen.width;
		lt.y /= Screen.height;

		rb.x /= Screen.width;
		rb.y /= Screen.height;

		//座標データをRect型の変数に格納する
		Rect tmpRect = new Rect ( lt.x, rb.y, rb.x - lt.x, lt.y - rb.y );
		//カメラのOrthographicSizeの値を自動取得する
		float tmpOrthographicSize = Mathf.Abs ( tmpRect.height );
		
		//カメラにRectとOrthographicSizeを適用する
		camera.rect = tmpRect;
		camera.orthographicSize = tmpOrthographicSize;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
