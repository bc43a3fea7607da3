/*
 * Keeps one shared instance that writes and reads text files, by default encrypting with Rijndael
 * in ECB mode with PKCS7 padding under a fixed key and storing the result as Base64. Save and Load
 * are the entry points. They call EncryptData and DecryptData, which build a fresh cipher object
 * on each call through DataEncryptAlgorithm.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

public class JsonDataStoreProcessor
{
    static private JsonDataStoreProcessor _dataStoreProcessor = null;

    // 참조를 살린 상태로 메모리 상에 상주 시키므로 메모리 상으로는 누수가 나지 않음. 네이티브 쪽에서 GC 에 문제가 일어날 우려 차단.
    private const string DATA_ENCRYPT_KEY = "PLACEHOLDER_DATA_KEY_32_BYTES_00";
    static private RijndaelManaged _encryptAlgorithm;

    static public JsonDataStoreProcessor SharedInstance
    {
        get
        {
            if (_dataStoreProcessor == null)
            {
                _dataStoreProcessor = new JsonDataStoreProcessor();
            }
            return _dataStoreProcessor;
        }
    }

    public RijndaelManaged DataEncryptAlgorithm()
    {
        // Rijndael (AES) 알고리즘을 기본으로 사용하고, 키는 지정해준 값을 사용.
        _encryptAlgorithm = new RijndaelManaged();
        // Setting Key fails unless the UTF-8 bytes number 16, 24 or 32; ECB uses no IV, so the key
        // alone is enough to decrypt.
        _encryptAlgorithm.Key = System.Text.Encoding.UTF8.GetBytes(DATA_ENCRYPT_KEY);
        _encryptAlgorithm.Mode = CipherMode.ECB;
        _encryptAlgorithm.Padding = PaddingMode.PKCS7;

        return _encryptAlgorithm;
    }

    // 파라미터에 전달된 문자열을 암호화 시킴.
    public string EncryptData(string dataToEncrypt)
    {
        byte[] encryptData = System.Text.Encoding.UTF8.GetBytes(dataToEncrypt);
        // Example: a 5-byte string pads to one 16-byte block, which Base64 turns into 24
        // characters.
        byte[] resultData = DataEncryptAlgorithm().CreateEncryptor().TransformFinalBlock(encryptData, 0, encryptData.Length);

        return Convert.ToBase64String(resultData, 0, resultData.Length);
    }

    // 파라미터에 전달된 문자열을 암호화 해제 시킴.
    public string DecryptData(string dataToDecrypt)
    {
        try
        {
            byte[] decryptData = Convert.FromBase64String(dataToDecrypt);
            byte[] resultData = DataEncryptAlgorithm().CreateDecryptor().TransformFinalBlock(decryptData, 0, decryptData.Length);

            return System.Text.Encoding.UTF8.GetString(resultData);
        }
        catch
        {
            // Bad Base64, a wrong key or broken padding all give an empty string, the same result
            // Load returns for an empty file.
            return string.Empty;
        }
    }
    #region === 유저 데이터 처리.

    public bool Save(string jsonData, string path, bool isEncrypt = true)
    {
        // 파일 덮어쓰기 문제 해결.
        if (File.Exists(path))
        {
            // The old file is deleted before writing and outside the try, so a failed write leaves
            // no file and returns false.
            File.Delete(path);
        }
        try
        {
            // 입력된 데이터와 기록 경로가 유효하다면 파일 기록 시도.
            using (var sw = File.CreateText(path))
            {
                if (isEncrypt)
                    sw.Write(EncryptData(jsonData));
                else
                    sw.Write(jsonData);
            }
        }
        catch
        {
            return false;
        }

        return true;
    }

    public string Load(string path, bool isEncrypt = true)
    {
        // 저장된 파일이 없다면 종료.
        if (!File.Exists(path))
            return string.Empty;

        // Open and read errors are not caught here, unlike in Save.
        using (var sw = File.OpenText(path))
        {
            string fileData = sw.ReadToEnd();
            if (string.IsNullOrEmpty(fileData))
                return string.Empty;

            if (isEncrypt == true)
                return DecryptData(fileData);
            else
                return fileData;
        }
    }

    public void DeleteOldVersion(string pathOldVersion)
    {
        if (File.Exists(pathOldVersion) == true)
            File.Delete(pathOldVersion);
    }
    #endregion
}
