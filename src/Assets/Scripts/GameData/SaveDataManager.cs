/*
 * Keeps one SaveData instance for the game and stores it as AES-encrypted JSON in a file under the
 * persistent data path. At Awake_ it builds default data. If no file exists at the persistent
 * path, it moves an Android file over from the external files directory, or writes out the
 * defaults, and then loads. Save turns the data into JSON, and Encrypt makes a fresh salt and IV
 * for it. The file holds three length-prefixed blocks in order: salt, IV, ciphertext. Load reads
 * them back in that order, and Decrypt rebuilds the same key from the salt.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveDataManager : Singleton<SaveDataManager>
{
    private static readonly string key = "YOUR_SAVE_DATA_KEY";
    /// <summary>
    /// Set only in Awake_, and Load and Save both read it, so neither may run before Awake_.
    /// </summary>
    private static string savePath;

    [SerializeField]
    private SaveData m_SaveData;

    public static SaveData GetSaveData()
    {
        return Singleton<SaveDataManager>.GetInstance().m_SaveData;
    }

    protected override void Awake_()
    {
        // Shared object, so left
        DontDestroyOnLoad();

        savePath = Application.persistentDataPath + "/save.dat";
        m_SaveData = new SaveData();

        // Creating default value data
        m_SaveData.Init();

        if (!File.Exists(savePath))
        {
            // On Android only, this looks for a file in the external files directory. When
            // getExternalFilesDir returns null, path stays null and File.Exists returns false.
            if (Application.platform == RuntimePlatform.Android)
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject file = activity.Call<AndroidJavaObject>("getExternalFilesDir", null))
                    {
                        string path = (file != null) ? file.Call<string>("getAbsolutePath") + "/save.dat" : null;
                        // If the file exists in the old path
                        if (File.Exists(path))
                        {
                            // savePath points at the old file just long enough for Load to read it
                            // into m_SaveData. Restoring it before Save makes the migrated data
                            // land at the new path.
                            string backup = savePath;
                            savePath = path;
                            Load();
                            savePath = backup;
                        }
                    }
                }
            }

            // Writes either the defaults or the migrated data, so the Load below always finds a
            // file.
            Save();
        }

        Load();
    }

    public static void Load()
    {
        byte[] data, salt, iv;
        string json;

        using (FileStream file = new FileStream(savePath, FileMode.Open, FileAccess.Read))
        {
            using (BinaryReader reader = new BinaryReader(file))
            {
                int saltSize = reader.ReadInt32();
                salt = reader.ReadBytes(saltSize);

                int ivSize = reader.ReadInt32();
                iv = reader.ReadBytes(ivSize);

                int dataSize = reader.ReadInt32();
                data = reader.ReadBytes(dataSize);

                Decrypt(data, salt, iv, out json);
            }
        }

        SaveData saveData = JsonUtility.FromJson<SaveData>(json);
        Singleton<SaveDataManager>.GetInstance().m_SaveData.Set(saveData);
    }

    public static void Save()
    {
        byte[] data, salt, iv;
        string json = JsonUtility.ToJson(Singleton<SaveDataManager>.GetInstance().m_SaveData);
        Encrypt(out data, out salt, out iv, json);

        using (FileStream file = new FileStream(savePath, FileMode.Create, FileAccess.Write))
        {
            using (BinaryWriter writer = new BinaryWriter(file))
            {
                // salt
                writer.Write(salt.Length);
                writer.Write(salt);

                // iv
                writer.Write(iv.Length);
                writer.Write(iv);

                // data
                writer.Write(data.Length);
                writer.Write(data);
            }
        }
    }

    private static void Encrypt(out byte[] data, out byte[] salt, out byte[] iv, string json)
    {
        AesManaged aes = CreateAesManaged();
        // A salt size of 16 makes a random 16-byte salt. Sixteen bytes of output give a 128-bit
        // key, which matches KeySize.
        Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, 16, 1000);
        aes.Key = derive.GetBytes(16);
        // Generate initial vector
        aes.GenerateIV();
        iv = aes.IV;
        salt = derive.Salt;

        byte[] jsonBytes = Encoding.UTF8.GetBytes(json);

        using (MemoryStream memory = new MemoryStream())
        {
            using (CryptoStream crypt = new CryptoStream(memory, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                crypt.Write(jsonBytes, 0, jsonBytes.Length);
                // Writes the last PKCS7-padded block before the buffer is copied. With 16-byte
                // blocks, for example, 20 bytes of JSON become 32 bytes of ciphertext.
                crypt.FlushFinalBlock();
                data = memory.ToArray();
            }
        }
    }

    private static void Decrypt(byte[] data, byte[] salt, byte[] iv, out string json)
    {

        AesManaged aes = CreateAesManaged();
        // The same password, the stored salt and the same 1000 iterations rebuild the key from
        // Encrypt.
        Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, salt, 1000);
        aes.Key = derive.GetBytes(16);
        aes.IV = iv;

        using (MemoryStream memory = new MemoryStream(data))
        {
            using (CryptoStream crypt = new CryptoStream(memory, aes.CreateDecryptor(), CryptoStreamMode.Read))
            {
                MemoryStream plain = new MemoryStream();
                crypt.CopyTo(plain);
                json = Encoding.UTF8.GetString(plain.ToArray());
            }
        }
    }

    private static AesManaged CreateAesManaged()
    {
        AesManaged managed = new AesManaged();
        managed.BlockSize = 128;
        managed.KeySize = 128;
        managed.Mode = CipherMode.CBC;
        managed.Padding = PaddingMode.PKCS7;

        return managed;
    }
}
