// The content build's Addressables catalog and blank placeholder prefabs (wastes, bin, arrow, tooltip, particles), as Unity's asset bundles would hold.
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using static Host;
using USM = UnityEngine.SceneManagement.SceneManager;

public static class Catalog
{
    // The waste ids of the web service's waste list and game config (stubs/Servers/WebService/data).
    public static readonly string[] WasteIds = { "bouteille_plastique", "canette", "bouteille_verre", "pot_confiture", "journal", "trognon_pomme" };
    // Each bundle's download size in bytes (a fresh device downloads them once).
    public const long BundleSize = 4096;

    // Prefabs the in-game scenes reference directly.
    public static Garbage Garbage { get; private set; }
    public static GameObject Arrow { get; private set; }
    public static TooltipWaste Tooltip { get; private set; }
    public static GameObject ParticlesDestruction { get; private set; }
    public static GameObject ContourRemediation { get; private set; }

    // Makes the prefabs anew and registers the scenes ("Scene"), the bin ("Garbage") and the wastes ("Waste") by key.
    public static void Register()
    {
        USM.BuildPrefab(() =>
        {
            Garbage = MakeGarbage();
            Arrow = MakeArrow();
            Tooltip = MakeTooltip();
            ParticlesDestruction = Particles("ParticlesDestruction", 1f).gameObject;
            ContourRemediation = Node("ContourRemediation");
            ContourRemediation.AddComponent<MeshRenderer>();
            ContourRemediation.AddComponent<BoxCollider>().isTrigger = true;
            ContourRemediation.AddComponent<ContourRemediation>();
            ContourRemediation.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            foreach (var id in WasteIds) Addressables.Register(id, MakeWaste(id), BundleSize, "Waste");
            return 0;
        });
        foreach (var s in InGameScenes.Names) Addressables.RegisterScene(s, BundleSize * 4, "Scene");
        Addressables.Register(Garbage.name, Garbage.gameObject, BundleSize, "Garbage");
    }

    // A waste named by its id, on layer Waste: a unit box (Waste scales it to 0.42 m) with its mesh, collider and body.
    static GameObject MakeWaste(string id) => new GameObject(id, typeof(MeshRenderer), typeof(Waste)) { layer = WasteLayer };

    static ParticleSystem Particles(string name, float duration, Transform parent = null)
    {
        var p = Add<ParticleSystem>(name, parent);
        var main = p.main;
        main.duration = duration;
        return p;
    }

    static MeshRenderer Mesh(string name, Transform parent, Vector3 pos, Vector3 scale)
    {
        var m = Add<MeshRenderer>(name, parent);
        m.transform.localPosition = pos;
        m.transform.localScale = scale;
        return m;
    }

    static BoxCollider Trigger(GameObject g, Vector3 center, Vector3 size)
    {
        var c = g.AddComponent<BoxCollider>();
        c.isTrigger = true; c.center = center; c.size = size;
        return c;
    }

    // A bin standing on its spot: 0.6 m wide, 0.8 m high; a waste dropped into the vacuum above it (y 0.8-1, as wide as the bin and 1.2 m deep) is pulled into the collector (y 0.1-0.8).
    static Garbage MakeGarbage()
    {
        var root = Node("GarbageBin");
        var t = root.transform;
        var gb = root.AddComponent<Garbage>();
        var appear = root.AddComponent<Animator>();
        appear.controller = Animators.Garbage;
        Set(gb, "<ApparitionAnimator>k__BackingField", appear);

        Mesh("Body", t, new Vector3(0, 0.4f, 0), new Vector3(0.6f, 0.8f, 0.6f));
        gb.couvercle = Mesh("Couvercle", t, new Vector3(0, 0.82f, 0), new Vector3(0.6f, 0.04f, 0.6f)).gameObject;
        gb.couverclePos = Node("CouverclePos", t);
        gb.couverclePos.transform.localPosition = new Vector3(0, 0.85f, 0.3f);
        Set(gb, "_affGO", Mesh("Affichette", t, new Vector3(0, 0.45f, -0.31f), new Vector3(0.5f, 0.6f, 0.01f)).gameObject);
        var croix = Mesh("Croix", t, new Vector3(0, 0.9f, 0), new Vector3(0.4f, 0.01f, 0.4f));
        croix.enabled = false;
        gb.croix = croix;
        Set(gb, "cloudParticles", Particles("CloudParticles", 1f, t));
        var feedback = Add<Animator>("Feedback", t);
        feedback.controller = Animators.GarbageFeedback;
        Set(gb, "feedbackAnimator", feedback);
        var score = Add<TextMeshProUGUI>("Score", t);
        score.transform.localPosition = new Vector3(0, 1.2f, 0);
        score.gameObject.AddComponent<Animator>().controller = Animators.GarbageScore;

        Trigger(Node("Collector", t), new Vector3(0, 0.45f, 0), new Vector3(0.6f, 0.7f, 0.6f)).gameObject.AddComponent<GarbageWasteCollector>();
        var vacuum = Node("Vacuum", t);
        vacuum.transform.localPosition = new Vector3(0, 0.9f, 0);
        Trigger(vacuum, Vector3.zero, new Vector3(0.6f, 0.2f, 1.2f));
        vacuum.AddComponent<ParticleSystem>();
        vacuum.AddComponent<AudioSource>().clip = new AudioClip { name = "vacuum", length = 1f };
        vacuum.AddComponent<Vacuum>();
        Mesh("Halo", t, new Vector3(0, 0.01f, 0), new Vector3(0.9f, 0.01f, 0.9f)).gameObject.AddComponent<HaloGarbage>();
        return gb;
    }

    // A Bezier line from the waste to its bin: the Arrow, and its four control points drawn by CBezier into a scrolling LineRenderer.
    static GameObject MakeArrow()
    {
        var root = Node("Arrow");
        root.AddComponent<Arrow>();
        var bezier = Add<CBezier>("Line", root.transform);
        bezier.gameObject.AddComponent<AnimatedUVs>();
        bezier.Points = new Transform[4];
        for (int i = 0; i < 4; i++) bezier.Points[i] = Node("P" + i, root.transform).transform;
        return root;
    }

    // A waste's name label.
    static TooltipWaste MakeTooltip()
    {
        var tip = Add<TooltipWaste>("TooltipWaste");
        tip.front = Add<TextMeshProUGUI>("Front", tip.transform);
        return tip;
    }
}
