using co.lujun.lmessage;
using LucidSight.SDK.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnerManager : AutoCleanupSingleton<SpawnerManager>
{
    public float spawnInterval = 1.0f;
    public GameObject objPool;
    [SerializeField] private int maxWastesInGame = 10;
    public GameObject contourRemediation;

    /// <summary>
    /// Liste des spawners
    /// </summary>
    public SpawnersLists[] spawnersByPlayer;
    private List<string> pickWasteKeyList = new List<string>();

    private Queue<string> priorityWastes = new Queue<string>();

    private Coroutine spawnWastesCoroutine;
    private List<int> lastScores = new List<int>();
    [HideInInspector] public List<float> lastGrabTimes = new List<float>();
    private int tryWasteInFile;
    private int firstItemsIndex;
    private int maxWastesCounter;
    private bool isModeArcardeFinished = false;
    private List<Waste> wastesInScene = new List<Waste>();
    [SerializeField] private bool quincunx = true;
    private bool isOnePlayer = false;
    private bool isSpawnerOne = true;

    void Start()
    {
        GameManager.onStartGame += initPickListForGameWithGameData;
        GameManager.onStopGame += cleanAllWastesAndStopSpawnWithGameData;
        NetworkManager.onCleanWastes += cleanAllWastesInScene;
        GameRoomManager.OnDiscardAllWastes += cleanAllWastesInScene;
        Ground.onWasteEnterGroundEvent += addPriority;
        Waste.onWasteSpawnEvent += addToWastesInScene;
        Waste.onWasteDestroyEvent += handleRemoveWasteInScene;
        Mode.onModeIsFinish += endModeArcarde;
        PanelConfiguration.onPlay += initPickListForGame;

        firstItemsIndex = 1;
        maxWastesInGame = 10;
        if (AppManager.Instance.APPLICATION_PLATFORM == PlatformType.Tablette)
        {
            isOnePlayer = true;
            quincunx = false;
        }
    }

    void OnDestroy()
    {
        GameManager.onStartGame -= initPickListForGameWithGameData;
        GameManager.onStopGame -= cleanAllWastesAndStopSpawnWithGameData;
        NetworkManager.onCleanWastes -= cleanAllWastesInScene;
        GameRoomManager.OnDiscardAllWastes -= cleanAllWastesInScene;
        Ground.onWasteEnterGroundEvent -= addPriority;
        Waste.onWasteSpawnEvent -= addToWastesInScene;
        Waste.onWasteDestroyEvent -= handleRemoveWasteInScene;
        Mode.onModeIsFinish -= endModeArcarde;
        PanelConfiguration.onPlay -= initPickListForGame;
        UnsuscribeExceptionSpawn();
    }

    /// <summary>
    /// Méthode d'envoi du game setting pour la partie 
    /// </summary>
    /// <param name="gd"></param>
    public void initPickListForGameWithGameData(GameData gd)
    {
        initPickListForGame(gd.CurrentSettings);
    }

    public void initPickListForGame(GameSettings gs)
    {
        pickWasteKeyList = new List<string>(WasteGameManager.Instance.WastesListDifficulty[(int)gs.difficulty].wastesName);
    }

    public void cleanAllWastesAndStopSpawnWithGameData(GameData gd)
    {
        cleanAllWastesAndStopSpawn();
    }

    /// <summary>
    /// Clean les dechets de la scene & stop coroutine
    /// </summary>
    public void cleanAllWastesAndStopSpawn()
    {
        StopAllCoroutines();
        cleanAllWastesInScene();
    }

    public void cleanAllWastesInScene()
    {
        destroyAllWaste(objPool);
    }

    /// <summary>
    /// On detrsuit tous les dechets dans la scene en parcourant l'enfant de l'objet principal
    /// </summary>
    /// <param name="pool"></param>
    private void destroyAllWaste(GameObject pool)
    {
        for (int i = pool.transform.childCount - 1; i >= 0; i--)
        {
#if UNITY_EDITOR
            Debug.Log("Destroyed : " + pool.transform.GetChild(i).gameObject);
#endif    
            Destroy(pool.transform.GetChild(i).gameObject);
        }
    }
    private void addToWastesInScene(Waste waste)
    {
        wastesInScene.Add(waste);
    }
    private void handleRemoveWasteInScene(Waste waste)
    {
        wastesInScene.Remove(waste);
        lastGrabTimes.Add(waste.grabbTime);
    }
    public void addPriority(Waste waste)
    {
        priorityWastes.Enqueue(waste.WasteData.WasteID);
    }

    public void spawnListWaste(float duree, List<Waste> listWaste, bool withArrow = false, bool withHalo = false)
    {
        StartCoroutine(ApparitionWasteTuto(duree, listWaste, withArrow, withHalo));
    }

    /// <summary>
    /// Coroutine de spawn d'une liste de déchets pour le tutoriel
    /// </summary>
    /// <param name="duree">Délai avant le premier spawn</param>
    /// <param name="listWaste">Déchets à faire apparaître</param>
    /// <returns></returns>
    private IEnumerator ApparitionWasteTuto(float duree, List<Waste> listWaste, bool withArrow = false, bool withHalo = false)
    {
        //Retarde le spawn du déchet
        yield return new WaitForSeconds(duree);

        for (int i = 0; i < listWaste.Count;)
        {
            Spawner spawner = spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersOneTime[i];
            Waste waste = spawner.spawn(listWaste[i]);
            waste.transform.parent = objPool.transform;
            waste.ShowArrow = withArrow;
            waste.ShowArrowAtStart = withArrow;
            if (withHalo && contourRemediation != null)
            {
                addDecoratorSpawnerRemediation(waste, spawner.transform);
            }


            //Sert a retarder pour que la seconde corroutine puisse s'initialiser
            yield return new WaitForSeconds(0.4f);
            i++;
        }
    }

    /// <summary>
    /// Debut du spawn apres un delay
    /// </summary>
    /// <param name="delayBeforeSpawn">temps avant le spawn</param>
    public void startWastesSpawnsAfterSeconds(float delayBeforeSpawn)
    {
        spawnWastesCoroutine = StartCoroutine(startSpawnsDelayed(delayBeforeSpawn));
    }

    /// <summary>
    /// Coroutine de spawn pour le mode arcade
    /// </summary>
    /// <param name="delayBeforeSpawn">Délai avant le premier spawn</param>
    /// <returns></returns>
    private IEnumerator startSpawnsDelayed(float delayBeforeSpawn)
    {
        //Retarde le spawn du dechet
        yield return new WaitForSeconds(delayBeforeSpawn);
        NetworkManagerConfiguration.Instance.handleStartTimer();
        GameManager.Instance.CurrentGame.GameTimer.isTimerLaunch = true;
        spawnWastesCoroutine = StartCoroutine(spawnsLoop());
    }

    /// <summary>
    /// Boucle de spawn des dechets ( boucle infinie )
    /// </summary>
    private IEnumerator spawnsLoop(bool withArrow = false, bool withHalo = false)
    {
        while (true)
        {
            int nbWastesInScene = wastesInScene.Count;
            if (!GameManager.Instance.CurrentGame.isPause() && nbWastesInScene < maxWastesInGame)
            {
                lastScores.Add(GameManager.Instance.CurrentGame.PlayerData.Score);
                if (firstItemsIndex < 4)
                {
                    firstItemsIndex++;
                }
                spawnWaste(withArrow, withHalo);
            }

            yield return new WaitForSeconds(spawnInterval);
        }
    }

    private void endModeArcarde(Mode mode)
    {
        if (mode is ModeArcade)
        {
            isModeArcardeFinished = true;
        }
    }


    #region Démarrage du mode arcade sans latence
    private void exceptionSpawn(Garbage garbage, Waste waste)
    {
        if (isModeArcardeFinished)
        {
            return;
        }

        if (wastesInScene.Count <= 1)
        {
            StopCoroutine(spawnWastesCoroutine);
            // Spawn direct
            spawnWastesCoroutine = StartCoroutine(spawnsLoop());
        }
        else if (firstItemsIndex >= 4)
        {
            return;
        }
        else
        {
            StopCoroutine(spawnWastesCoroutine);
            spawnWastesCoroutine = StartCoroutine(spawnsLoop());
        }
    }

    private void wasteOnFloorExceptionSpawn(Waste waste)
    {
        if (isModeArcardeFinished)
        {
            return;
        }

        if (wastesInScene.Count <= 1)
        {
            StopCoroutine(spawnWastesCoroutine);
            // Spawn direct
            spawnWastesCoroutine = StartCoroutine(spawnsLoop());
        }
        else if (firstItemsIndex >= 4)
        {
            return;
        }
        else
        {
            StopCoroutine(spawnWastesCoroutine);
            spawnWastesCoroutine = StartCoroutine(spawnsLoop());
        }
    }
    #endregion
    private void spawnWaste(bool withArrow = false, bool withHalo = false)
    {
        Spawner spawnerSelected = new Spawner();
        if (quincunx)
        {
            if (spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat.Count > 1)
            {
                spawnerSelected = spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat[isSpawnerOne ? 0 : 1];
                isSpawnerOne = !isSpawnerOne;
            }
            else
            {
                spawnerSelected = spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat[UnityEngine.Random.Range(0, spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat.Count)];
            }
        }
        else
        {
            spawnerSelected = spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat[UnityEngine.Random.Range(0, spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat.Count)];
        }
        Waste waste = spawnerSelected.spawn(getWasteToSpawn());
        waste.transform.parent = objPool.transform;
        waste.ShowArrow = withArrow;
        waste.ShowArrowAtStart = false;
        if (withHalo && contourRemediation != null)
        {
            addDecoratorSpawnerRemediation(waste, spawnerSelected.transform);
        }
    }

    private float nextSpawnInterval()
    {
        var coef = computeDifficultyCoef();
        var value = lastGrabTimes[lastGrabTimes.Count - 1] / coef;

        if (value > 15.0f)
        {
            return 15.0f;
        }
        else if (value < 1.5)
        {
            return 1.5f;
        }

        return value;
    }

    private float computeDifficultyCoef()
    {
        var averageGrabTimes = computeAverageGrabTime() / 10.0f;
        var coef = 1.25f - averageGrabTimes;
        if (1.25f - averageGrabTimes > 1)
        {
            maxWastesCounter++;

            if (maxWastesCounter == 5 && maxWastesInGame < 10)
            {
                maxWastesCounter = 0;
                maxWastesInGame++;
            }
        }

        return coef;
    }

    private float computeAverageGrabTime()
    {
        var count = lastGrabTimes.Count;

        if (count == 2)
        {
            return (lastGrabTimes[count - 2] * 0.4f + lastGrabTimes[count - 1] * 0.6f) * 0.75f;
        }
        else
        {
            return (lastGrabTimes[count - 3] * 0.15f + lastGrabTimes[count - 2] * 0.25f + lastGrabTimes[count - 1] * 0.6f) * 0.75f;
        }
    }

    public void ClearDifficultyData()
    {
        lastScores.Clear();
        lastGrabTimes.Clear();
        maxWastesCounter = 0;
        maxWastesInGame = 10;
        firstItemsIndex = 1;
        Garbage.onGoodWasteEnter -= exceptionSpawn;
        Garbage.onWrongWasteEnter -= exceptionSpawn;
        Ground.onWasteEnterGroundEvent -= wasteOnFloorExceptionSpawn;
        Garbage.onGoodWasteEnter += exceptionSpawn;
        Garbage.onWrongWasteEnter += exceptionSpawn;
        Ground.onWasteEnterGroundEvent += wasteOnFloorExceptionSpawn;
        isModeArcardeFinished = false;
    }
    public void UnsuscribeExceptionSpawn()
    {
        Garbage.onGoodWasteEnter -= exceptionSpawn;
        Garbage.onWrongWasteEnter -= exceptionSpawn;
        Ground.onWasteEnterGroundEvent -= wasteOnFloorExceptionSpawn;
    }
    private Waste getWasteToSpawn()
    {
        // Recupère le dechet dont la balise est "key"
        if (priorityWastes.Count > 0)
        {
            string key = priorityWastes.Dequeue();
            return WasteGameManager.Instance.loadWaste(key);
        }

        return getRandomWasteInPickList();
    }

    public Waste getRandomWasteInPickList()
    {
        if (pickWasteKeyList.Count == 0)
        {
            initPickListForGame(GameManager.Instance.CurrentGame.CurrentSettings);
        }
        // Recupère le dechet aléatoirement entre tous les spawners disponibles
        int key = UnityEngine.Random.Range(0, pickWasteKeyList.Count); // Génère une valeur aléatoire sur le dictionnaire des wastes
        string wasteKey = pickWasteKeyList[key];
        pickWasteKeyList.RemoveAt(key);
        Waste prefab = WasteGameManager.Instance.loadWaste(wasteKey); // Méthode de récupération du prefab dans les fichiers
        if (prefab == null && tryWasteInFile < 10)
        {
            Debug.LogError("Waste name : " + wasteKey + " n'est pas présent dans les adressables.");
            tryWasteInFile++;
            prefab = getRandomWasteInPickList();
        }
        return prefab;
    }

    public void addDecoratorSpawnerRemediation(Waste waste, Transform position)
    {
        Instantiate(contourRemediation, position);
    }

    public void changeConstantTooltip(bool value)
    {

        if (spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersOneTime.Count == 0 && spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat.Count == 0)
        {
            return;
        }

        foreach (Spawner spawner in spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersOneTime)
        {
            spawner.AlwaysShowTooltip = value;
        }
        foreach (Spawner spawner in spawnersByPlayer[isOnePlayer ? 0 : 1].spawnersRepeat)
        {
            spawner.AlwaysShowTooltip = value;
        }

    }

}

[Serializable]
public class SpawnersLists
{
    public List<Spawner> spawnersOneTime = new List<Spawner>();
    public List<Spawner> spawnersRepeat = new List<Spawner>();
}
