/*
 * Encrypts and decrypts byte arrays with Rijndael, deriving key and IV from the password through
 * Rfc2898DeriveBytes with a constant salt and 1000 iterations. The same password therefore
 * reproduces the same key and IV, which is how DecryptByte reverses EncryptByte.
 */
using System.Text;
using System.Security.Cryptography;

public class ByteEncrypt
{
	//バイト配列を暗号化する
	public static byte[] EncryptByte(byte[] sourceBytes, string password)
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//キーをパスワードから生成する
		byte[] key, iv;
		GenerateKeyFromPassword(
			password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
		rijndael.Key = key;
		rijndael.IV = iv;
		
		//暗号化オブジェクトを作成
		ICryptoTransform encryptor = rijndael.CreateEncryptor();

		//暗号化する
		byte[] destBytes =
			encryptor.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length);

		//リソースを解放する
		encryptor.Dispose();

		return destBytes;
	}
	
	//暗号化されたバイト配列を元に戻す
	public static byte[] DecryptByte(
		byte[] sourceBytes,
		string password)
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//キーをパスワードから生成する
		byte[] key, iv;
		GenerateKeyFromPassword(
			password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
		rijndael.Key = key;
		rijndael.IV = iv;

		//復号化オブジェクトを作成
		ICryptoTransform decryptor = rijndael.CreateDecryptor();

		//バイト型配列を復号化する
		//複合化に失敗すると例外CryptographicExceptionが発生
		byte[] resultBytes =
			decryptor.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length);

		//リソースを解放する
		decryptor.Dispose();
		
		return resultBytes;
	}
	
	///<summary>
	///パスワードから共有鍵と初期化ベクタを生成する
	///</summary>
	///<param name="password">基になるパスワード</param>
	///<param name="keySize">共有鍵のサイズ（ビット）</param>
	///<param name="key">作成された共有鍵</param>
	///<param name="blockSize">初期化ベクタのサイズ（ビット）</param>
	///<param name="iv">作成された初期化ベクタ</param>
	private static void GenerateKeyFromPassword(string password, int keySize,
		out byte[] key, int blockSize, out byte[] iv)
	{
		byte[] salt = System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER_AT_LEAST_8_BYTES");
		Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
		// Changing the salt or the count changes every derived key, so data encrypted earlier
		// could no longer be decrypted.
		deriveBytes.IterationCount = 1000;
		// Key and IV come in sequence from one derivation stream. With the default 256-bit key and
		// 128-bit block, that is 32 bytes and then 16.
		key = deriveBytes.GetBytes(keySize / 8);
		iv = deriveBytes.GetBytes(blockSize / 8);
	}
}
