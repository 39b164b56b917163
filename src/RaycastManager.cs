using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager qui fait les raycast pour attraper les objets physique entre les mains physique et le monde
/// </summary>
public class RaycastManager : AutoCleanupSingleton<RaycastManager>
{
    /// <summary>
    /// Reference vers la camera
    /// </summary>
    public Camera cam;

    /// <summary>
    /// Raycast qui peuvent toucher les "Waste"
    /// </summary>
    public LayerMask layerMap;

    /// <summary>
    /// Raycast qui peuvent toucher le "Ground"
    /// </summary>
    public LayerMask layerGround;

    /// <summary>
    /// Liste des "IHands" a eux s'il sont actives en focntion de leur "FingerID"
    /// </summary>
    private Dictionary<int, TactileHand> hands;

    private bool gameIsRunning = true;
    [SerializeField] private float handDistFromCam = 1.0f;
    [SerializeField] private GameObject trailBehavior;
    [SerializeField] private float radius = 0.5f;

    private System.Action<GameData> stopGameHandler;
    private System.Action<GameData> pauseGameHandler;

    void Start()
    {
        hands = new Dictionary<int, TactileHand>();

        stopGameHandler = (GameData _) => { clearHands(); };
        pauseGameHandler = (GameData gameData) => { onPause(gameData.isPause()); };

        GameManager.onStopGame += stopGameHandler;
        NetworkManager.onCleanWastes += clearHands;
        GameRoomManager.OnDiscardAllWastes += clearHands;
        GameManager.onPauseGame += pauseGameHandler;
        PanelConfiguration.onPlay += onPlay;

        if (cam == null)
        {
            cam = Camera.main;
        }
        trailBehavior.SetActive(false);
    }

    void OnDestroy()
    {
        GameManager.onStopGame -= stopGameHandler;
        NetworkManager.onCleanWastes -= clearHands;
        GameRoomManager.OnDiscardAllWastes -= clearHands;
        GameManager.onPauseGame -= pauseGameHandler;
        PanelConfiguration.onPlay -= onPlay;
    }

    /// <summary>
    /// Essaie de prendre un dechet
    /// </summary>
    /// <param name="ray">touche du doit</param>
    /// <param name="hit">resultat du raycast</param>
    private void tryGetWasteRaycasted(Ray ray, out RaycastHit hit)
    {
        // A sphere cast of the configured radius from the camera forgives imprecise clicks; touch
        // uses a fixed 0.2 radius instead.
        if (Physics.SphereCast(cam.transform.position, radius, ray.direction, out hit, 100f, layerMap))
        {
            // Mouse input always uses finger id 10 as its hand key.
            HandleTouch(10, hit, TouchPhase.Began);
            // The trail sits at a fixed distance from the camera along the ray to the hit point,
            // not at the hit point.
            trailBehavior.transform.position = cam.transform.position + (hit.point - cam.transform.position).normalized * handDistFromCam;
            trailBehavior.SetActive(true);
        }
    }

    /// <summary>
    /// Methode qui sert a detecte le click ou le toucher un ecran sur un point en 3d. Et laisse ensuite le HandleTouch faire le reste du travail pour definir l'etat du dechet.
    /// 
    /// </summary>
    void Update()
    {
        if (gameIsRunning)
        {
            // The mouse path runs only when there are no touches, so a touch screen never also
            // produces a mouse hand.
            if (Input.touchCount == 0)
            {
                RaycastHit hit;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                if (Input.GetMouseButtonDown(0))
                {
                    tryGetWasteRaycasted(ray, out hit);
                }
                else if (Input.GetMouseButton(0))
                {
                    // While held, the hand follows the ground layer; with no hand yet, each held
                    // frame retries a grab, so dragging onto a waste picks it up.
                    if (hands.TryGetValue(10, out TactileHand hand))
                    {
                        // If the ground ray misses, the hand stays where it was this frame.
                        if (Physics.Raycast(ray, out hit, 100f, layerGround))
                        {
                            HandleTouch(10, hit, TouchPhase.Moved);
                            trailBehavior.transform.position = cam.transform.position + (hit.point - cam.transform.position).normalized * handDistFromCam;
                        }
                    }
                    else
                    {
                        tryGetWasteRaycasted(ray, out hit);
                    }
                }
                // A hand left after the button went up during a pause is released too.
                else if (Input.GetMouseButtonUp(0) || hands.ContainsKey(10))
                {
                    HandleTouch(10, new RaycastHit(), TouchPhase.Ended);
                    trailBehavior.SetActive(false);
                }
            }
            else
            {
                foreach (Touch touch in Input.touches)
                {
                    RaycastHit hit;
                    Ray ray = cam.ScreenPointToRay(touch.position);
                    if (touch.phase == TouchPhase.Began)
                    {
                        // A hand this finger kept from a touch that ended during a pause is released first.
                        HandleTouch(touch.fingerId, new RaycastHit(), TouchPhase.Ended);
                        if (Physics.SphereCast(cam.transform.position, 0.2f, ray.direction, out hit, 100f, layerMap))
                        {
                            HandleTouch(touch.fingerId, hit, TouchPhase.Began);
                        }
                    }
                    else
                    {
                        // A finger that began on empty space keeps trying to grab on later phases,
                        // so sliding onto a waste catches it.
                        if (hands.TryGetValue(touch.fingerId, out TactileHand hand))
                        {
                            // Ended and Canceled touches need no ground hit, so the hand is
                            // removed for that finger wherever it is lifted.
                            if (Physics.Raycast(ray, out hit, 100f, layerGround) || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                            {
                                HandleTouch(touch.fingerId, hit, touch.phase);
                            }
                        }
                        else
                        {
                            if (Physics.SphereCast(cam.transform.position, 0.2f, ray.direction, out hit, 100f, layerMap))
                            {
                                HandleTouch(touch.fingerId, hit, TouchPhase.Began);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Si la main existe, il bouge la position de la main a la position du hit, sinon il creer une nouvelle main avec tag en fonction sont "FingerID" ainsi sa position en fonction du hit.
    /// </summary>
    /// <param name="touchFingerId">"FingerID" de la main</param>
    /// <param name="hit">informations du hit du raycast</param>
    private void HandleTouch(int touchFingerId, RaycastHit hit, TouchPhase touchPhase)
    {
        HandleTouch(touchFingerId, hit.point, hit.collider, touchPhase);
    }

    /// <summary>
    /// Surcharge du "HandleTouch" a partir d'une position et d'un collider
    /// </summary>
    /// <param name="touchFingerId">ID pour reconnaitre la "touch"</param>
    /// <param name="hitPosition">Position ou le raycast a touche</param>
    /// <param name="hitCollider">Conponent touche par le raycast</param>
    /// <param name="touchPhase">Etape actuel de la "touch"</param>
    private void HandleTouch(int touchFingerId, Vector3 hitPosition, Collider hitCollider, TouchPhase touchPhase)
    {
        switch (touchPhase)
        {
            case TouchPhase.Began:
                TactileHand handBegan = createHand(touchFingerId);
                // Hands live on a sphere of radius handDistFromCam around the camera, e.g. 1 unit
                // toward the hit point.
                handBegan.transform.position = cam.transform.position + (hitPosition - cam.transform.position).normalized * handDistFromCam;
                // ATTRAPPER L'OBJET

                Waste waste = hitCollider.GetComponent<Waste>();
                if (waste != null)
                {
                    handBegan.catchObject(waste);
                }
                break;

            case TouchPhase.Moved:
                if (hands.TryGetValue(touchFingerId, out TactileHand handMoved))
                {
                    handMoved.transform.position = cam.transform.position + (hitPosition - cam.transform.position).normalized * handDistFromCam;
                }
                break;

            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                if (hands.TryGetValue(touchFingerId, out TactileHand handEnded))
                {
                    // Removed from the map before release so handlers of the release cannot find
                    // this hand again.
                    hands.Remove(touchFingerId);
                    handEnded.releaseObject();
                    Destroy(handEnded.gameObject);
                }
                break;
        }
    }

    /// <summary>
    /// Permet de creer les objets avec fingerID pour les stockers selon le dico
    /// </summary>
    /// <param name="fingerID">id du point de touch (id pour reconnaitre le point)</param>
    private TactileHand createHand(int fingerID)
    {
        GameObject obj = new GameObject("Hand_" + fingerID);
        obj.transform.SetParent(this.transform, false);
        TactileHand hand = obj.AddComponent<TactileHand>();
        // Dictionary.Add throws if this finger id already has a hand; Began is only reached for
        // fingers without one, or for the mouse after its button went up.
        hands.Add(fingerID, hand);
        return hand;
    }

    public void clearHands()
    {
        // Wastes held in hands are destroyed here, not released.
        foreach (KeyValuePair<int, TactileHand> item in hands)
        {
            TactileHand hand = item.Value;
            hand.destroyObjectInHand();
            Destroy(hand.gameObject);
        }
        hands.Clear();
        trailBehavior.SetActive(false);
    }

    private void onPlay(GameSettings game)
    {
        gameIsRunning = true;
    }

    private void onPause(bool value)
    {
        gameIsRunning = !value;
    }
}
