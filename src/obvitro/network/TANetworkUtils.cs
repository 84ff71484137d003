/*
 * Converts between Unix-epoch seconds and DateTime values, and formats the time elapsed since an
 * epoch-based timestamp as Japanese text. It also maps server status code strings to Japanese
 * messages and checks that a user ID is all digits within a length range. Every member is static
 * and keeps no state between calls. GetUnixTimeStamp works by calling DateTimeToUnixTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace obvitro.network
{
    /// <summary>
    /// ネットワーク ユーティリティー
    /// </summary>
    public class TANetworkUtils
    {
        private static Dictionary<string,int> m_StatusCodeDict;

        /// <summary>
        /// unix時刻→DateTime
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        public static DateTime GetDate(double sec)
        {
            // The epoch value has Kind Unspecified and the seconds are added with no time-zone
            // shift, so 86400 gives 1970-01-02 00:00:00.
            DateTime dt = new DateTime(1970,1,1);
            dt = dt.AddSeconds(sec);

            return dt;
        }

        /// <summary>
        /// unix時刻→日付に変換
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        public static string GetsDate( double sec)
        {
            DateTime dt = new DateTime(1970,1,1);
            dt = dt.AddSeconds(sec);

            // An input of 0 formats as "1970年01月01日 00時00分00秒".
            return dt.ToString("yyyy年MM月dd日 HH時mm分ss秒");
        }

        /// <summary>
        /// Works the same as GetsDate, but the caller can pass the format string. The default
        /// format is the one GetsDate uses.
        /// </summary>
        public static string GetsDate2(double sec,string form="yyyy年MM月dd日 HH時mm分ss秒")
        {
            DateTime dt = new DateTime(1970,1,1);
            dt = dt.AddSeconds(sec);

            return dt.ToString(form);
        }

        /// <summary>
        /// 経過時間を取得
        /// </summary>
        /// <param name="sec"></param>
        public static string GetDiffDate( double sec, string form = "dd日 HH時mm分ss秒")
        {
            DateTime dt = new DateTime(1970,1,1);
            dt = dt.AddSeconds(sec);
            // The epoch date has Kind Unspecified and is not shifted, so it is compared against
            // the UTC clock.
            DateTime now = DateTime.UtcNow;

            TimeSpan ts = now - dt;
            if( ts < TimeSpan.Zero ) ts = TimeSpan.Zero;
            // "dd" takes the span's whole days, not DateTime(0L)'s day-of-month: 90061 seconds elapsed
            // (1d 1h 1m 1s) gives "01日 01時01分01秒". A negative span is treated as zero.
            return new DateTime(0L).Add(ts).ToString(form.Replace("dd", ts.Days.ToString("00")));
        }

        /// <summary>
        /// 経過時間を取得
        /// </summary>
        /// <param name="sec"></param>
        public static string GetDiffDate2( double sec)
        {
            // The cast drops fractional seconds. The offset is split into days, hours, minutes and
            // seconds and rebuilt as a TimeSpan, so 90061 becomes 1, 1, 1, 1.
            int diff_sec = (int)sec;
            int diff_day = diff_sec /60/60/24;                   // 日部分に変換
            int diff_hour = (diff_sec /60/60)%24;                // 時部分に変換
            int diff_min = (diff_sec /60)%60; // 分部分に変換
            int diff_second = diff_sec%60;      // 秒部分に変換
            TimeSpan ts = new TimeSpan( diff_day, diff_hour, diff_min, diff_second );
            DateTime dt = new DateTime(1970,1,1);
            DateTime now = DateTime.Now;
            // The current time is moved to UTC so it lines up with the unshifted epoch-based time
            // it is compared against.
            now = now.ToUniversalTime();
            dt = dt + ts;

            TimeSpan ts2 = now - dt;
            if( ts2 < TimeSpan.Zero ) ts2 = TimeSpan.Zero;
            // Total whole hours elapsed: a span of 2 days 3 hours gives 51.
            long hour = ts2.Days * 24 + ts2.Hours;
            // Only spans of more than 48 hours switch to days, so exactly 48 hours still prints
            // "48時間前".
            if( hour > 48 )
            {
                // Whole elapsed days: 3 days gives "3日前".
                return ts2.Days.ToString() + "日前";
            }
            else if( hour < 1 )
            {
                // Under one hour only the minutes field is printed: 59 minutes 30 seconds gives
                // "59分前", and 20 seconds gives "00分前".
                return new DateTime(0L).Add(ts2).ToString("mm分前");
            }
            else
            {
                // Total whole hours are printed: 30 hours gives "30時間前".
                return hour.ToString() + "時間前";
            }

        }

        /// <summary>
        /// Rebuilds the offset the same way as GetDiffDate2 but returns the raw span. The span is
        /// not clamped, so a timestamp later than now gives a negative result.
        /// </summary>
        public static TimeSpan GetDiffDateTimeSpan( double sec)
        {
            int diff_sec = (int)sec;
            int diff_day = diff_sec /60/60/24;                   // 日部分に変換
            int diff_hour = (diff_sec /60/60)%24;                // 時部分に変換
            int diff_min = (diff_sec /60)%60; // 分部分に変換
            int diff_second = diff_sec%60;      // 秒部分に変換
            TimeSpan ts = new TimeSpan( diff_day, diff_hour, diff_min, diff_second );
            DateTime dt = new DateTime(1970,1,1);
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            dt = dt + ts;

            TimeSpan ts2 = now - dt;
            return ts2;

        }


        public static long GetUnixTimeStamp()
        {
            // DateTime.Now has Local kind, so DateTimeToUnixTime converts it to UTC before
            // subtracting the epoch.
            return DateTimeToUnixTime(DateTime.Now);     // 現在日時を使用
        }
     
        //
        //　UnixTime とシステム内部の 1970/1/1 00:00:00.000 との差
        //      DateTime=ToUniversalTime()       （日本時間 -9h)
        //        　　　　1970/1/1 00:00:00.000
        //      DateTime=(new DateTime(1970,1,1))
        //          = 　1970/1/1 00:00:00.000
        //      DateTime..Kind.Local = 　1970/1/1 09:00:00.000
        //
        /// <summary>
        /// UNIXtime→日付に変換
        /// </summary>
        /// <param name="p_UnixTime"></param>
        /// <returns></returns>
        public static DateTime UnixTimeToDateTime(long p_UnixTime, bool p_FromUTC = true)
        {
            DateTime     l_InitialTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
      
            // The seconds are split into parts and rebuilt as a TimeSpan: 3661 gives 0 days, 1
            // hour, 1 minute, 1 second.
            int          l_Day        =  (int)(p_UnixTime / 60 /60/ 24);   // 日部分に変換
            int          l_Hour       =  (int)(p_UnixTime / 60 / 60) % 24; // 時部分に変換
            int          l_Min        =  (int)(p_UnixTime / 60) % 60;      // 分部分に変換
            int          l_Second     =  (int)(p_UnixTime % 60);           // 秒部分に変換
            TimeSpan     l_TS_Date    =  new TimeSpan(l_Day, l_Hour, l_Min, l_Second ); // TimeSpan型に変換

            DateTime     l_DateTime   =  l_InitialTime + l_TS_Date;   // 特定の時間に変換
            // ToLocalTime treats the Unspecified result as UTC. With a UTC+9 zone, an input of 0
            // gives 1970-01-01 09:00.
            if(p_FromUTC){
                l_DateTime = l_DateTime.ToLocalTime();
            }
            return l_DateTime;
        }
        //
        //      1970/1/1 00:00:00.000 からのUnixTime取得の差
        //
        public static long DateTimeToUnixTime (DateTime p_DateTime,bool p_ToUTC = true)
        {
            DateTime       l_InitialTime =  new DateTime (1970, 1, 1, 0, 0, 0, 0);
            DateTime       l_NowTime;
            // ToUniversalTime treats an Unspecified or Local value as local time and leaves a Utc
            // value unchanged. Pass false when the value is already UTC.
            if(p_ToUTC){
                //      1970/1/1 00:00:00.000 からの差　
                l_NowTime     =  p_DateTime.ToUniversalTime();
            }else{
                l_NowTime     =  p_DateTime;
            }

            TimeSpan       l_TSDate      =  l_NowTime - l_InitialTime;   // 日付の差

            // Adding up the span's parts drops fractional seconds, so a span of 1.5 seconds gives
            // 1.
            long           l_UnixTime    =  l_TSDate.Days*24*60*60+ l_TSDate.Hours*60*60 + l_TSDate.Minutes*60 + l_TSDate.Seconds;      // 秒の差
            return l_UnixTime;
        }



        private static int GetStatusCode(string p_status)
        {
            int l_code = 0;
            // Null or non-numeric text fails TryParse and returns 0.
            bool l_ret_t = int.TryParse(p_status,out l_code);
            if( l_ret_t == false)
            {
                return 0;
            }
            return l_code;
        }

        public static string StatusMessage(string p_code)
        {
            string l_msg = string.Empty;

            // Null or empty input returns an empty string, not the default message.
            if(string.IsNullOrEmpty(p_code))
            {
                return l_msg;
            }

            switch(p_code)
            {
				case "200": l_msg  = "リクエスト成功";      break;
				case "400": l_msg  = "JSON形式が不正";      break;
				case "401": l_msg  = "型が不一致";          break;
				case "402": l_msg  = "必須項目が未入力";    break;
				case "403": l_msg  = "指定桁数を超えている";break;
				case "404": l_msg  = "絵文字などの機種依存文字がある";break;
				case "405": l_msg  = "不適切な文言がある（NGワード）";break;
				case "406": l_msg  = "該当データがない";    break;
				case "407": l_msg  = "認証エラー";          break;
				case "408": l_msg  = "有効期限切れ";        break;
				case "409": l_msg  = "不正な遷移";          break;
				case "410": l_msg  = "ルビー不足";          break;
				case "411": l_msg  = "コイン不足";          break;
				case "412": l_msg  = "ハート不足";          break;
				case "413": l_msg  = "対象アイテム非所有";  break;
                // Any code not listed, such as "500", gets the generic message with the code added
                // to the end.
                default:    l_msg  = "不明な通信エラー "+p_code;break;
            }
            return l_msg;
        }


        /// <summary>
        /// ユーザーＩＤの有効かチェック
        /// 指定桁数の範囲内の数字
        /// </summary>
        /// <param name="p_ID"></param>
        /// <returns></returns>
        public static bool IdLegalCheck(string p_ID)
        {
            if(string.IsNullOrEmpty(p_ID))
            {
                return false;
            }
            
            // Both length limits are inclusive and come from constants in def.
            if(p_ID.Length < def.c_UserIDLengthMin || p_ID.Length > def.c_UserIDLengthMax)
            {
                return false;
            }
            for(int i =0;i < p_ID.Length;i++)
            {
                // Only ASCII digits pass. Full-width digits, signs and spaces all fail.
                if(p_ID[i] < '0' || p_ID[i] > '9')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
