/// <summary>
/// ページ単位でめくるスクロールビュー（ページ送りは使う側が SpringPanel で行う）。
/// </summary>
public class UIPageScroll : UIScrollView
{
}
