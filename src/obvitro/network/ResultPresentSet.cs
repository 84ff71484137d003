/*
 * Returns only the uid of a granted present, plus ResultBase fields.
 */
namespace obvitro.network
{
	/**
	 * プレゼント付与で返却される結果
	 */
	public class ResultPresentSet : ResultBase
	{
		// ユーザ固有ID
		public long uid;

		public ResultPresentSet(string p_Action) : base(p_Action)
		{

		}
	}
}
