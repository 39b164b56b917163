/*
 * Spawns one garbage bin per entry of the game configuration's garbage data and places the bins on
 * a spot set picked by player count. It later moves them either to the slots their data assigns
 * for a difficulty or to random distinct slots. Both moves run as coroutines: warn, wait for the
 * disappear animation, reposition, then trigger Appear. Each bin's visibility, id and spot index
 * are sent to the game room after each change and whenever the connection comes back. Start and
 * OnDestroy add and remove the same five event handlers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class GarbageGameManager : AutoCleanupSingleton<GarbageGameManager>
{
	/// <summary>
	/// Raised after createGarbages has built every bin.
	/// </summary>
	public static Action OnGarbagesInstanciated;

	private int nbPlayers;
	public Garbage garbagePrefab;

	public Transform[] spots1P;
	public Transform[] spots2P;
	public Transform[] spots3P;
	public Transform[] spots4P;

	public List<Garbage> createdGarbages = new List<Garbage>();

	bool areGarbagesShown = false;

	void Start()
	{
		PanelConfiguration.onPlay += createGarbages;
		GameManager.onStartGame += changeGarbageByDifficultyFromGameData;
		NetworkManager.onRandomGarbages += HandleRandomGarbagesPlaces;
		GameRoomManager.OnRandomizeGarbages += HandleRandomGarbagesPlaces;
		GameRoomManager.OnConnectionStateChange += HandleConnectionChange;
	}

	void OnDestroy()
	{
		PanelConfiguration.onPlay -= createGarbages;
		GameManager.onStartGame -= changeGarbageByDifficultyFromGameData;
		NetworkManager.onRandomGarbages -= HandleRandomGarbagesPlaces;
		GameRoomManager.OnRandomizeGarbages -= HandleRandomGarbagesPlaces;
		GameRoomManager.OnConnectionStateChange -= HandleConnectionChange;
	}

	/// <summary>
	/// Also refreshes nbPlayers from the current game's settings; player counts other than 1 to 4
	/// fall back to the one-player spots.
	/// </summary>
	Transform[] garbagePlaces()
	{
		nbPlayers = GameManager.Instance.CurrentGame.CurrentSettings.nbPlayers;
		switch (nbPlayers)
		{
			case 1:
				return spots1P;
			case 2:
				return spots2P;
			case 3:
				return spots3P;
			case 4:
				return spots4P;
			default:
				return spots1P;

		}
	}

	List<GarbageData> prepareGarbages()
	{
		List<GarbageData> garbageDatas = new List<GarbageData>();

		// With no configuration file the list is empty and createGarbages builds no bins.
		if (GameConfigFileSingleton.Instance.fileExist())
		{
			JSONObject list = GameConfigFileSingleton.Instance.GarbagesData;
            for (int i = 0; i < list.Count; i++)
            {
                garbageDatas.Add(initGarbageData(list[i]));
            }
        }
        return garbageDatas;
    }

    GarbageData initGarbageData(JSONObject garbageData)
    {
        string _Id = garbageData.GetField("_id").str;
        // Index 0 is easy, 1 medium, 2 hard; the JSON numbers are truncated to int.
        int[] difficulties = new int[3];
        difficulties[0] = (int)garbageData.GetField("difficulties").GetField("easy").n;
        difficulties[1] = (int)garbageData.GetField("difficulties").GetField("medium").n;
        difficulties[2] = (int)garbageData.GetField("difficulties").GetField("hard").n;
        WasteCategory wasteCategory = new WasteCategory(garbageData.GetField("name").str, garbageData.GetField("color").str);
        string affichettePath = PathHelper.GetPath(GarbageManager.FOLDER_AFFICHETTE) + "/" + garbageData.GetField("picture").str;

        return new GarbageData(GameDifficulty.jsonToDifficulty(garbageData.GetField("difficulties")), garbageData.GetField("id").str, difficulties, wasteCategory, affichettePath);

    }

    void createGarbages(GameSettings gameSettings)
	{
		// Bins from a previous play are destroyed before the new ones are made.
		if (createdGarbages.Count > 0){
			destroyCreatedGarbages();
		}
		createdGarbages.Clear();

		List<GarbageData> garbageDatas = prepareGarbages();

		for (int i = 0; i < garbageDatas.Count; i++)
		{
			Garbage garbage = Instantiate(garbagePrefab);
			garbage.transform.parent = this.transform; //rattacher à GarbageManager
			garbage.name = "Garbage" + (i + 1);
			garbage.tag = "Garbage";

			//Create an empty gameobject to set position
			GameObject tmp = new GameObject("Positionner" + (i + 1));
			tmp.transform.parent = this.gameObject.transform;
			tmp.transform.position = Vector3.zero;
			tmp.transform.rotation = Quaternion.identity;

			// This replaces the parent set just above, so each bin ends under its own positioner
			// at the world origin, itself under this manager.
			garbage.transform.SetParent(tmp.transform);
			garbage.init(garbageDatas[i]);
			// Bin i takes spot i, so the spot array for the player count needs at least as many
			// entries as there are garbage data, or the index is out of range; i is passed as the
			// position index.
			garbage.changePosition(garbagePlaces()[i],i);
			createdGarbages.Add(garbage);
		}
		OnGarbagesInstanciated?.Invoke();
	}

	void destroyCreatedGarbages()
	{
		for (int i = createdGarbages.Count - 1; i >= 0 ; i--)
		{
			Destroy(createdGarbages[i].gameObject);
			createdGarbages.RemoveAt(i);
		}
	}

	/// <summary>
	/// On connection the room gets the full state of every bin.
	/// </summary>
	void HandleConnectionChange(bool isConnected)
	{
		if (isConnected)
		{	
			sendGarbageStates();
        }
	}

    public void HandleRandomGarbagesPlaces()
    {
		Debug.Log("La c bon");
		// A copy, because the random placement removes spots from it as they are taken.
		List<Transform> tmpPlaces = garbagePlaces().ToList();

        // Cancels a hide/show sequence already under way, including one started by
        // changeGarbageByDifficulty, so two sequences never interleave.
        StopAllCoroutines();
        StartCoroutine(HandleRandGarbPlaces(tmpPlaces));
	}

    IEnumerator HandleRandGarbPlaces(List<Transform> tmpPlaces)
    {
        // UIManager показать текст о смене мест
        ModeUIManager.Instance.TransitionChangementPoubelles();

        // Спрятать
        yield return StartCoroutine(HideGarbages(true));


        //Random pose de l'affichette
        ChangeRandomlyGarbagePositions(tmpPlaces);
        // после кооритины сделать обратно видимым и отправить сообщение о сменившихся позициях всем игрокам.
        ShowGarbages(true);

    }

    /// <summary>
    /// With warnPlayer the bins get the RandomizeWarning trigger, otherwise Disappear. The loop
    /// then polls once per frame until every bin's animator, layer 0, is in the
    /// Disparition_Anim_Garbage state, and it always yields at least one frame, even with no bins.
    /// </summary>
    IEnumerator HideGarbages(bool warnPlayer)
    {
        if (warnPlayer)
		{
			warnAndHide();
		}
		else {
			ShowGarbages(false);
		}
        bool allFinished = false;
        while (!allFinished)
        {
            allFinished = true;
            foreach (Garbage garbage in createdGarbages)
            {
                if (!garbage.ApparitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("Disparition_Anim_Garbage"))
                {
                    allFinished = false;
                    break;
                }
            }
            yield return null;
        }
		
        // Прячем сразу после проигрывания анимации warn, после этого двигаем поинты для спавна и показываем мусорки снова
        yield return new WaitForSeconds(.5f);
    }
	
	void warnAndHide()
    {
		// play warning animations for everyone
		foreach (Garbage garbage in createdGarbages)
		{
			garbage.ApparitionAnimator.SetTrigger("RandomizeWarning");
		}
	}

    /*
    * Change the current spot where the garbage is
    */
    void ChangeRandomlyGarbagePositions( List<Transform> tmpPlaces)
    {
        // Only bins whose data belongs to the current game's difficulty move; each draws a random
        // remaining spot, which is then removed so no two bins share one. The index sent is the
        // spot's place in the full array, not in the shrinking list: with spots [A, B, C], taking
        // B gives 1, and a later draw of C from [A, C] at list index 1 still gives 2.
        for (int i = 0; i < createdGarbages.Count; i++)
        {
            if ((GameManager.Instance.CurrentGame != null && createdGarbages[i].GarbageData.isInDifficulty(GameManager.Instance.CurrentGame.CurrentSettings.difficulty)))
			{
                var randomIndex = UnityEngine.Random.Range(0, tmpPlaces.Count);
                createdGarbages[i].changePosition(tmpPlaces[randomIndex],garbagePlaces().ToList().IndexOf(tmpPlaces[randomIndex]));
				sendGarbageStates(createdGarbages[i]);
                // IMPORTANT: enleve la position du tableau des positions disponibles,
                tmpPlaces.RemoveAt(randomIndex);
			}
        }
    }

	void ShowGarbages(bool show)
	{
		// Records the requested state at once, before the animations have played.
		areGarbagesShown = show;
		foreach (Garbage garbage in createdGarbages)
		{
			if(show)
			{
				garbage.ApparitionAnimator.SetTrigger("Appear");	
			}
			else
			{
				garbage.ApparitionAnimator.SetTrigger("Disappear");	
			}
		}
		sendGarbageStates();
	}

	void sendGarbageStates()
	{
		sendGarbageStates(createdGarbages);
	}

	void sendGarbageStates(Garbage garbage)
	{
		sendGarbageStates(new List<Garbage>() {garbage});
	}

	void sendGarbageStates(List<Garbage> garbages)
	{
		List<GarbageState> states = new List<GarbageState>();
		foreach (Garbage garbage in garbages)
		{
			GarbageState state = new GarbageState();
			// A bin counts as visible unless its animator is in the HidenGarbage state, so bins
			// that are mid-animation are reported as visible.
			state.isVisible = !garbage.ApparitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("HidenGarbage");
			state.garbageID = garbage.GarbageData.Id;
			state.positionIndex = garbage.PositionIndex;
			states.Add(state);
		}
		// All states from one call go out together in a single message under the "garbages" key.
		GameRoomManager.NetSend ("garbages", states);
	}

    public void changeGarbageByDifficultyFromGameData(GameData gd)
    {
        changeGarbageByDifficulty(gd.CurrentSettings);
    }

	public void changeGarbageByDifficulty(GameSettings gs)
	{
		List<Transform> tmpPlaces = garbagePlaces().ToList();
		StopAllCoroutines();
		StartCoroutine(HandleGarbPlaces(tmpPlaces,gs));
	}

	/// <summary>
	/// Same hide, move and show sequence as the random one, but spots come from each bin's data for
	/// the chosen difficulty.
	/// </summary>
	IEnumerator HandleGarbPlaces(List<Transform> tmpPlaces, GameSettings gs)
	{
		//Diparait
		yield return StartCoroutine(HideGarbages(true));

		ChangeGarbagePositions(tmpPlaces,gs);
		//Réaparait
		ShowGarbages(true);

	}

	/*
	 * Change the current spot where the garbage is
	 */
	void ChangeGarbagePositions(List<Transform> tmpPlaces,GameSettings gs)
	{
		for (int i = 0; i < createdGarbages.Count; i++)
		{
			if ((GameManager.Instance.CurrentGame != null && createdGarbages[i].GarbageData.isInDifficulty(GameManager.Instance.CurrentGame.CurrentSettings.difficulty)))
			{
				// Emplacements are 1-based, so emplacement 3 selects tmpPlaces[2]. The filter
				// reads the current game's difficulty while the slot comes from gs.difficulty, and
				// spots are not removed, so two bins may be given the same one.
				var index = createdGarbages[i].GarbageData.getEmplacementFromDifficulty(gs.difficulty)-1;
				createdGarbages[i].changePosition(tmpPlaces[index],garbagePlaces().ToList().IndexOf(tmpPlaces[index]));
				sendGarbageStates(createdGarbages[i]);
			}
		}
	}
	
	public void DisplayGarbages(bool isDisplayed)
    {
        for (int i = 0; i < createdGarbages.Count; i++)
        {
            if (isDisplayed)
            {
				// Appear goes only to hidden bins so bins already shown do not replay it; hiding
				// sends End to every bin whatever its state.
				if(createdGarbages[i].ApparitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("HidenGarbage"))
					createdGarbages[i].ApparitionAnimator.SetTrigger("Appear");
            }
            else
            {
                createdGarbages[i].ApparitionAnimator.SetTrigger("End");
            }
		}
	}

}
