using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// ファイル管理クラス
/// </summary>
public class ResourceManager : MonoBehaviour
{
    private static ResourceManager s_Instance = null;

    // 文字列テーブル
    private static JSONObject s_StringTable = null;

    private static string eTAG = "ResourceManager";

    // ファイルセーブの暗号化
    private static string c_FileDesKeyStr = "YOUR_BASE64_DES_KEY";	// 暗号化キー
    private static string c_FileDesIVStr = "YOUR_BASE64_DES_IV";    // 初期化ベクター

   public static ResourceManager instance
    {
        get {
            return s_Instance;

        }
    }

    /// <summary>
    // 作成
    /// </summary>
    public static ResourceManager Create()
    {
        if( s_Instance != null )
        {
            return s_Instance;
        }
        // GameObject を生成して ResourceManager を Attach する
        s_Instance = new GameObject("ResourceManager").AddComponent<ResourceManager>();
        return s_Instance;
    }

    /// <summary>
    // 破棄
    /// </summary>
    public static void Dispose(ResourceManager p_Man)
    {
        if (p_Man != null)
        {
            Destroy(p_Man.gameObject);
        }
    }

    /// <summary>
    // 起動時の初期化
    /// </summary>
    public static void ColdInit()
    {
        Dispose(s_Instance);
        s_Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        GameObject.DontDestroyOnLoad(this.gameObject);
    }


    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// PC用、Resourcesフォルダ内のファイル全検索
    /// </summary>
    private static object LoadFromPCFolder<T>( string p_FilePath, string p_FileName, string p_FileExt)
    { 
        object a_resource = null;

        if( p_FilePath.StartsWith( "file://" ) )
        { 
            p_FilePath = p_FilePath.Substring( "file://".Length );
            string a_Name = p_FileName;
            int a_Path = a_Name.LastIndexOf( "/" );
            if( a_Path != -1 )
            {
                a_Name = a_Name.Substring( a_Path + 1 );
            }
            if( Directory.Exists( p_FilePath ) )
            {
                var files = Directory.GetFiles( p_FilePath, a_Name + p_FileExt, SearchOption.AllDirectories );
                if( files == null || ( files.Length == 0 && p_FileExt == ".txt" ) )
                {
                    files = Directory.GetFiles( p_FilePath, a_Name + ".csv", SearchOption.AllDirectories );
                }
                if( files != null && files.Length > 0 )
                { 
                    string p_FullPath = files[0].Substring( files[0].IndexOf( "/Assets/" ) + 1 );
                }
            }
        }

        return a_resource;
    }

    /// <summary>
    /// PREFEBロード。
    /// </summary>
    public static GameObject PrefabLoad(string p_PrefabPath, bool p_bEnableAssetBundle)
    { 
        GameObject prefeb = null;
        AssetBundle a_Bundle;
        string a_AssetName;

        if( p_bEnableAssetBundle && AssetBundleManager.isExists( p_PrefabPath, out a_AssetName, out a_Bundle ) )
        {
            prefeb = (GameObject)a_Bundle.LoadAsset(a_AssetName, typeof(GameObject));
        }
        if( prefeb == null )
        {
            prefeb =  (GameObject)Resources.Load(defSystem.c_PrefabPath + p_PrefabPath, typeof(GameObject));
        }
        return prefeb;
    }

    /// <summary>
    /// PREFEBロードして、Instantiate( インスタンス生成 )。
    /// 内部で、Assetbundle→Resourcesフォルダの順に探して、ヒットしたもの１個のみ取得
    /// </summary>
    public static GameObject PrefabLoadAndInstantiate(string prefabName, Vector3 pos, Transform parent = null, bool p_bEnableAssetBundle = true )
    {
        GameObject prefab = PrefabLoad(prefabName, p_bEnableAssetBundle);

        if(prefab == null)
        {
            TADebug.Log(eTAG, "PrefabLoadAndInstantiate " + prefabName);
            TADebug.Log(eTAG, "pref == null");
        }

        if (prefab == null)
        {
            return null;
        }

        GameObject obj = (GameObject)Instantiate((UnityEngine.Object)prefab, Vector3.zero, Quaternion.identity);

        if( parent != null )
        {
            obj.transform.parent = parent;
        }

        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;
        return obj;
    }

    /// <summary>
    /// 指定したタイプでロードして、Instantiate( インスタンス生成 )。( 既にXXXScriptを付けて保存している時向け )
    /// </summary>
    public static Type PrefabLoadAndInstantiate<Type>(string prefabName, Vector3 pos, Transform parent = null) where Type : UnityEngine.Component
    {
        GameObject prefabGo = PrefabLoadAndInstantiate(prefabName, pos, parent , true);
        Type prefab = (Type)prefabGo.GetComponent(typeof(Type).ToString());
        return prefab;
    }

    /// <summary>
    /// 指定したタイプでロードして、Instantiate( インスタンス生成 )。( オーバーロード : 引数を省略した時は 0,0,0 に配置　既にXXXScriptを付けて保存している時向け )
    /// </summary>
    public static Type PrefabLoadAndInstantiate<Type>(string prefabName) where Type : Component
    {
        return PrefabLoadAndInstantiate<Type>(prefabName, Vector3.zero, null);
    }

    /// <summary>
    /// ファイルロードしてバイト配列取得。
    /// byte[].txt等で保存。
    /// ZLIB圧縮推奨。
    /// </summary>
    public static byte[] ByteLoad(string p_FilePath,bool p_bEnableAssetBundle )
    {
        byte[] byteData = null;
        AssetBundle a_Bundle;
        string a_AssetName;

        // AssetBundleを確認
        if( p_bEnableAssetBundle && AssetBundleManager.isExists(p_FilePath, out a_AssetName, out a_Bundle) && byteData == null)
        {
            TextAsset p_asset = (TextAsset)a_Bundle.LoadAsset(a_AssetName, typeof(TextAsset));
            if(p_asset != null)
            {
                byteData = p_asset.bytes;
            }
        }

        // PC専用ヘルパー。モバイル向けのバンドルが無い時はファイル読み。
        if( byteData == null)
        {
            p_FilePath = System.IO.Path.GetFileName(p_FilePath);

            string p_ByteFile  = System.IO.Path.Combine(Application.streamingAssetsPath, p_FilePath + ".txt");
            if (!p_ByteFile.Contains("://"))
            {
                p_ByteFile = "file://" + p_ByteFile;
            }
            WWW www = new WWW(p_ByteFile);
            while (!www.isDone)
            {
                System.Threading.Thread.Sleep(1);
            }
            if (string.IsNullOrEmpty(www.error))
            {
                byteData = www.bytes;
            }
        }
        // それでもヒットしなかったら、Resourcesフォルダから検索してロード。
        if( byteData == null)
        {
            TextAsset textAsset = (TextAsset)Resources.Load(defSystem.c_TextAssetPath + p_FilePath, typeof(TextAsset));
            if (textAsset != null)
            {
                byteData = textAsset.bytes;
            }
        }
        return byteData;
    }

    /// <summary>
    /// テキストファイルの非同期ロード
    /// </summary>
    public void ByteLoadAsync(string p_FileNameWithoutExt, System.Action<byte[]> p_Callback, bool p_bEnableAssetBundle)
    {
        StartCoroutine(ByteLoadAsync_Exec(p_FileNameWithoutExt, p_Callback, p_bEnableAssetBundle));
    }

    private IEnumerator ByteLoadAsync_Exec(string p_FilePath, System.Action<byte[]> p_Callback, bool p_bEnableAssetBundle)
    {
        byte[] a_Res = null;
        AssetBundle a_Bundle;
        string a_AssetName;

        // AssetBundle
        if (p_bEnableAssetBundle && AssetBundleManager.isExists(p_FilePath, out a_AssetName, out a_Bundle) && a_Res == null)
        {
            AssetBundleRequest a_RQ = a_Bundle.LoadAssetAsync<TextAsset>(a_AssetName);
            yield return a_RQ;
            TextAsset a_Text = (TextAsset)a_RQ.asset;
            if (a_Text != null)
            {
                a_Res = a_Text.bytes;
            }
        }
        // ストリーミングアセット
        if (a_Res == null)
        {
            a_Res = File_LoadFromStreamingAssets(p_FilePath, "bytes");
        }
        // Resourcesフォルダ
        if (a_Res == null)
        {
            ResourceRequest a_RQ = Resources.LoadAsync(defSystem.c_BytesAssetPath + p_FilePath, typeof(TextAsset));
            yield return a_RQ;
            TextAsset a_Text = (TextAsset)a_RQ.asset;
            if (a_Text != null)
            {
                a_Res = a_Text.bytes;
            }
        }
        if (p_Callback != null)
        {
            p_Callback(a_Res);
        }
    }

    // テクスチャのロードが終わった時のコールバック型
    public delegate void OnTexturePngLoaded(Texture2D p_Texture, int p_Tag);

    /// <summary>
    /// テクスチャファイル一個をロード。
    /// </summary>
    public static Texture2D TextureLoad(string p_FileNameWithoutExt, bool p_bEnableAssetBundle)
    {

        Texture2D p_aTexture2D = TextureLoad(p_FileNameWithoutExt, "png", p_bEnableAssetBundle);
        if( p_aTexture2D == null )
        {
            p_aTexture2D = TextureLoad(p_FileNameWithoutExt, "jpg", p_bEnableAssetBundle);
            if( p_aTexture2D == null)
            {
                p_aTexture2D = TextureLoad(p_FileNameWithoutExt, null, p_bEnableAssetBundle);
            }
        }
        return p_aTexture2D;
    }

    public static Texture2D TextureLoad(string p_FileNamePathWithoutExt,  string p_sFormat, bool p_bEnableAssetBundle)
    {

        Texture2D a_Res = null;
        string a_FileNameWithoutExt;
        AssetBundle a_Bundle;

        // AssetBundleを確認
        if( AssetBundleManager.isExists(p_FileNamePathWithoutExt, out a_FileNameWithoutExt, out a_Bundle) && p_bEnableAssetBundle && a_Res == null )
        {
            if( string.IsNullOrEmpty(p_sFormat) )
            {
                // フォーマットの文字列が空のときはインポートした元の画像ファイルの指定。
                a_Res = (Texture2D)a_Bundle.LoadAsset(a_FileNameWithoutExt, typeof(Texture2D) );
            }
            if( a_Res == null )
            {
                // 画像拡張子指定のとき、バイナリアセットからバイトデータを取得して画像に変換する。
                TextAsset asset = (TextAsset)a_Bundle.LoadAsset(a_FileNameWithoutExt, typeof(TextAsset) );
                if (asset != null)
                {
                    a_Res = new Texture2D(1, 1, TextureFormat.ARGB32 , false, false);
                    a_Res.LoadImage(asset.bytes);
                }
            }
        }
        // ストリーミングアセットを確認
        if (a_Res == null && !string.IsNullOrEmpty(p_sFormat))
        {
            byte[] p_TextData = File_LoadFromStreamingAssets(p_FileNamePathWithoutExt, p_sFormat);
            if (p_TextData != null)
            {
                a_Res = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                a_Res.LoadImage(p_TextData);
            }
        }

        // リソースファイルから確認
        if (a_Res == null)
        {
            a_Res = Resources.Load(p_FileNamePathWithoutExt) as Texture2D;
        }

        // 見つからなければエラーログ、見つかれば表示設定。
        if( a_Res == null)
        {
            TADebug.LogError(eTAG, "ResourceManaget.TextureLoad null = " + p_FileNamePathWithoutExt);
        }
        else
        {
            a_Res.filterMode = FilterMode.Bilinear;      // エイリアス設定。
            a_Res.wrapMode = TextureWrapMode.Clamp;      // 引き伸ばし設定。
        }
        return a_Res;
    }

    /// <summary>
    /// テクスチャファイルの非同期ロード
    /// </summary>
    public static void TextureLoadAsync(string p_FileNamePathWithoutExt,  string p_sFormat, int p_Tag, OnTexturePngLoaded p_Callback, bool p_bEnableAssetBundle)
    {
        s_Instance.StartCoroutine(s_Instance.TextureLoadAsync_Exec(p_FileNamePathWithoutExt, p_sFormat, p_Tag, p_Callback, p_bEnableAssetBundle));
    }

    private IEnumerator TextureLoadAsync_Exec(string p_FileNamePathWithoutExt, string p_sFormat, int p_Tag, OnTexturePngLoaded p_Callback, bool p_bEnableAssetBundle)
    {
        Texture2D a_Res = null;
        string a_FileNameWithoutExt;
        AssetBundle a_Bundle;

        // AssetBundleを見る。
        if(AssetBundleManager.isExists(p_FileNamePathWithoutExt, out a_FileNameWithoutExt, out a_Bundle) && p_bEnableAssetBundle)
        {
            if (string.IsNullOrEmpty(p_sFormat))
            {
                // 画像型指定
                AssetBundleRequest a_Request = a_Bundle.LoadAssetAsync<Texture2D>(a_FileNameWithoutExt);
                yield return a_Request;
                a_Res = (Texture2D)a_Request.asset;
            }
            else
            {
                // バイナリアセット
                AssetBundleRequest a_Request = a_Bundle.LoadAssetAsync<TextAsset>(a_FileNameWithoutExt);
                yield return a_Request;
                if (a_Request.asset != null )
                {
                    byte[] p_Data = ((TextAsset)a_Request.asset).bytes;
                    if( p_Data != null )
                    { 
                        // イメージ型指定保存した拡張子付きファイル。書き出した拡張子に応じて読み込む
                        a_Res = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                        a_Res.LoadImage(p_Data);
                        a_Res.filterMode = FilterMode.Bilinear;      // エイリアス設定。
                        a_Res.wrapMode = TextureWrapMode.Clamp;      // 引き伸ばし設定。
                    }
                }
            }
        }

        // ストリーミングアセットを確認
        if (a_Res == null && !string.IsNullOrEmpty(p_sFormat))
        {
            byte[] p_Data = File_LoadFromStreamingAssets(p_FileNamePathWithoutExt, p_sFormat);
            if (p_Data != null)
            {
                a_Res = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                a_Res.LoadImage(p_Data);
                a_Res.filterMode = FilterMode.Bilinear;      // エイリアス設定。
                a_Res.wrapMode = TextureWrapMode.Clamp;      // 引き伸ばし設定。
            }
        }

        // リソースファイルを確認
        if (a_Res == null)
        {
            a_Res = Resources.Load(p_FileNamePathWithoutExt) as Texture2D;
        }

        // 見つからなければエラーログ。
        if( a_Res == null)
        {
            TADebug.LogError(eTAG, "ResourceManaget.TextureLoad null" + p_FileNamePathWithoutExt);
        }
        p_Callback(a_Res, p_Tag);
    }

    /// <summary>
    /// JSONファイルはテキストのアセットをJSONにコンバートしてセットする。
    /// </summary>
    public static JSONObject JSONLoad(string p_FilePath,bool p_bEnableAssetBundle = false)
    {
        JSONObject p_rJSONObject = null;
        // テキスト読み込み
        string p_sCSVText = TextLoad(p_FilePath, true, p_bEnableAssetBundle);
        if (!String.IsNullOrEmpty(p_sCSVText))
        { 
            // JSONデータをオブジェクトに変換
            p_rJSONObject = JSONObject.Create(p_sCSVText);
        }
        return p_rJSONObject;
    }

    /// <summary>
    /// CSVファイルはテキストのアセットをCSV形のクラスにコンバートしてセットする。
    /// </summary>
    public static CSVObject CSVLoad(string p_FilePath,bool p_bEnableAssetBundle = false)
    {
        CSVObject p_rCSVObject = null;
        // テキスト読み込み
        string p_sCSVText = TextLoad(p_FilePath, true, p_bEnableAssetBundle);
        if (!String.IsNullOrEmpty(p_sCSVText))
        { 
            // CSVObjectクラスに解析
            p_rCSVObject = CSVObject.Create(p_sCSVText);
        }
        return p_rCSVObject;
    }

    /// <summary>
    /// テキストファイルのロード
    /// </summary>
    public static string TextLoad(string p_FilePath, bool p_bTrimComment = false, bool p_bEnableAssetBundle = false)
    {
        string p_Text = null;
        AssetBundle a_Bundle;
        string a_AssetName;

        // AssetBundle
        if (p_bEnableAssetBundle && AssetBundleManager.isExists(p_FilePath, out a_AssetName, out a_Bundle) && p_Text == null)
        {
            TextAsset p_Asset = (TextAsset)a_Bundle.LoadAsset(a_AssetName + ".txt", typeof(TextAsset));
            if (p_Asset == null) 
            { 
                p_Asset = (TextAsset)a_Bundle.LoadAsset(a_AssetName, typeof(TextAsset));
            }
            if (p_Asset != null)
            {
                p_Text = p_Asset.text;
            }
        }

        // ストリーミングアセット
        if (p_Text == null)
        {
            try
            {
                byte[] p_Data = File_LoadFromStreamingAssets(p_FilePath, "txt");
                if (p_Data != null)
                {
                    p_Text = System.Text.Encoding.UTF8.GetString(p_Data);
                }
            }
            catch
            {
                p_Text = null;
            }
        }

        // Resourcesフォルダから検索してロード。
        if( p_Text == null)
        {
            TextAsset p_Asset = (TextAsset)Resources.Load(defSystem.c_TextAssetPath + p_FilePath, typeof(TextAsset));
            if (p_Asset != null)
            {
                p_Text = p_Asset.text;
            }
        }

        if( p_Text != null && p_bTrimComment )
        {        
            p_Text = String_TrimComment(p_Text);
        }
        return p_Text;
    }

    /// <summary>
    /// AudioClip ロードして返す。
    /// </summary>
    public static AudioClip AudioClipLoad(string p_FilePath,bool p_bEnableAssetBundle)
    {
        AudioClip p_resource = null;
        AssetBundle a_Bundle;
        string a_AssetName;

        if( p_bEnableAssetBundle && AssetBundleManager.isExists(p_FilePath, out a_AssetName, out a_Bundle) && p_resource == null)
        {
            p_resource = (AudioClip)a_Bundle.LoadAsset(a_AssetName, typeof(AudioClip));
        }
        if( p_resource == null)
        {
            p_resource = (AudioClip)Resources.Load(defSystem.c_SoundAssetPath + p_FilePath, typeof(AudioClip));
        }

        // sound ファイル判定用
        if( p_resource == null)
        {
            p_resource = (AudioClip)Resources.Load(defSystem.c_SoundAssetPath + p_FilePath, typeof(AudioClip));
        }
        return p_resource;
    }

    public static string String_TrimComment(string p_Str)
    {
        string p_RetStr = null;
        string[] p_Lines = p_Str.Split(new char[] { '\n' });
        StringWriter p_NewContentWriter = new StringWriter();

        foreach (string line in p_Lines) 
        {
            if( !line.Trim().StartsWith("//") )
            {
            p_NewContentWriter.WriteLine( line );
            }
        }

        p_NewContentWriter.WriteLine();
        p_RetStr = p_NewContentWriter.ToString();
        return p_RetStr;
    }

    /// <summary>
    /// StreamingAssetsからファイルロード処理
    /// </summary>
    public static byte[] File_LoadFromStreamingAssets(string p_FilePath, string p_FileExt)
    {
        byte[] p_Data = null;
        string a_Path = System.IO.Path.Combine(Application.streamingAssetsPath, p_FilePath + "." + p_FileExt);
        if (!a_Path.Contains("://"))
        {
            a_Path = "file://" + a_Path;
        }
        WWW www = new WWW(a_Path);
        while (!www.isDone)
        {
            System.Threading.Thread.Sleep(1);
        }
        if (string.IsNullOrEmpty(www.error))
        {
            p_Data = www.bytes;
        }
        return p_Data;
    }

    /// <summary>
    /// 一時フォルダを返す
    /// </summary>
    public static string File_TempPath()
    { 
        return Application.temporaryCachePath;
    }

    /// <summary>
    /// データストアフォルダを返す
    /// </summary>
    public static string File_DataStorePath()
    { 
        return Application.persistentDataPath;
    }
    /// <summary>
    /// ファイル名からファイルのフルパスを作成する
    /// </summary>
    /// <param name="p_FileName"></param>
    public static string File_FullPathMake(string p_FileName, bool p_isTemp = true)
    { 
        string p_RetStr;
        if( p_isTemp == true ) {
            p_RetStr = File_TempPath() + "/" + p_FileName;
        } else {
            p_RetStr = File_DataStorePath() + "/" + p_FileName;
        }
        return p_RetStr;

    }


    /// <summary>
    /// ファイルの存在チェック
    /// </summary>
    /// <param name="p_FileNames"></param>
    public static bool File_Exists(string p_FileNames, bool p_isTemp = true)
    {
        string p_FullPath = File_FullPathMake(p_FileNames, p_isTemp);
        bool p_isExist = File.Exists( p_FullPath );
        return p_isExist;
    }

    /// <summary>
    /// ファイルの存在チェック。ファイルが一個でも存在しない場合はFalseを返す。
    /// </summary>
    /// <param name="p_FileNames"></param>
    public static bool File_Exists(List<string> p_FileNames, bool p_isTemp = true)
    {
        bool p_RetBool = true;
        foreach( string p_FileName in p_FileNames)
        {
            if( !File_Exists(p_FileName, p_isTemp) )
            {
                p_RetBool = false;
            }
        }
        return p_RetBool;
    }

    /// <summary>
    /// ファイルの削除
    /// </summary>
    public static void File_Delete(string p_FileName, bool p_isTemp = true)
    { 
    }

    /// <summary>
    /// ファイルの削除。複数のファイルを一緒に削除する。
    /// </summary>
    public static void File_Deletes(List<string> p_FileName, bool p_isTemp = true)
    { 
        foreach(var p_FileElement in p_FileName) 
        {
            File_Delete(p_FileElement, p_isTemp);
        }
    }

    /// <summary>
    /// ファイルを復号化しながらロードする
    /// </summary>
    public static byte[] File_Load(string p_FileName, bool p_bCrypt = false, bool p_bIsTemp = true)
    {
        string p_FullPath = File_FullPathMake(p_FileName, p_bIsTemp);
        byte[] p_RetBytes = null;

        try {
            var sIn = File.OpenRead(p_FullPath);
            p_RetBytes = new byte[sIn.Length];
            sIn.Read(p_RetBytes, 0, p_RetBytes.Length);
            sIn.Close();
        } 
        catch( Exception ) {
            p_RetBytes = null;
        }

        if( p_bCrypt && p_RetBytes != null) { 
            p_RetBytes = File_Decrypt( p_RetBytes );
        }
        return p_RetBytes;
    }

    /// <summary>
    /// ファイルを暗号化しながら保存する
    /// </summary>
    public static string File_Save(string p_FileName, byte[] p_Data, bool p_bCrypt = false, bool p_bIsTemp = true)
    { 
        string p_FullPath = File_FullPathMake(p_FileName, p_bIsTemp);

        try {
            TADebug.Log(eTAG, "File_Save:" + p_FullPath);
            if( p_bCrypt ) { 
                p_Data = File_Encrypt( p_Data );
            }
            var sOut = File.Create(p_FullPath);
            sOut.Write(p_Data, 0, p_Data.Length);
            sOut.Close();

        } 
        catch( Exception ) {
            p_FullPath = null;
        }
        return p_FullPath;
    }

    /// <summary>
    /// PC用 ファイルを保存。
    /// </summary>
    public static bool File_SavePC(string p_FilePath, byte[] p_Data)
    { 
        bool p_RetBool = true;
        try {
            TADebug.Log(eTAG, "File_SavePC:" + p_FilePath);
            var sOut = File.Create(p_FilePath);
            sOut.Write(p_Data, 0, p_Data.Length);
            sOut.Close();

        } 
        catch( Exception ) {
            p_RetBool = false;
        }
        return p_RetBool;
    }

    /// <summary>
    /// PC用 ファイルを読み込み。
    /// </summary>
    public static byte[] File_LoadPC(string p_FilePath)
    { 
        byte[] p_RetBytes = null;

        try {
            var sIn = File.OpenRead(p_FilePath);
            p_RetBytes = new byte[sIn.Length];
            sIn.Read(p_RetBytes, 0, p_RetBytes.Length);
            sIn.Close();
        } 
        catch( Exception ) {
            p_RetBytes = null;
        }

        return p_RetBytes;
    }

    /// <summary>
    /// データファイルを暗号化
    /// </summary>
    public static byte[] File_Encrypt(byte[] p_Data)
    {
        byte[] p_RetBytes = null;
        try {
            // 暗号化オブジェクト生成
            TripleDESCryptoServiceProvider p_CryptProvider = new TripleDESCryptoServiceProvider();
            // キーをデコード
            byte[] p_Key = Convert.FromBase64String(c_FileDesKeyStr);
            // ベクターをデコード
            byte[] p_IV = Convert.FromBase64String(c_FileDesIVStr);

        
            // 暗号化したデータを格納するストリーム
            MemoryStream p_EncStream = new MemoryStream();
            
            // ストリームに対する暗号化オブジェクトストリーム
            CryptoStream p_CryptStream = new CryptoStream(p_EncStream, p_CryptProvider.CreateEncryptor(p_Key, p_IV), CryptoStreamMode.Write);
        
            // 変換オブジェクトストリームに暗号化したいデータを流す
            p_CryptStream.Write(p_Data, 0, p_Data.Length);
            p_CryptStream.Close();

            p_RetBytes = p_EncStream.ToArray();

            // リソース開放
            p_EncStream.Close();
        } 
        catch( Exception ) {
            p_RetBytes = null;
        }

        return p_RetBytes;
    }

    /// <summary>
    /// データファイルを復号化
    /// </summary>
    public static byte[] File_Decrypt(byte[] p_CryptData)
    { 
        byte[] p_RetBytes = null;
        try {
            // 復号化オブジェクト生成
            TripleDESCryptoServiceProvider p_CryptProvider = new TripleDESCryptoServiceProvider();
            // キーをデコード
            byte[] p_Key = Convert.FromBase64String(c_FileDesKeyStr);
            // ベクターをデコード
            byte[] p_IV = Convert.FromBase64String(c_FileDesIVStr);

            // 復号化したデータを格納するストリーム
            MemoryStream p_DecStream = new MemoryStream();

            // ストリームに対する復号化オブジェクトストリーム
            CryptoStream p_CryptStream = new CryptoStream(p_DecStream, p_CryptProvider.CreateDecryptor(p_Key, p_IV), CryptoStreamMode.Write);

            // 変換オブジェクトストリームに復号化したいデータを流す
            p_CryptStream.Write(p_CryptData, 0, p_CryptData.Length);
            p_CryptStream.Close();

            p_RetBytes = p_DecStream.ToArray();
            
            // リソース開放
            p_DecStream.Close();
        } 
        catch( Exception ) {
            p_RetBytes = null;
        }

        return p_RetBytes;
    }



    /// <summary>
    /// 文字列テーブルから文字列を取得。
    /// </summary>
    public static string StringGet(string p_Key)
    {
        if( s_StringTable == null )
        {
            string p_StringTablePath = defSystem.c_StringTablePath_Jp;
            if (Localization.language == "UIString_en")
            { 
                p_StringTablePath = defSystem.c_StringTablePath_En;
            }
            string p_Json = TextLoad (p_StringTablePath); 
            s_StringTable = new JSONObject(p_Json );
        }

        if( s_StringTable != null)
        { 
            string p_StringData = s_StringTable[ p_Key ].str;
            return p_StringData;
        }

        return null;
    }
}
