/*
 * Holds translations per language and pushes them into registered TextTranslator components. Awake
 * restores the saved language and fetches the languages file. Texts that register before the file
 * is parsed wait in a pending list and are translated once it is; later ones are translated on
 * registration. Changing language retranslates every registered text, saves the choice in
 * PlayerPrefs and raises OnChangeLang with that language's flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class i18nManager : AutoCleanupSingleton<i18nManager>
{
    public static Action<string, Sprite> OnChangeLang;


    [SerializeField] private string defaultLang = "french";

    [SerializeField] private Sprite[] langFlags;

    Dictionary<string, JSONObject> langsJson = new Dictionary<string, JSONObject>();

    List<TextTranslator> translatableTexts = new List<TextTranslator>();

    /// <summary>
    /// Emptied once its texts have been translated after the languages load.
    /// </summary>
    List<TextTranslator> registrationsBeforeLangsLoaded = new List<TextTranslator>();

    const string FILE_NAME_LANGS = "langs.json";

    [SerializeField]
    private bool overrideServLangs;

    private string currentLang;

    public string CurrentLang
    {
        get => currentLang;

        set
        {
            // Also written to PlayerPrefs under "DefaultLang", which Awake reads back on the next
            // start.
            currentLang = value;

            PlayerPrefs.SetString("DefaultLang", value);
        }
    }

    private bool areLangsLoaded;

    private void Awake()
    {
        CurrentLang = PlayerPrefs.GetString("DefaultLang", defaultLang);

        loadLangs();

        GameRoomManager.OnChangeLang += setLang;
    }

    private void OnDestroy()
    {
        GameRoomManager.OnChangeLang -= setLang;
    }

    private void loadLangs()
    {
        JsonFile file = new JsonFile(FILE_NAME_LANGS);

        StartCoroutine(HttpHelper.GetData(NetworkFileSingleton.Instance.LinkGetLangs, (string langsData) =>
        {
            // A response of 10 characters or fewer counts as empty and the existing local file is
            // used as it is, the same as on a request error.
            if (langsData.Length > 10)
            {
                // A usable download replaces the cached file before it is parsed.
                file.writeFile(langsData);

                deserializeLangs(file);
            }
            else
            {
                deserializeLangs(file);
            }
        },
        (string error) =>
        {
            deserializeLangs(file);
        }));
    }

    private void deserializeLangs(JsonFile file)
    {
        // Without a file or content, areLangsLoaded stays false and registered texts keep waiting.
        if (!file.fileExist || file.jsonContent.IsNull)
            return;

        foreach (string langs in file.jsonContent.keys)
        {
            JSONObject jsonValues = file.jsonContent.GetField(langs);

            // Each top-level key is a language name that maps to an object of id-to-text pairs.
            langsJson.Add(langs, jsonValues);
        }

        areLangsLoaded = true;

        // Only texts that registered early are translated here; later ones were translated when
        // they registered.
        setLang(CurrentLang, registrationsBeforeLangsLoaded);

        registrationsBeforeLangsLoaded.Clear();

        // Raised even when CurrentLang has no entry, so listeners such as LangSelector still
        // refresh the flag.
        OnChangeLang?.Invoke(CurrentLang, getCurrentFlag());
    }

    public void registerTranslatableText(TextTranslator text)
    {
        translatableTexts.Add(text);

        if (areLangsLoaded)
        {
            translate(text);
        }
        else
        {
            registrationsBeforeLangsLoaded.Add(text);
        }
    }

    public void setLang(string lang)
    {
        setLang(lang, translatableTexts);
    }

    private void setLang(string lang, List<TextTranslator> texts)
    {
        // The language is stored and saved even when it is unknown; in that case nothing is
        // retranslated and an error is logged.
        CurrentLang = lang;

        if (langsJson.TryGetValue(lang, out JSONObject jsonObjects))
        {
            foreach (TextTranslator t in texts)
            {
                translate(t);
            }

            OnChangeLang?.Invoke(lang, getFlag(lang));
        }
        else
        {
            Debug.LogError($"No lang file found for {lang} in langs.json");
        }
    }

    private void translate(TextTranslator text)
    {
        string translation = getTranslation(text.ID);

        text.translate(translation);
    }

    public string getTranslation(string textID)
    {
        if (langsJson.TryGetValue(CurrentLang, out JSONObject jsonObjects))
        {
            JSONObject translation = jsonObjects.GetField(textID);
            if (translation != null)
                return translation.str;
        }

        // A missing language or id yields an empty string, which blanks the label.
        return "";
    }

    public Sprite getCurrentFlag()
    {
        return getFlag(CurrentLang);
    }

    public Sprite getFlag(string lang)
    {
        foreach (Sprite flag in langFlags)
        {
            // Flags are matched by sprite name, e.g. "french" needs a sprite named flag_french;
            // with no match the result is null.
            if (flag.name.Equals($"flag_{lang}"))
            {
                return flag;
            }
        }

        return null;
    } 
}
