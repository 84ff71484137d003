/*
 * Carries the list of NEvent entries returned for an event request.
 */
using System.Collections.Generic;

namespace obvitro.network
{
	/**
	 * イベント情報で返却される結果
	 */
	public class ResultEventGet : ResultBase
	{
		// イベント情報
		public List<NEvent> events;

		public ResultEventGet(string p_Action) : base(p_Action)
		{

		}
	}
}
