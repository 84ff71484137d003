/*
 * Holds the fields of one response: a status code, time, API and app version strings, a message
 * flag, an eACTION telling the client which screen or popup to show, and a list of NBase entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class NResponse	{

    // ステータスコード
    public int status;
    public long time;
    public string version_api;
    public string version_app;
    public bool hasMessage;

    public enum eACTION
    {
        NONE,
        REBOOT,		// 再起動解説のポップアップを表示
        LOGIN,		// ログイン画面へ遷移
        MAINTENANCE,	// メンテナンス画面へ遷移
    }

    public eACTION action;
    public List<NBase> responses;

    public bool test_user;
}
