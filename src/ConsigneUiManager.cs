/*
 * Displays the loaded instructions: the configuration name, the number of wastes and one coloured
 * image per garbage bin, all read from GameConfigFileSingleton. The UI is always rebuilt from
 * scratch, clearing first and then constructing. This happens in Awake and again whenever the game
 * config changes or posters finish downloading.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class ConsigneUiManager : AutoCleanupSingleton<ConsigneUiManager>
{
    public TMP_Text nomConsigne;
    public TMP_Text nombreDechetConsigne;
    public GameObject parentGroupPoubelle;
    public GameObject garbageToInstantiate;


    private void Awake() {
        GameConfigFileSingleton.onGameConfigChanged += resetUI;
        GarbageManager.onDownloadedAffichette += resetUI;
        resetUI();
    }

    void OnDestroy()
    {
        GameConfigFileSingleton.onGameConfigChanged -= resetUI;
        GarbageManager.onDownloadedAffichette -= resetUI;
    }

    public void resetUI()
    {   
        clean();
        constructUI();

    }

    private void clean()
    {
        Transform group = parentGroupPoubelle.transform;
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every index stays valid.
        for(int i=0;i<group.childCount;i++) Destroy(group.GetChild(i).gameObject);
        nomConsigne.text = "";
        nombreDechetConsigne.text = "";    
    }

    private void constructUI()
    {   
        // Without a config file, or with a missing or null JSON config, only a placeholder message
        // is shown.
        if(GameConfigFileSingleton.Instance.fileExist() && GameConfigFileSingleton.Instance.GameConfigData && !GameConfigFileSingleton.Instance.GameConfigData.IsNull){
            nomConsigne.text = GameConfigFileSingleton.Instance.GameConfigData.GetField("name").str;
            nombreDechetConsigne.text = GameConfigFileSingleton.Instance.WastesData.Count.ToString();
            JSONObject Garbages = GameConfigFileSingleton.Instance.GarbagesData;
            for (int i = 0; i < Garbages.Count; i++)
            {
                GameObject obj = Instantiate(garbageToInstantiate,parentGroupPoubelle.transform);
                Image img =  obj.GetComponent<Image>();
                // Bin colours are stored as comma-separated RGBA strings such as "1,0.5,0,1" and
                // parsed by HelperDebug.getColor.
                img.color = HelperDebug.getColor(Garbages[i].GetField("color").str,',');
            }
        }
        else    nomConsigne.text = "Pas de consignes chargée !";

    }




    /// <summary>
    /// Returns the URL of the last entry whose name matches exactly, or an empty string if none
    /// match.
    /// </summary>
    private string getUrlAffichetteFromId(string name_affichette){
        JSONObject AffichetteDownload = GameConfigFileSingleton.Instance.AffichetteDownloadData;
        string url = "";
        for (int u = 0; u < AffichetteDownload.Count; u++)
        {
            //S'Il y a une concordance de nom
            if(AffichetteDownload[u].GetField("name").str==name_affichette){
               url =  AffichetteDownload[u].GetField("url").str;
            }
        }
        return url;
    }
}
