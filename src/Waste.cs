/*
 * A grabbable waste object that sets itself up when it appears and then reacts to being held,
 * released or vacuumed. Start reads the player count, starts the tooltip coroutine, ties its score
 * to the strike data, and finds one matching garbage per category at the current difficulty. It
 * then builds hidden arrows toward those garbages, grows and orients itself, and raises the static
 * spawn event. Grabbing and releasing show or hide tooltips and arrows, raise static select and
 * release events, and add to a held-time counter. Tooltips are rescaled every frame until the grow
 * animation ends. Vacuums claim the waste through CanBeVaccumed, and leaving the claiming vacuum's
 * trigger clears the claim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

/*
 *  Contient les informations et fonctions particulières aux déchets
 */
[Serializable, RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(Rigidbody))]
public class Waste : RigidbodyGrabbable
{
    public bool AlwaysShowTooltip = false;
    [SerializeField] private WasteData wasteData;
    public WasteData WasteData { get { return wasteData; } set { wasteData = value; } }
    [SerializeField] private WasteGameData wasteGameData;
    public WasteGameData WasteGameData { get { return wasteGameData; } set { wasteGameData = value; } }
    public List<Arrow> arrows;
    public bool ShowArrow = true, ShowArrowAtStart = true;
    [SerializeField] private int nbrPointScore = 20;
    public int ScorePoint { get { return nbrPointScore; } set { nbrPointScore = value; } }
    [SerializeField] private float tempsMaintient = 0;
    public float grabbTime { get { return tempsMaintient; } set { tempsMaintient = value; } }
    /// <summary>
    /// The waste is scaled so that its largest world extent equals this value.
    /// </summary>
    [TooltipAttribute("in meters")] private float desiredSize = 0.42f; // longueur, largeur, hauteur maximum
    [SerializeField] private GameObject tooltip;
    public bool isGrabByLeft;
    [SerializeField, HideInInspector] private bool isAnalyzed;
    public bool IsAnalyzed { get { return isAnalyzed; } set { isAnalyzed = value; } }
    [SerializeField] private MeshCollider wasteCollider;
    public MeshCollider WasteCollider { get { return wasteCollider; } }
    private List<Garbage> goodGarbages;
    public List<Garbage> GoodGarbages { get { return goodGarbages; } }
    private List<TooltipWaste> tooltips;

    // Events
    [HideInInspector] public static event Action<Waste> onWasteDestroyParticlesEvent;
    public void launchDestroyParticles(Waste waste)
    {
        if (onWasteDestroyParticlesEvent != null) onWasteDestroyParticlesEvent(waste);
    }

    [HideInInspector] public static event Action<Waste> onWasteDestroyEvent;
    private void destroyWaste(Waste waste)
    {
        if (onWasteDestroyEvent != null) onWasteDestroyEvent(waste);
    }
    [HideInInspector] public static event Action<Waste> onWasteSpawnEvent;
    private void wasteSpawn(Waste waste)
    {
        if (onWasteSpawnEvent != null) onWasteSpawnEvent(waste);
    }

    /// <summary>
    /// Unlike the static events, this belongs to one instance and fires when progressiveScale
    /// finishes.
    /// </summary>
    [HideInInspector] public event Action onApparitionEnded;
    private void apparitionEndedEvent()
    {
        if (onApparitionEnded != null) onApparitionEnded();
    }

    [HideInInspector] public static event Action onSelectDechetEvent;
    private void selectDechet()
    {
        if (onSelectDechetEvent != null) onSelectDechetEvent();
    }

    [HideInInspector] public static event Action onReleasedDechetEvent;
    private void releasedDechet()
    {
        if (onReleasedDechetEvent != null) onReleasedDechetEvent();
    }

    /// <summary>
    /// Unsubscribing matters because StrikeData.onStrikeChange is static and would otherwise keep
    /// calling into this destroyed waste.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        destroyWaste(this);
        StrikeData.onStrikeChange -= updateWasteValue;
    }
    protected override void catched()
    {
        base.catched();

        selectDechet();

        showTooltips(true);
        isGrabByLeft = catcherHand.isLeftHand(); //true if player grab with left hand


        // Arrows appear on grab once the waste is analyzed, or when they are enabled but were not
        // already shown at spawn.
        if (isAnalyzed || (ShowArrow && !ShowArrowAtStart))
        {
            showArrows(true);
        }
    }
    public override void released()
    {
        base.released();
        releasedDechet();

        if (!AlwaysShowTooltip) { showTooltips(false); }

        // Only the not-at-start case is hidden here, so arrows shown at spawn stay visible after
        // release.
        if (ShowArrow && !ShowArrowAtStart)
        {
            showArrows(false);
        }
    }

    /// <summary>
    /// The score value follows the strike data, so each strike change rewrites the points this
    /// waste is worth.
    /// </summary>
    private void updateWasteValue(StrikeData sd)
    {
        nbrPointScore = sd.CurrentWasteValue;
    }

    private int nbPlayers;
    private float tooltipSizeMultiplier;
    private Coroutine tooltipScaleRoutine;
    protected override void Start()
    {
        base.Start();

        // Both tooltipSizeMultiplier and tooltips must be set before initDecoration, because the
        // coroutine runs synchronously up to its first yield and uses them.
        this.tooltipSizeMultiplier = 1f;
        this.tooltips = new List<TooltipWaste>();
        // The player count is read before initDecoration, which decides from it whether to create
        // a second tooltip.
        this.nbPlayers = GameManager.Instance.CurrentGame.CurrentSettings.nbPlayers;

        initDecoration();

        StrikeData.onStrikeChange += updateWasteValue;
        // This call takes the current value at once instead of waiting for the next strike change.
        updateWasteValue(GameManager.Instance.CurrentGame.PlayerData.StrikeData);

        gameObject.layer=LayerMask.NameToLayer("Waste");

        rb.mass = 0.6f;
        // Waste.Start uses the first MeshCollider on the object or its children, which
        // WasteManager places on the child that has the renderer.
        wasteCollider = GetComponentInChildren<MeshCollider>();
        wasteCollider.convex = true;


        // The good garbages must exist before any arrows are built, since there is one arrow per
        // garbage.
        goodGarbages = findGoodGarbages();
        if (goodGarbages.Count == 0)
        {
            Debug.LogError("No garbage found for waste " + gameObject.name);
        }


        initArrowsTowardGoodGarbages();
        if (ShowArrowAtStart)
        {
            showArrows(true);
        }

        // This runs after wasteCollider is found, because it reads the collider's bounds.
        computeStartTransform();
        wasteSpawn(this);

        if (AlwaysShowTooltip) { showTooltips(true); }
    }

    private void computeStartTransform()
    {
        // The bounds are read before progressiveScale sets the scale to 0.1, since the coroutine
        // changes localScale as soon as it starts.
        Bounds bounds = this.WasteCollider.bounds;
        Vector3 size = bounds.size;
        float maxSize = Mathf.Max(Mathf.Max(size.x, size.y), size.z);
        // For example, a largest extent of 0.84 m with desiredSize 0.42 halves the current local
        // scale.
        Vector3 finalScale = transform.localScale * (this.desiredSize / maxSize);

        StartCoroutine(this.progressiveScale(0.3f, Vector3.one * .1f, finalScale));

        float[] boundsSize = { size.x, size.y, size.z };
        int[] indices = {0, 1, 2};
        // The array is sorted in descending order while indices is sorted along with it, so
        // indices[0] becomes the axis with the largest extent and indices[2] the smallest. For
        // size (0.2, 0.5, 0.1), indices becomes {1, 0, 2}.
        Array.Sort(boundsSize, indices, new ReverseFloatComparer());

        // The rotation turns the thinnest axis to world up, so the waste lies on its flattest
        // side.
        transform.rotation = Quaternion.FromToRotation(intToAxes(indices[2]), Vector3.up);
        // The angle between the longest axis and world right is unsigned, and it is then applied
        // as a turn about up.
        float angle = Vector3.Angle(intToAxes(indices[0]), Vector3.right);
        transform.Rotate(Vector3.up * angle);
    }

    private void initDecoration()
    {
        // The handle is stored so that the apparition-ended handler can stop this endless loop.
        tooltipScaleRoutine = StartCoroutine(initWasteTooltipParticles());
    }

    protected virtual void Update()
    {
        if (IsCatched)
        {
            // Seconds held are added up across grabs and are not reset in this class.
            grabbTime += Time.deltaTime;
        }
       
    }

    private List<Garbage> findGoodGarbages()
    {
        List <Garbage> toReturn = new List<Garbage>();
        List<Garbage> allGarbages = GarbageGameManager.Instance.createdGarbages;

        for (int i = 0; i < this.WasteGameData.WasteCategories.Count; i++)
        {
            for (int k = 0; k < allGarbages.Count; k++)
            {
                // Categories are matched by name, and the garbage must also belong to the current
                // difficulty.
                if (allGarbages[k].GarbageData.Category.name == wasteGameData.WasteCategories[i].name && allGarbages[k].GarbageData.isInDifficulty(GameManager.Instance.CurrentGame.CurrentSettings.difficulty))
                {
                    toReturn.Add(allGarbages[k]);
                    // The break keeps at most one garbage per category, with results in category
                    // order. A category that has no match adds nothing.
                    break;
                }
            }
        }
        return toReturn;
    }

    private void initArrowsTowardGoodGarbages()
    {
        arrows = new List<Arrow>();

        for (int i = 0; i < goodGarbages.Count; i++)
        {
            // Each arrow starts from its own child object placed at the collider's center, so the
            // origin moves with the waste.
            GameObject arrowObject = new GameObject(this.name + " ArrowOrigin");
            arrowObject.transform.SetParent(transform);
            arrowObject.transform.position = wasteCollider.bounds.center;

            WasteCategory category = goodGarbages[i].GarbageData.Category;
            string arrowObjectName = "Arrow_" + category.name;
            // The category color is made fully opaque and clamped between dark grey and white.
            Color lineColor = Extensions.clamp(category.getColor().setAlpha(1), new Color(0.24f, 0.24f, 0.24f), Color.white);
            Arrow newArrow = ArrowManager.Instance.generateArrow(lineColor, arrowObject.transform, goodGarbages[i].transform, arrowObjectName, Arrow.CurveProfile.Parabolic);
            newArrow.targetOffset = Vector3.up * 0.6f;
            // Every arrow starts hidden, and showArrows activates it.
            newArrow.gameObject.SetActive(false);

            arrows.Add(newArrow);
        }
    }

    private void showTooltips(bool state)
    {
        // With a single player this does nothing, so the one tooltip created active stays visible
        // all the time.
        if (nbPlayers != 1)
        {
            foreach (TooltipWaste t in tooltips)
            {
                t.gameObject.SetActive(state);
            }
        }
    }

    public IEnumerator initWasteTooltipParticles()
    {
        // A local handler stops the per-frame loop once the waste has finished growing and does
        // one last rescale.
        void tooltipScaleAtRuntime()
        {
            this.StopCoroutine(tooltipScaleRoutine);
            updateTooltipsScale();
        }
        this.onApparitionEnded += tooltipScaleAtRuntime;

        TooltipWaste tooltipTypeFst = instantiateTooltip("TooltipTable");
        if (nbPlayers != 1)
        {
            TooltipWaste snd = instantiateTooltip("Tooltip 2");
            // The second tooltip is turned 180 degrees around up to face the opposite side.
            snd.offsetRotation = Vector3.up * 180;

            yield return null; // This should NEVER be removed!
            
            // Both tooltips are created active and are hidden only after that one frame.
            if (!AlwaysShowTooltip) { showTooltips(false); }
        }

        // The rescale runs every frame because the waste's scale changes during the grow
        // animation.
        while (true)
        {
            updateTooltipsScale();
            yield return null;
        }
    }

    private TooltipWaste instantiateTooltip(string name)
    {
        TooltipWaste tooltipInstance = GameObject.Instantiate<TooltipWaste>(WasteGameManager.Instance.TooltipPrefab, this.gameObject.transform);
        // The local-to-world scale ratio cancels the parent's scale. For example, a local scale of
        // 1 under a waste scaled to 0.5 gives a lossy scale of 0.5, so the multiplier is 2.
        tooltipInstance.ScaleMultiplier = tooltipInstance.transform.localScale.x / tooltipInstance.transform.lossyScale.x * tooltipSizeMultiplier;
        tooltipInstance.gameObject.SetActive(true);
        tooltipInstance.name = name;
        tooltips.Add(tooltipInstance);

        return tooltipInstance;
    }
    /*
     *  Affiche toutes les flèches du waste.
     */

    public void showArrows(bool show)
    {
        for (int i = 0; i < arrows.Count; i++)
        {
            arrows[i].gameObject.SetActive(show);
            // The arrow component is switched on if needed but is never switched off here; hiding
            // relies on SetActive.
            if (!arrows[i].enabled)
            {
                arrows[i].enabled = true;
            }
        }
    }

    private IEnumerator progressiveScale(float speed, Vector3 startScale, Vector3 finalScale)
    {
        float actualTime = 0;
        Vector3 velocity = Vector3.zero;

        transform.localScale = startScale;

        // actualTime counts seconds, so the growth lasts about one second no matter what smooth
        // time is used.
        while (actualTime < 1)
        {
            actualTime += Time.deltaTime;
            transform.localScale = Vector3.SmoothDamp(transform.localScale, finalScale, ref velocity, speed);
            yield return null;
        }

        // The final scale is set exactly at the end, because SmoothDamp may still be short of the
        // target after one second.
        transform.localScale = finalScale;

        apparitionEndedEvent();
    }
    /// <summary>
    /// Reversing the comparison sorts the values from largest to smallest.
    /// </summary>
    public class ReverseFloatComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            float xCasting = (float)x;
            float yCasting = (float)y;

            return yCasting.CompareTo(xCasting);
        }
    }

    /// <summary>
    /// Maps the sorted axis index to the transform's current local axis. Any index other than 0, 1
    /// or 2 gives a zero vector.
    /// </summary>
    private Vector3 intToAxes(int i)
    {
        switch (i)
        {
            case 0:
                return transform.right;
            case 1:
                return transform.up;
            case 2:
                return transform.forward;
            default:
                return Vector3.zero;
        }
    }

    private Vacuum currentVacuum;
    /// <summary>
    /// The first vacuum to ask claims the waste; others get false until the waste leaves that
    /// vacuum's trigger.
    /// </summary>
    public bool CanBeVaccumed(Vacuum vacuum)
    {
        if (currentVacuum == null || currentVacuum == vacuum)
        {
            currentVacuum = vacuum;
            return true;
        }
        return false;
    }

    private void updateTooltipsScale()
    {
        foreach (TooltipWaste t in tooltips)
        {
            t.ScaleMultiplier = t.transform.localScale.x / t.transform.lossyScale.x * tooltipSizeMultiplier;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Only leaving the claiming vacuum clears the claim.
        if (other.GetComponent<Vacuum>() == currentVacuum)
        {
            currentVacuum = null;
        }
    }
}
