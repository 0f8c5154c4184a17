using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
    public enum LoginType
    {
        Wechat,
    }

    public static class Log
    {
        public static void i(string msg)
        {
            Debug.Log("[Ixberex] " + msg);
        }

        public static void e(string msg)
        {
            Debug.LogError("[Ixberex] " + msg);
        }
    }

    /// <summary>One saved instance of T, kept in PlayerPrefs under typeof(T).Name as JSON.</summary>
    public static class DataClassHandler<T> where T : class, new()
    {
        private static T s_Data;

        public static T data
        {
            get
            {
                if (s_Data == null)
                {
                    Load();
                }
                return s_Data;
            }
        }

        /// <summary>(Re)reads the saved data; a fresh T when there is none.</summary>
        public static void Load()
        {
            s_Data = PrefsJson.Load<T>(typeof(T).Name);
        }

        public static void Save()
        {
            PrefsJson.Save(typeof(T).Name, data);
            PlayerPrefs.Save();
        }
    }

    /// <summary>Objects kept in PlayerPrefs as JSON.</summary>
    public static class PrefsJson
    {
        /// <summary>The object saved under key; a fresh T when there is none or it is unreadable.</summary>
        public static T Load<T>(string key) where T : class, new()
        {
            T data = null;
            string json = PlayerPrefs.GetString(key, string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    data = JsonUtility.FromJson<T>(json);
                }
                catch (Exception ex)
                {
                    Log.e("PrefsJson: unreadable " + key + ": " + ex.Message);
                }
            }
            return data ?? new T();
        }

        public static void Save(string key, object data)
        {
            PlayerPrefs.SetString(key, JsonUtility.ToJson(data));
        }
    }

    public static class DeviceID
    {
        private const string KEY = "DeviceID";

        /// <summary>A stable id for this device, made once and kept in PlayerPrefs.</summary>
        public static string Get()
        {
            string id = PlayerPrefs.GetString(KEY, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(KEY, id);
            }
            return id;
        }
    }

    public static class CustomExtensions
    {
        /// <summary>Unix time in seconds, as text.</summary>
        public static string GetTimeStampUniSec()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
        }
    }

    public static class UnityExtensions
    {
        /// <summary>Calls action after delay seconds, run by mono's coroutines.</summary>
        public static void CallWithDelay(this MonoBehaviour mono, Action action, float delay)
        {
            mono.StartCoroutine(DelayCall(action, delay));
        }

        private static IEnumerator DelayCall(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (action != null)
            {
                action();
            }
        }

        public static void ResetTrans(this Transform trans)
        {
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }

        /// <summary>The enum value named by the text (case ignored); default(T) when none is.</summary>
        public static T GetStringEnum<T>(this string text) where T : struct
        {
            T value;
            if (!Enum.TryParse(text, true, out value))
            {
                Log.e("GetStringEnum: no " + typeof(T).Name + " named " + text);
            }
            return value;
        }

        /// <summary>The first toggle of the group that is on, else its first toggle.</summary>
        public static Toggle GetActive(this ToggleGroup group)
        {
            foreach (Toggle toggle in group.ActiveToggles())
            {
                return toggle;
            }
            Toggle[] toggles = group.GetComponentsInChildren<Toggle>();
            return toggles.Length > 0 ? toggles[0] : null;
        }
    }

    /// <summary>Whole amounts of credit (hundredths of a yuan); fractions are rounded.</summary>
    public struct BigInteger
    {
        private readonly long m_Value;

        private BigInteger(long value)
        {
            m_Value = value;
        }

        public static explicit operator BigInteger(int value)
        {
            return new BigInteger(value);
        }

        public static explicit operator BigInteger(float value)
        {
            return new BigInteger((long)Math.Round(value));
        }

        public static explicit operator long(BigInteger value)
        {
            return value.m_Value;
        }

        public override string ToString()
        {
            return m_Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
