/*
 * Exposes app settings as static properties. Version, Source and Games are plain auto-properties,
 * and the device details come straight from UnityEngine.SystemInfo and Application. The remaining
 * internal properties read and write string entries in a locally stored key/value list, which the
 * static constructor loads from StorageHelper under the config key. GetConfigValue falls back to a
 * per-property default when a key is absent. SetConfigValue updates or appends the entry and saves
 * the entire list, so every setter writes to storage.
 */
using System;
using System.Collections.Generic;
using com.SoltaTra.Service;


namespace com.SoltaTra.Model
{
    public class ConfigHelper
    {
        public static string Version
        {
            get;
            set;
        }

        internal static string MajorVersion{
            get{
                // Returns the second space-separated token of Version, so Version must contain at
                // least one space.
                return ConfigHelper.Version.Split(' ')[1];
            }
        }

        public static string Source
        {
            get;
            set;
        }

        public static List<string> Games{
            get;
            set;
        }

        static ConfigHelper(){
            LitJson.JsonMapper.ToObject<ConfigHelper>((UnityEngine.Resources.Load("Config") as UnityEngine.TextAsset).text);

            LocalConfig = StorageHelper.Read<List<KeyValuePair>>("config");
        }

        /// <summary>
        /// 设备型号
        /// </summary>
        internal static string DeviceModel
        {
            get
            {
                return UnityEngine.SystemInfo.deviceModel;
            }
        }

        /// <summary>
        /// 设备Id
        /// </summary>
        internal static string DeviceId
        {
            get
            {
                return UnityEngine.SystemInfo.deviceUniqueIdentifier;
            }
        }

        /// <summary>
        /// 平台
        /// </summary>
        /// <value>The platform.</value>
        internal static string Platform
        {
            get
            {
                // Appends TV to the RuntimePlatform name; for example, Android becomes AndroidTV.
                return UnityEngine.Application.platform.ToString() + "TV";
            }
        }

        /// <summary>
        /// 累计使用时间
        /// </summary>
        internal static string UsageTime
        {
            get
            {
                // Values are kept as strings that callers parse. The default applies until a value
                // is first set.
                return GetConfigValue("UsageTime", "0");
            }
            set
            {
                SetConfigValue("UsageTime", value);
            }
        }

        /// <summary>
        /// 音量
        /// </summary>
        internal static string Volume
        {
            get
            {
                return GetConfigValue("Volume", "1");
            }
            set
            {
                SetConfigValue("Volume", value);
            }
        }
        /// <summary>
        /// 提示语版本
        /// </summary>
        internal static string TipsVersion
        {
            get
            {
                return GetConfigValue("TipsVersion", "0");
            }
            set
            {
                SetConfigValue("TipsVersion", value);
            }
        }

        /// <summary>
        /// 具体操作记录
        /// </summary>
        internal static string Clicks
        {
            get
            {
                return GetConfigValue("Clicks", string.Empty);
            }
            set
            {
                SetConfigValue("Clicks", value);
            }
        }

        /// <summary>
        /// 第几套音乐
        /// </summary>
        internal static string LocalMusicFlag
        {
            get
            {
                // The stored key is MusicFlag rather than the property name. Changing that key
                // would stop previously saved values from being found.
                return GetConfigValue("MusicFlag", string.Empty);
            }
            set
            {
                SetConfigValue("MusicFlag", value);
            }
        }

        /// <summary>
        /// 音乐相册音乐开关
        /// </summary>
        internal static string FamilyAlbumMusicSwitch
        {
            get
            {
                // Stored under FAMusicSwitch. Like the other switches, it reads as 1 when never
                // set.
                return GetConfigValue("FAMusicSwitch", "1");
            }
            set
            {
                SetConfigValue("FAMusicSwitch", value);
            }
        }

        /// <summary>
        /// 拼图游戏音乐开关
        /// </summary>
        internal static string PuzzleMusicSwitch
        {
            get
            {
                return GetConfigValue("PuzzleMusicSwitch", "1");
            }
            set
            {
                SetConfigValue("PuzzleMusicSwitch", value);
            }
        }
        /// <summary>
        /// 消除方块音乐开关
        /// </summary>
        internal static string WipeOutBlockMusicSwitch
        {
            get
            {
                return GetConfigValue("WOMMusicSwitch", "1");
            }
            set
            {
                SetConfigValue("WOMMusicSwitch", value);
            }
        }

        /// <summary>
        /// 背景音乐开关
        /// </summary>
        internal static string BackgroundMusicSwitch
        {
            get
            {
                return GetConfigValue("BGMusicSwitch", "1");
            }
            set
            {
                SetConfigValue("BGMusicSwitch", value);
            }
        }





        /// <summary>
        /// Filled by the static constructor. Every getter and setter searches it linearly by key,
        /// and the first matching entry wins.
        /// </summary>
        private static List<KeyValuePair> LocalConfig;

        /// <summary>
        /// 获取具体的配置
        /// </summary>
        /// <returns>The config.</returns>
        private static string GetConfigValue(string key, string defaultValue)
        {
            var result = LocalConfig.Find(m => m.Key == key);
            if (result != null)
            {
                return result.Value;
            }


            return defaultValue;

        }

        /// <summary>
        /// 存储具体的设置
        /// </summary>
        private static void SetConfigValue(string key, string value)
        {
            var result = LocalConfig.Find(m => m.Key == key);

            if (result != null)
            {
                result.Value = value;
            }
            else
            {
                LocalConfig.Add(new KeyValuePair(key, value));
            }

            // Saving after every change keeps storage in step with LocalConfig, at the cost of one
            // write per setter call.
            StorageHelper.Save(LocalConfig, "config");
        }




    }
}
