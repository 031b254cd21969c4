/*
 * Saves objects as JSON encrypted with XXTEA under Key, in the persistent data folder. Files are
 * named by the MD5 of the logical name. Read and Save need the same Key.
 */
using System.IO;
using LitJson;
using UnityEngine;

public class StorageHelper
{
	public static string Key;
	
	/// <summary>
	/// A missing, empty or unreadable file gives new T() for reference types. A file that fails to
	/// decrypt or parse is deleted, so the next read starts fresh.
	/// </summary>
	public static T Read<T>(string fileName) where T : new()
	{
		string hashedName = Md5Hash.GetMd5Hash(fileName);
		string dataText = string.Empty;
		if (File.Exists(CHPath.PersistentDataFilePath + hashedName))
		{
			dataText = File.ReadAllText(CHPath.PersistentDataFilePath + hashedName);
		}
		
		if (!string.IsNullOrEmpty(dataText))
		{
			try
			{
	            return JsonMapper.ToObject<T>(XXTEA.NetDecrypt(dataText, Key));
			}
			catch
			{
				SDKEvents.ErrorHandle(-1, "对象转换出错，执行清理操作！");
				Delete(fileName);
				// For value types default(T) is not null and is returned; for reference types a
				// new instance is returned.
				T data = default(T);
                if (data != null)
                {
                    data = default(T);
                    return data;
                }
                else
                {
                    return new T();
                }
				
			}
        }
        else
        {
			T data = default(T);
			if (data != null)
			{
				data = default(T);
                return data;
			}
			else
			{
				return new T();
			}
        }
	}

	public static void Save(object obj, string fileName)
	{
		fileName = Md5Hash.GetMd5Hash(fileName);
		string encryptString = XXTEA.NetEncrypt(LitJson.JsonMapper.ToJson(obj), Key);
		File.WriteAllText(CHPath.PersistentDataFilePath + fileName, encryptString);
	}

	public static void Delete(string fileName)
	{
		fileName = Md5Hash.GetMd5Hash(fileName);
		File.Delete(CHPath.PersistentDataFilePath + fileName);
	}
}
