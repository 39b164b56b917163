/*
 * Drives one sorting bin in the scene. init takes the bin's GarbageData, tints the lid and halo
 * with the category color and can load a poster texture from disk. When a waste is judged to have
 * entered the bin, goodWasteEntered or wrongWasteEntered reports the action over the network and
 * raises a static event with this bin and the waste; the arcade mode scores from that event. Each
 * method then plays success or error feedback. init must run before any other call, because the
 * other methods use the text, animator, halo and transform that it caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[Serializable]
public class Garbage : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    GarbageData garbageData;
    /// <summary>
    /// Slot index stored by changePosition; it stays -1 until the bin has been placed.
    /// </summary>
    [HideInInspector]
    public int PositionIndex=-1;
    [SerializeField] public MeshRenderer croix;
    public GameObject couvercle;
    public GameObject couverclePos;
    [SerializeField] GameObject _affGO;
    [SerializeField] ParticleSystem cloudParticles;
    [HideInInspector] public Renderer affichette;

    [SerializeField]
    Animator feedbackAnimator;

    [HideInInspector]
    [SerializeField] Vector3 initPosition;
    [HideInInspector]
    [SerializeField] Quaternion initRotation;

    [HideInInspector]
    [SerializeField] Transform _myTransform;

    TMP_Text scoreText;
    Animator scoreAnimator;
    HaloGarbage halo;

    /// <summary>
    /// The event is static, so one subscription hears wrong sorts from every bin; the bin that
    /// raised it comes as the first argument.
    /// </summary>
    [HideInInspector]
    public static event Action<Garbage, Waste> onWrongWasteEnter;
    void wasteEnterBadGarbage(Garbage garbage, Waste waste)
    {

        if (onWrongWasteEnter != null)
        {
            onWrongWasteEnter(garbage, waste);
        }
    }

    [HideInInspector]
    public static event Action<Garbage, Waste> onGoodWasteEnter;
    void wasteEnterGoodGarbage(Garbage garbage, Waste waste)
    {

        if (onGoodWasteEnter != null)
        {
            onGoodWasteEnter(garbage, waste);
        }
    }
    public GarbageData GarbageData { get => garbageData; set => garbageData = value; }
    [field: SerializeField]
    public Animator ApparitionAnimator { get; private set; }

    public void init(GarbageData garbageData)
    {
        this.garbageData = garbageData;
        // Takes the first TMP_Text found under the bin; the Animator on that object drives the
        // score popup.
        scoreText = GetComponentInChildren<TMP_Text>();
        scoreAnimator = scoreText.GetComponent<Animator>();

        croix.enabled = false;

        _myTransform = gameObject.transform;
        // Pose at the moment init runs, before any changePosition call moves the parent.
        initPosition = _myTransform.position;
        initRotation = _myTransform.rotation;
        couvercle.GetComponent<Renderer>().material.color = garbageData.Category.getColor();
        halo = GetComponentInChildren<HaloGarbage>();
        halo.init(garbageData.Category.getColor());

        affichette = _affGO.GetComponent<Renderer>();

        // An empty path means the bin has no poster, so the poster object is hidden and loading is
        // skipped. The lid color and halo are already set up at this point.
        if(garbageData.AffichetteFilePosition == "")
        {
            _affGO.gameObject.SetActive(false);
            return;
        }

        //load image from file
        StartCoroutine(FileHelper.LoadTexture2DAsync("file:///" + garbageData.AffichetteFilePosition, (Texture2D loadedTex) =>
        {
            // Runs when the coroutine completes, so the poster keeps its previous texture until
            // the file has loaded.
            affichette.material.mainTexture = loadedTex;
        }));
    }

    public void changePosition(Transform posTransform,int posIndex)
    {
        PositionIndex = posIndex;
        // Moves the parent rather than the bin itself, so the bin keeps its local offset inside
        // the slot.
        _myTransform.parent.position = posTransform.position;
        _myTransform.parent.rotation = posTransform.rotation;
    }

    public void goodWasteEntered(Waste waste)
    {
        // The action is reported first, then the event is raised so handlers such as arcade
        // scoring still receive a live waste. The waste object is destroyed last.
        GameRoomManager.NetSend("playerSortingAction", generateSortingAction(waste, true));
        wasteEnterGoodGarbage(this, waste);
        playWasteSuccess(waste);
        Destroy(waste.gameObject);
    }

    public void wrongWasteEntered(Waste waste)
    {
        GameRoomManager.NetSend("playerSortingAction", generateSortingAction(waste, false));
        wasteEnterBadGarbage(this, waste);
        playWasteError(waste);
        // The waste's arrows are handed to arrowToGoodGarbage, which re-roots them at this bin.
        arrowToGoodGarbage(waste);
    }

    /// <summary>
    /// Payload for the playerSortingAction message: the waste's ID and name, this bin's category
    /// name and color, and whether the sort was right.
    /// </summary>
    object generateSortingAction(Waste waste, bool isGoodAction)
    {
        return new
        {
            wasteID = waste.WasteData.WasteID,
            wasteName = waste.WasteData.Name,
            cat = garbageData.Category.name,
            color = garbageData.Category.color,
            isRightAction = isGoodAction
        };
    }

    void arrowToGoodGarbage(Waste waste)
    {
        for (int i = 0; i < waste.arrows.Count; i++)
        {
            Arrow current = waste.arrows[i];
            // Each arrow now starts 0.6 units above this bin and is removed after 3 seconds.
            current.origin = transform;
            current.originOffset = Vector3.up*0.6f;
            Destroy(waste.gameObject);
            Destroy(current.gameObject, 3);
        }
        waste.showArrows(true);
    }

    void playWasteSuccess(Waste waste)
    {
        // For example, a waste worth 10 points shows "+10". The popup only animates in arcade
        // mode.
        scoreText.text = "+"+waste.ScorePoint.ToString();
        if (ModeManager.Instance.CurrentMode is ModeArcade)
        {
            scoreAnimator.SetTrigger("inGarbage");
        }
        feedbackAnimator.SetTrigger("valid_sort");
        startCloudParticles(GarbageData.Category.getColor());
        halo.OnWasteSucess();
    }

    void playWasteError(Waste waste)
    {
        scoreText.text = "0";
        if (ModeManager.Instance.CurrentMode is ModeArcade)
        {
            scoreAnimator.SetTrigger("inGarbage");
        }
        feedbackAnimator.SetTrigger("wrong_sort");
        startCloudParticles(waste.WasteGameData.WasteCategories[0].getColor());

        // The cross stays visible for 2 seconds, after which hideCrossAfterTime hides it.
        croix.enabled = true;
        StartCoroutine(hideCrossAfterTime());
    }

    /// <summary>
    /// The poster's current texture is destroyed along with the bin. If init never ran, affichette
    /// is null and nothing is freed.
    /// </summary>
    private void OnDestroy()
    {
        if (affichette == null)
            return;

        Destroy(affichette.material.mainTexture);
    }

    void startCloudParticles(Color couleur)
    {

        cloudParticles.Play();
    }

    IEnumerator hideCrossAfterTime()
    {
        yield return new WaitForSeconds(2);
        croix.enabled = false;
    }
}
