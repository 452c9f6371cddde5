/*
 * Holds the shared localization data as a ScriptableObject asset loaded from Resources by name: a
 * string table whose items keep one string per language, a default font per language and a default
 * language. Instance loads the asset once and caches it. CurrentLanguage is first read from
 * PlayerPrefs, and its setter notifies every registered Localizer before and after the change and
 * saves the choice. GetString and PutString look a key up through a dictionary cache, falling back
 * to a linear search of StringItems. On a miss they create an item seeded with the key for every
 * language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

[Serializable]
public class LocalizerLenguageItem
{
    [SerializeField] public Font DefaultFont;
}

[Serializable]
public class LocalizerStringItem
{
    [SerializeField] public string Key;
    /// <summary>
    /// Indexed by (int)LocalizerLanguage.Enum, so it needs one entry per language for lookups to
    /// work.
    /// </summary>
    [SerializeField] public List<string> Strings;
    [SerializeField] public List<bool> ExpandedLanguages;
    public bool ShowTranslations;
    
}

[Serializable]
public class LocalizerResource : ScriptableObject
{
    static LocalizerResource instance_;

    public static readonly string LANGUAGE_ENUM = "/Plugins/Localizer/Scripts/LocalizerLanguageEnum.cs";
    public static readonly string DATA_NAME = "Localizer";
    public static readonly string DATA_RESOURCE = "/Plugins/Localizer/Resources";
    /// <summary>
    /// Absolute path under Application.dataPath, while DATA_ASSET gives the same file relative to
    /// the project: "Assets/Plugins/Localizer/Resources/Localizer.asset".
    /// </summary>
    public static string DATA {
        get {
            return String.Format("{0}{1}/{2}.asset", Application.dataPath, DATA_RESOURCE, DATA_NAME);
        }
    }
    public static readonly string DATA_ASSET = "Assets" + DATA_RESOURCE + "/" + DATA_NAME + ".asset";
    public static readonly Array LanguageEnum = Enum.GetValues(typeof(LocalizerLanguage.Enum));
    /// <summary>
    /// 20 with the current enum, which is the length every per-language list is sized to.
    /// </summary>
    public static readonly int NumOfLanguages = LanguageEnum.Length;

    public const int VERSION = 1;
    [SerializeField, HideInInspector] public int Version = VERSION;
    [SerializeField, HideInInspector] public List<LocalizerLenguageItem> Languages = new List<LocalizerLenguageItem>();

    [SerializeField, HideInInspector] public List<LocalizerStringItem> StringItems = new List<LocalizerStringItem>();
    [SerializeField, HideInInspector] public LocalizerLanguage.Enum DefaultLanguage;

    public static LocalizerResource Instance {
        get {
            if (instance_ == null) {
                // Loads "Localizer" from a Resources folder; the assert expects that asset to
                // exist.
                instance_ = Resources.Load(DATA_NAME, typeof(LocalizerResource)) as LocalizerResource;
                Assert.IsTrue(instance_ != null);
                return instance_;
            }
            return instance_;
        }
    }

    bool loadFromPlayerPrefs_ = true;
    LocalizerLanguage.Enum currentLanguage_;
    public LocalizerLanguage.Enum CurrentLanguage {
        get {
            // PlayerPrefs is read only on first access, falling back to DefaultLanguage when no
            // value was saved.
            if (loadFromPlayerPrefs_) {
                loadFromPlayerPrefs_ = false;
                currentLanguage_ = (LocalizerLanguage.Enum)(PlayerPrefs.GetInt("CurrentLanguage", (int)DefaultLanguage));
            }
            return currentLanguage_;
        }
        set {
            // Going through the getter ensures the saved value is loaded before comparing; setting
            // the current language again triggers no callbacks.
            if (CurrentLanguage != value) {
                // Localizers save their state while the old language is still current, and then
                // apply the new one after the value is stored.
                foreach (Localizer localizer in Localizer.Objects) {
                    localizer.OnLanguageChanging();
                }
                currentLanguage_ = value;
                PlayerPrefs.SetInt("CurrentLanguage", (int)currentLanguage_);
                foreach (Localizer localizer in Localizer.Objects) {
                    localizer.OnLanguageChanged();
                }
            }
        }
    }

    Dictionary<string, LocalizerStringItem> stringItemDic_ = new Dictionary<string, LocalizerStringItem>();
    /// <summary>
    /// Drops only cached lookups; StringItems is untouched, and later lookups fill the cache again.
    /// </summary>
    public static void ClearCache() {
        if (instance_ != null)
        {
            instance_.stringItemDic_.Clear();
        }
    }

    public static String GetString(String key, LocalizerLanguage.Enum language) {
        return Instance.GetStringImp(key, language);
    }

    public static String GetString(String key) {
        return Instance.GetStringImp(key, Instance.CurrentLanguage);
    }

    string GetStringImp (string key, LocalizerLanguage.Enum language) {
        LocalizerStringItem item;
        // A dictionary miss throws KeyNotFoundException, which drops into the linear search below.
        try {
            item = stringItemDic_[key];
            return item.Strings[(int)language];
        }
        catch {
            item = StringItems.FirstOrDefault(i => i.Key == key);
            if (item != null) {
                stringItemDic_[key] = item;
                return item.Strings[(int)language];
            } else {
                // The new item holds the key for every language, as returned here.
                List<string> strings = Enumerable.Repeat(key, LocalizerResource.NumOfLanguages).ToList();
                // The new item is not put in the cache; the next lookup finds it by search and
                // caches it then.
                StringItems.Add(new LocalizerStringItem() {
                    Key = key,
                    Strings = strings
                });
                return key;
            }
        }
    }

    public static bool PutString(String key, String value) {
        return Instance.PutStringImp(key, value, Instance.CurrentLanguage);
    }

    /// <summary>
    /// Returns true only when a stored string actually changed or a new item was created.
    /// </summary>
    public bool PutStringImp (string key, string value, LocalizerLanguage.Enum language) {
        LocalizerStringItem item;
        bool changed = false;
        if (stringItemDic_.ContainsKey(key)) {
            item = stringItemDic_[key];
            if (item.Strings[(int)language].CompareTo(value) != 0) {
                item.Strings[(int)language] = String.Copy(value);
                changed = true;
            }
            return changed;
        } else {
            item = StringItems.FirstOrDefault(i => i.Key == key);
            if (item != null) {
                stringItemDic_[key] = item;
                if (item.Strings[(int)language].CompareTo(value) != 0) {
                    item.Strings[(int)language] = String.Copy(value);
                    changed = true;
                }
                return changed;
            } else {
                // Example: PutString("Play", "Spielen") while German (1) is current stores
                // "Spielen" at index 1 and "Play" at the other 19 indexes.
                List<string> strings = Enumerable.Repeat(key, LocalizerResource.NumOfLanguages).ToList();
                strings[(int)language] = String.Copy(value);
                StringItems.Add(new LocalizerStringItem() {
                    Key = key,
                    Strings = strings
                });
                changed = true;
            }
        }
        return changed;
    }
}
