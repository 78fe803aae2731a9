// The level as its scene would hold it: every object, and each serialized field of every script
// set to the level's own objects, as the engine fills them when it loads the scene. Missing art
// stays blank. Also what the engine hands the scripts: the player's mouse and the contacts.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Built once, in its constructor; the public fields give the host direct handles on the objects
/// and scripts it drives and reads.
/// </summary>
public class Level
{
    /// <summary>
    /// Seconds per simulated frame, so 50 frames make a second; Run and the host's loop pass it to
    /// Engine.Step, which scales it by Time.timeScale.
    /// </summary>
    public const float Frame = 0.02f;

    public GameObject root, table, cookie, floor, chocolate, classic, funFetti, endScreen;
    public GameObject[] walls = new GameObject[4];
    public Transform[] seats = new Transform[3];
    public List<Seat> seatGroup = new List<Seat>();
    public Camera camera;
    public Animator cameraAnimator, comboAnimator, catHead, nice;
    public CameraShaking cameraShaking;
    public CupcakeSpawner station;
    public DonutManager donutManager;
    public ClientSpawner spawner;
    public GameplayManager gameplay;
    public TextMeshProUGUI comboText, score;
    public ParticleSystem comboParticle;
    public Slider slider;
    public ClientRate rate;
    public DynamiteEverything dynamites;
    /// <summary>
    /// Inactive holder for templates: nothing under it is active in the hierarchy, so its scripts
    /// get no Awake, Start or Update until Instantiate clones them as active roots.
    /// </summary>
    GameObject prefabs;

    // Builds the level inactive, then enables it, as a scene loads.
    public Level()
    {
        root = new GameObject("Level");
        // Inactive so that AddComponent does not wake each script before Set has filled its
        // fields; all of them wake together at the end.
        root.SetActive(false);
        prefabs = Make("Prefabs", root);
        // Stays inactive even after root is enabled, which keeps the templates asleep.
        prefabs.SetActive(false);

        GameObject g = Make("Camera", root, 0, 10, 0);
        g.transform.rotation = Quaternion.Euler(90, 0, 0);
        // Set writes these as plain fields; ScreenPoint reads them, giving 1200 / 6 / 2 = 100
        // pixels per world unit.
        camera = Set(g.AddComponent<Camera>(), "orthographicSize", 6f, "pixelWidth", 1600, "pixelHeight", 1200);
        cameraAnimator = g.AddComponent<Animator>();
        cameraShaking = Set(g.AddComponent<CameraShaking>(), "zoomTransition", 0.2f, "ShakeAnimation", 0.3f);

        gameplay = Make("GameplayManager", root).AddComponent<GameplayManager>();
        donutManager = Make("DonutManager", root).AddComponent<DonutManager>();

        cookie = Make("Cookie", root, 0, 0.5f, -1);
        cookie.AddComponent<Collider>();
        Set(cookie.AddComponent<Rigidbody>(), "drag", 2f);
        GameObject burst = Make("CookieBurst", prefabs);
        burst.AddComponent<ParticleSystem>().main.duration = 0.5f;
        CookieManager cookieManager = Set(cookie.AddComponent<CookieManager>(), "intensity", 4f, "maxSpeed", 10f,
            "particleExplosion", burst, "cameraShaking", cameraShaking, "gameplayManager", gameplay);

        table = Make("Table", root, 0, -0.5f, 0);
        // The table's 16 by 10 collider is the surface that takes the mouse: Drag sends
        // OnMouseDown and OnMouseUp to this object, so its GetMouseDown script receives them.
        Set(table.AddComponent<Collider>(), "size", new Vector3(16, 1, 10));
        Set(table.AddComponent<GetMouseDown>(), "camera3D", camera, "cookieManager", cookieManager);
        floor = Make("Floor", root, 0, 0, 0, "Floor");
        Set(floor.AddComponent<Collider>(), "size", new Vector3(16, 0.1f, 10));
        for (int i = 0; i < 4; i++)
        {
            // Traced for i from 0 to 3: (0, 0.5, 5.5), (0, 0.5, -5.5), (8.5, 0.5, 0) and (-8.5,
            // 0.5, 0). The two long walls are 18 by 1 by 1 and the two short ones 1 by 1 by 10,
            // closing in the 16 by 10 floor.
            walls[i] = Make("Wall", root, i < 2 ? 0 : i == 2 ? 8.5f : -8.5f, 0.5f, i == 0 ? 5.5f : i == 1 ? -5.5f : 0, "Wall");
            Set(walls[i].AddComponent<Collider>(), "size", i < 2 ? new Vector3(18, 1, 1) : new Vector3(1, 1, 10));
        }
        // Only walls[0], the wall at z = 5.5, carries a ColliderMaterial.
        Set(walls[0].AddComponent<ColliderMaterial>(), "material", new Material { name = "Wood" });
        // Topping zones in the two near corners, at x = -6 and x = 6 with z = -4; the host sends
        // OnTriggerEnter to them, so each one gets a collider.
        chocolate = Make("ChocolateTopping", root, -6, 0.5f, -4, "ToppingChocolate");
        classic = Make("ClassicTopping", root, 6, 0.5f, -4, "ToppingClassic");
        chocolate.AddComponent<Collider>();
        classic.AddComponent<Collider>();

        GameObject start = Make("CupcakeStart", prefabs);
        GameObject particle = Make("CupcakeParticle", prefabs);
        particle.AddComponent<ParticleSystem>();
        g = Make("CupcakeStation", root, 0, 0, -3);
        // i = -1, 0, 1 gives x = -1.5, 0 and 1.5: three live cupcakes at the station and a
        // matching row under the CupcakeStart template.
        for (int i = -1; i <= 1; i++)
        {
            Cupcake(g, i * 1.5f);
            Cupcake(start, i * 1.5f);
        }
        // Cupcake(prefabs, 0) makes a fourth cupcake under prefabs, the template handed to the
        // spawner.
        station = Set(g.AddComponent<CupcakeSpawner>(), "cupcake", Cupcake(prefabs, 0), "gameplayManager", gameplay,
            "power", new Vector2(2, 4), "angleRandom", 30, "time", new Vector2(0.5f, 1), "cupcakeParticle", particle, "cupcakeStart", start);

        // The two orders: a model showing one topping each, and its icon.
        var orders = new List<Cupcake>();
        // These names must match the children that Cupcake creates, since Find looks them up by
        // name; each model turns one topping on, which the host reads to tell the two orders
        // apart.
        foreach (string topping in new[] { "Chocolat", "Fraise" })
        {
            GameObject model = Cupcake(prefabs, 0);
            model.transform.Find(topping).gameObject.SetActive(true);
            orders.Add(new Cupcake { cupcakeGameobject = model, cupcakeUI = Make(topping + "Icon", prefabs, 0, 2, 0) });
        }
        // Assigned directly rather than through Set, so cupcakeList must be a public field of
        // DonutManager.
        donutManager.cupcakeList = orders;

        GameObject client = Make("Client", prefabs);
        // Client template: at speed 3 a client covers 3 × 0.02 = 0.06 units per frame, and it
        // waits 8 seconds for its order.
        Set(client.AddComponent<MooveCharacter>(), "speed", 3f, "waitingTime", 8f);
        for (int i = 0; i < 3; i++)
        {
            // i = 0, 1, 2 gives seats at x = -3, 0 and 3 along z = 4, between the spawner at x =
            // -7 and the exit at x = 7.
            seats[i] = Make("Seat", root, i * 3 - 3, 0, 4).transform;
            seatGroup.Add(new Seat { SeatLocation = seats[i] });
        }
        funFetti = Make("FunFetti", root);
        Make("Confetti", funFetti).AddComponent<ParticleSystem>();
        Make("Streamers", funFetti).AddComponent<ParticleSystem>();
        spawner = Set(Make("ClientSpawner", root, -7, 0, 4).AddComponent<ClientSpawner>(), "clients", new List<GameObject> { client },
            "SeatGroup", seatGroup, "exit", Make("Exit", root, 7, 0, 4).transform, "rangeTimeSpawning", new Vector2(1, 3),
            "donutManager", donutManager, "FunFetti", funFetti, "gameplayManager", gameplay);

        g = Make("StatePlay", root);
        catHead = Make("CatHead", g).AddComponent<Animator>();
        nice = Make("Nice", g).AddComponent<Animator>();
        endScreen = Make("EndScreen", g);
        score = Make("Score", endScreen).AddComponent<TextMeshProUGUI>();
        // Hidden until StatePlay.enableEndOfGame shows it; the host stops once it is active.
        endScreen.SetActive(false);
        StatePlay statePlay = Set(g.AddComponent<StatePlay>(), "catHead", catHead, "nice", nice, "endOfGame", endScreen, "scoreText", score);

        g = Make("Combo", root);
        comboAnimator = g.AddComponent<Animator>();
        comboText = Make("ComboText", g).AddComponent<TextMeshProUGUI>();
        comboParticle = Make("ComboParticles", g).AddComponent<ParticleSystem>();
        ComboManager combo = Set(g.AddComponent<ComboManager>(), "ComboText", comboText, "GameplayManager", gameplay,
            "ParticleSystem", comboParticle, "statePlay", statePlay);

        g = Make("Rate", root);
        // Values written to the slider are clamped to the range 0 to 10.
        slider = Set(g.AddComponent<Slider>(), "minValue", 0f, "maxValue", 10f);
        rate = g.AddComponent<ClientRate>();
        // gameplay was created early so that others could reference it; its own fields are filled
        // last, because Set stores references and combo, spawner, rate and statePlay must exist
        // first.
        Set(gameplay, "comboManager", combo, "donutManager", donutManager, "clientSpawner", spawner, "clientRemaining", 5,
            "clientRate", rate, "rate", 7, "statePlay", statePlay);

        GameObject dynamite = Make("Dynamite", prefabs);
        GameObject fx = Make("Explosion", dynamite);
        // Explosion is a child of the dynamite template, so cloning the dynamite clones its effect
        // too, and the clone's FXExplosion and Mesh fields point at the clone's own children.
        fx.AddComponent<DestroySelf>();
        Make("Fire", fx).AddComponent<ParticleSystem>().main.duration = 1;
        Make("Smoke", fx).AddComponent<ParticleSystem>().main.duration = 1.5f;
        GameObject mesh = Make("Mesh", dynamite);
        mesh.AddComponent<Animator>();
        dynamite.AddComponent<Rigidbody>();
        dynamite.AddComponent<Collider>();
        Set(dynamite.AddComponent<Dynamite>(), "timeBeforeExplosion", new Vector2(1, 2), "FXExplosion", fx, "Mesh", mesh);
        g = Make("DynamiteRain", root, 0, 1, 0);
        // Local positions; with DynamiteRain at y = 1 the corners sit at world (-6, 1, -4) and (6,
        // 1, 4).
        Make("Corner", g, -6, 0, -4);
        Make("Corner", g, 6, 0, 4);
        dynamites = Set(g.AddComponent<DynamiteEverything>(), "cameraShaking", cameraShaking, "dynamite", dynamite,
            "TimeSpawnDynamite", new Vector2(0.3f, 0.8f), "EffectDuration", 3f);

        // Enabling the root calls Awake on every script under it, then OnEnable on each, while the
        // scripts under prefabs stay asleep; Start waits for the first Engine.Step.
        root.SetActive(true);
    }

    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        // With worldPositionStays false, the given coordinates become local ones, so a child's x,
        // y and z are relative to its parent.
        g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // A cupcake with its hidden toppings, Chocolat and Fraise.
    static GameObject Cupcake(GameObject parent, float x)
    {
        GameObject g = Make("Cupcake", parent, x, 0.5f, 0, "Cupcake");
        g.AddComponent<Collider>();
        Set(g.AddComponent<Rigidbody>(), "drag", 2f);
        g.AddComponent<DonutCollided>();
        Make("Chocolat", g).SetActive(false);
        Make("Fraise", g).SetActive(false);
        return g;
    }

    // Sets fields by name, as the engine fills a script's serialized fields.
    public static T Set<T>(T target, params object[] fields)
    {
        // Arguments come in name, value pairs. Fields are looked up on the static type T, so a
        // private field of a base class is not found. A wrong name makes GetField return null and
        // SetValue throw. Values are not converted, so 30 only fits an int field and 6f only a
        // float one.
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        return target;
    }

    public static void Run(float seconds)
    {
        // Steps until the summed time reaches seconds; since the sum of 0.02f steps is inexact,
        // the loop can take one frame more than seconds / Frame.
        for (float t = 0; t < seconds; t += Frame) Engine.Step(Frame);
    }

    // The player presses on a point of the table and releases on another.
    public void Drag(Vector3 from, Vector3 to)
    {
        // Each message is sent with its own mouse position: the press at the screen point of from,
        // the release at that of to.
        Input.mousePosition = ScreenPoint(from);
        table.SendMessage("OnMouseDown");
        Input.mousePosition = ScreenPoint(to);
        table.SendMessage("OnMouseUp");
    }

    // Where the camera, looking straight down, shows a point of the table.
    public Vector3 ScreenPoint(Vector3 world)
    {
        // orthographicSize is half the view height in world units, so 1200 pixels span 12 units,
        // or 100 pixels per unit. With the camera at (0, 10, 0), world (3, 0, -2) maps to (800 +
        // 300, 600 - 200) = (1100, 400): world z becomes screen y, and height is ignored.
        float pixels = camera.pixelHeight / camera.orthographicSize / 2;
        Vector3 d = world - camera.transform.position;
        return new Vector3(camera.pixelWidth / 2f + d.x * pixels, camera.pixelHeight / 2f + d.z * pixels, 0);
    }

    // Delivers a contact to both objects, as the engine's physics reports it.
    public static void Contact(GameObject a, GameObject b, string message = "OnCollisionEnter")
    {
        // Each side gets the message along with the other object, as both colliders of a contact
        // are told.
        Send(a, b, message);
        Send(b, a, message);
    }

    static void Send(GameObject to, GameObject other, string message)
    {
        Vector3 d = to.transform.position - other.transform.position;
        // Triggers get the other object's Collider. Collisions get a Collision built from the
        // other's transform, the midpoint of the two positions and the unit direction from the
        // other toward the receiver. The 1e-6 floor keeps coincident positions from dividing by
        // zero and gives a zero direction.
        to.SendMessage(message, message == "OnTriggerEnter" ? other.GetComponent<Collider>()
            : new Collision(other.transform, other.transform.position + d / 2, d / System.Math.Max(d.magnitude, 1e-6f)));
    }
}
