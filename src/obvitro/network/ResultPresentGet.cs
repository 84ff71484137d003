/*
 * Carries the NPresent list returned when fetching presents, adding nothing else to ResultBase.
 */
using System.Collections.Generic;

namespace obvitro.network
{
	/**
	 * プレゼントした制限時間アイテム一覧情報で返却される結果
	 */
	public class ResultPresentGet : ResultBase
	{
		// プレゼント一覧
		public List<NPresent> presents;

		public ResultPresentGet(string p_Action) : base(p_Action)
		{

		}
	}
}
