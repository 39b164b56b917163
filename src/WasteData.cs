/*
 * Holds a waste's database id, waste id, name and description. The constructor that takes a
 * localized name object translates the name at once into the current language. translateName can
 * be called again to switch language, and it keeps the previous name when the language key is
 * missing.
 */
using UnityEngine;
using System;
using LucidSightTools;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

[Serializable]
public class WasteData
{
    [SerializeField] private string mongoDBWasteID = "";
    public string MongoDBWasteID { get { return mongoDBWasteID; } }
    [SerializeField] private string wasteId = "";
    public string WasteID { get { return wasteId; } }
    [SerializeField] private string name = "";
    public string Name { get { return name; } }
    [SerializeField] private string description = "";
    public string Description { get { return description; } }

    private JSONObject name_i18n = null;
    
    public WasteData(string mongoDBWasteID,string wasteId, string name, string description)
    {
        this.mongoDBWasteID = mongoDBWasteID;
        this.description = description;
        this.name = name;
        this.wasteId = wasteId;
    }

    public WasteData(string mongoDBWasteID, string wasteId, JSONObject name_i18n, string description)
    {
        this.mongoDBWasteID = mongoDBWasteID;
        this.description = description;
        this.name_i18n = name_i18n;
        this.wasteId = wasteId;

        this.translateName(i18nManager.Instance.CurrentLang);
    }

    public string translateName(string lang)
    {
        // Without a localized object, the name from the plain-string constructor is returned
        // unchanged.
        if (name_i18n==null || name_i18n.IsNull) { return this.name; };

        JSONObject nameTranslate = name_i18n.GetField(lang);
        if(nameTranslate != null) { this.name = nameTranslate.str; }
        
        return this.name;
    }

    public string toString()
    {
        return "Id : " + wasteId + " - nom : " + name + " - Description : " + description;
    }
}
