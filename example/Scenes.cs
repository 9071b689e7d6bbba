using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The three scenes as the editor would have saved them: the objects, their components and the
// inspector wiring. What no script needs specially is filled by one generic pass (Fill).
static class Scenes
{
    /// <summary>
    /// Each array or list that Fill creates gets this many entries; the coin pool uses the same
    /// count.
    /// </summary>
    const int ArraySize = 11;
    /// <summary>
    /// Fill fills only the game's own scripts; engine components keep their defaults.
    /// </summary>
    static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
    // GameObject fields start inactive, except these, which the scene shows from the start.
    static readonly HashSet<string> Shown = new HashSet<string> {
        "kickArea", "noAdsButtonObj", "pauseButonObj", "startButtonObj", "hpObj", "silhouetteObject",
        "comboObj", "infoImageObjs", "priceButtonObjs" };
    // Fields a script assigns itself (AdSwitcher.Start adds its two ad managers).
    static readonly HashSet<string> Skip = new HashSet<string> { "AdSwitcher.applovinManager", "AdSwitcher.adColonyManager" };

    /// <summary>
    /// built holds the scripts a scene adds itself, which are the candidates for single-instance
    /// references. made holds every component Fill must visit, including those Create makes.
    /// </summary>
    static List<Component> built, made;

    public static void Register()
    {
        Engine.RegisterScene("Marshmallow", () => Build(Marshmallow));
        Engine.RegisterScene("Logo", () => Build(Logo));
        Engine.RegisterScene("Game", () => Build(Game));
    }

    static void Build(Action scene)
    {
        // Fresh lists per build, so a scene never wires to components from one built earlier.
        built = new List<Component>();
        made = new List<Component>();
        // The scene's own wiring runs first; Fill then touches only what is still null.
        scene();
        Fill();
    }

    static void Marshmallow()
    {
        var m = Make<MarshmallowManager>("MarshmallowManager");
        var player = Obj("Player", null, new Vector3(-9f, -3.1f, 0f));
        m.playerTr = player.transform;
        m.playerAnimator = player.AddComponent<Animator>();
        // Made now so the clip can be set before Play.
        AudioSource bgm = Need<AudioSource>(m, "bgmAudioSource");
        bgm.clip = new AudioClip { name = "IntroMusic" };
        bgm.Play();
    }

    static void Logo()
    {
        var logo = Make<LogoSceneChange>("LogoSceneChange");
        Need<AudioSource>(logo, "audioSource").clip = new AudioClip { name = "LogoMusic" };
        var sdk = Obj("SDK");
        Add<SDKGroup>(sdk); Add<IAPManager>(sdk); Add<AdSwitcher>(sdk); Add<PlayGameCenter>(sdk);
        Add<GameCenterManager>(sdk); Add<ProfileLoader>(sdk); Add<SalesmanManager>(sdk);
        Add<SolviriaInhouse>(sdk); Add<UnityAnalyticsIntegration>(sdk);
        // The rating count lives for the launch (its comment), so it sits on the kept SDK object.
        Add<RatingManager>(sdk);
    }

    static void Game()
    {
        var sfx = Make<SFXManager>("SFXManager");
        var bgm = Make<BGMManager>("BGMManager");
        var shop = Make<ShopManager>("ShopManager");
        var ballEffects = Make<BallEffectManager>("BallEffectManager");
        var ui = Make<UIManager>("UIManager");
        var popups = Make<PopupManager>("PopupManager");
        var boost = Make<BoostItemManager>("BoostItemManager");
        Make<ComboManager>("ComboManager");
        Make<BonusManager>("BonusManager");
        var coins = Make<CoinAnimManager>("CoinAnimManager");
        Make<RankingManager>("RankingManager");
        Make<DirectionManager>("DirectionManager");
        var enemies = Make<EnemyManager>("EnemyManager");
        Make<EveryPlayManager>("EveryPlayManager");
        var touch = Make<TouchManager>("TouchManager");

        var ball = Obj("Ball", null, new Vector3(-4.75f, -3.66f, 0f), "Ball");
        var bm = Add<BallManager>(ball);
        var bAnimator = ball.AddComponent<Animator>();
        var bBody = ball.AddComponent<Rigidbody2D>();
        var bBox = ball.AddComponent<BoxCollider2D>();
        bBox.sharedMaterial = new PhysicsMaterial2D { name = "BallMaterial" };
        bm.spriteRenderer = ball.AddComponent<SpriteRenderer>();

        var player = Obj("Player", null, new Vector3(-9f, -3.1f, -1f), "Player");
        var pm = Add<PlayerManager>(player);
        var pAnimator = player.AddComponent<Animator>();
        var animChecker = Add<AnimChecker>(player);

        var gm = Make<GameManager>("GameManager");

        // the ball's and the player's parts
        touch.bManager = bm; touch.bAnimator = bAnimator; touch.bRigidbody = bBody; touch.bBox = bBox;
        touch.pManager = pm; touch.pAnimator = pAnimator;
        bm.bAnimator = bAnimator; bm.bRigidbody = bBody;
        bm.ballSpeedMin = 0.6f; bm.ballSpeedMax = 1f;
        bm.area1Speed = 0.6f; bm.area2Speed = 0.7f; bm.area3Speed = 0.8f; bm.area4Speed = 0.9f; bm.area5Speed = 1f;
        gm.pAnimator = pAnimator;
        animChecker.pAnimator = pAnimator;
        animChecker.everyPlayShareAnimator = Need<Animator>(gm, "everyPlayShareAnimator");
        shop.playerAnimator = pAnimator; shop.ballAnimator = bAnimator;
        pm.pAnimator = pAnimator;
        ballEffects.ballTr = ball.transform;

        // shared objects
        boost.coinText = Need<Text>(ui, "coinText");
        AudioSource bgmSource = Need<AudioSource>(bgm, "audioSource");
        ui.audioSource = new[] { bgmSource, Need<AudioSource>(sfx, "audioSource") };
        gm.BGMSource = bgmSource;
        Need<AudioSource>(bgm, "bossAudioSource").clip = Need<AudioClip>(bgm, "bossClip");
        Need<AudioSource>(bgm, "bossClearSource").clip = Need<AudioClip>(bgm, "bossClearClip");
        // One clip per SFXType value, indexed by that value and named after it.
        for (int i = 0; i < sfx.clips.Length; i++)
            sfx.clips[i] = new AudioClip { name = ((SFXManager.SFXType)i).ToString() };
        // The start buttons are built active but not interactable; DirectionManager enables them
        // after the title direction.
        ui.startButtons = new Button[2];
        for (int i = 0; i < 2; i++)
            (ui.startButtons[i] = (Button)Create(typeof(Button), ui.transform, "startButton" + i, false)).interactable = false;
        popups.ballTouchObj = Need<GameObject>(touch, "BallTouchObj");
        var revival = Obj("revivalParticleObj", boost.transform, Vector3.zero);
        revival.AddComponent<ParticleSystem>().loop = false;
        revival.AddComponent<ParticleAnimator>();
        revival.SetActive(false);
        boost.revivalParticleObj = revival;
        coins._coinStats = new CoinStat[ArraySize];
        coins._coinTr = new Transform[ArraySize];
        for (int i = 0; i < ArraySize; i++)
        {
            var coin = Obj("Coin", coins.transform, Vector3.zero);
            coins._coinStats[i] = Add<CoinStat>(coin);
            coins._coinStats[i]._coinAnimator = coin.AddComponent<Animator>();
            coins._coinTr[i] = coin.transform;
        }

        // the kick zones around the kick spot, one BallChecker per timing
        var zones = Obj("KickZones", null, new Vector3(-4.74f, -3.8f, 0f));
        // Indexed by each KickTiming's integer value, so this order must follow the enum, and
        // values beyond 5 would go past the end.
        float[] zoneX = { 1.096f, -2.12f, 0.38f, -0.38f, 0f, 1.62f };
        var zone = new Dictionary<BallChecker.KickTiming, Transform>();
        foreach (BallChecker.KickTiming timing in Enum.GetValues(typeof(BallChecker.KickTiming)))
        {
            var z = Obj(timing.ToString(), zones.transform, new Vector3(zoneX[(int)timing], 0f, 0f));
            Add<BallChecker>(z).kickTiming = timing;
            z.AddComponent<BoxCollider2D>().isTrigger = true;
            zone[timing] = z.transform;
        }
        touch.frontGoodArea = zone[BallChecker.KickTiming.GoodEarly];
        touch.frontMissArea = zone[BallChecker.KickTiming.Miss];
        touch.frontResetArea = zone[BallChecker.KickTiming.Judge];
        touch.backMissArea = zone[BallChecker.KickTiming.Stumble];

        Checker<EnemyChecker>(new Vector3(9f, -3.1f, 0f));
        Checker<FlyEnemyChecker>(new Vector3(0f, 8f, 0f));
        Checker<GroundChecker>(new Vector3(0f, -4.5f, 0f));
        Checker<BackgroundChecker>(new Vector3(-12f, 0f, 0f));
        Obj("SpeedChecker", null, new Vector3(-2f, -3.1f, 0f), "SpeedChecker").AddComponent<BoxCollider2D>().isTrigger = true;
        Obj("BgEnd", null, new Vector3(-12f, 0f, 0f), "BgEnd").AddComponent<BoxCollider2D>();

        // the enemy pool at the spawn point: five of each runner, then the four bosses
        var spawn = Obj("EnemySpawn", null, new Vector3(12f, -3.1f, 0f)).transform;
        var pool = new List<EnemyStat>();
        // Fifteen runners, five each of Middle, Top and Bottom, then the four bosses, as
        // EnemyManager's pools expect.
        foreach (var type in new[] { EnemyStat.EnemyType.Middle, EnemyStat.EnemyType.Top, EnemyStat.EnemyType.Bottom })
            for (int i = 0; i < 5; i++) pool.Add(Enemy(type, spawn));
        enemies.enemyStats = pool.ToArray();
        enemies.bossStats = new[] { EnemyStat.EnemyType.Boss1, EnemyStat.EnemyType.Boss2, EnemyStat.EnemyType.Boss3, EnemyStat.EnemyType.Boss4 }
            .Select(t => Enemy(t, spawn)).ToArray();
    }

    static EnemyStat Enemy(EnemyStat.EnemyType type, Transform spawn)
    {
        var go = Obj(type.ToString(), spawn, Vector3.zero, "Enemy");
        var e = Add<EnemyStat>(go);
        e.enemyType = type;
        e.eRigidbody = go.AddComponent<Rigidbody2D>();
        e.eAnimator = go.AddComponent<Animator>();
        e.eAnimator.enabled = false;
        go.AddComponent<BoxCollider2D>();
        return e;
    }

    static void Checker<T>(Vector3 position) where T : Component
    {
        T c = Make<T>(typeof(T).Name);
        c.transform.position = position;
        c.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
    }

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3), string tag = null)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the position below is local to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        if (tag != null) go.tag = tag;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component
    {
        var c = go.AddComponent<T>();
        built.Add(c);
        made.Add(c);
        return c;
    }

    static T Make<T>(string name) where T : Component { return Add<T>(Obj(name)); }

    // The field's object, made now (as the generic pass would) when the scene has none yet.
    static T Need<T>(Component owner, string field) where T : class
    {
        FieldInfo f = owner.GetType().GetField(field);
        // Created only when null, so later calls return the same object.
        if (f.GetValue(owner) == null) f.SetValue(owner, Value(f.FieldType, owner, field));
        return (T)f.GetValue(owner);
    }

    // Every null public field of every script gets what the editor would have wired.
    static void Fill()
    {
        // An index loop, because Create appends to made during the pass and those components are
        // filled in the same pass.
        for (int i = 0; i < made.Count; i++)
        {
            Component c = made[i];
            if (c.GetType().Assembly != GameAssembly) continue;
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsInitOnly) continue;
                object v = f.GetValue(c);
                // Strings become empty, as the editor saves them, even in hidden fields.
                if (f.FieldType == typeof(string))
                {
                    if (v == null) f.SetValue(c, "");
                    continue;
                }
                // Hidden fields and the Skip list are left for the scripts.
                if (f.IsDefined(typeof(HideInInspector), true) || Skip.Contains(c.GetType().Name + "." + f.Name)) continue;
                if (v == null) f.SetValue(c, Value(f.FieldType, c, f.Name));
                else if (v is Array && IsUnity(f.FieldType.GetElementType()))
                {
                    var a = (Array)v;
                    for (int k = 0; k < a.Length; k++)
                        if (a.GetValue(k) == null) a.SetValue(Create(a.GetType().GetElementType(), c.transform, f.Name, Hidden(f)), k);
                }
            }
        }
    }

    static bool IsUnity(Type t) { return typeof(UnityEngine.Object).IsAssignableFrom(t); }

    /// <summary>
    /// For arrays, visibility follows the element type.
    /// </summary>
    static bool Hidden(FieldInfo f) { return Hidden(f.Name, f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType); }

    static bool Hidden(string field, Type t)
    {
        // GameObjects start inactive unless listed in Shown; components start inactive only when
        // the field name contains "Popup".
        return t == typeof(GameObject) ? !Shown.Contains(field) : field.Contains("Popup");
    }

    static object Value(Type t, Component owner, string field)
    {
        if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            // Lists and arrays of plain classes stay null.
            if (!IsUnity(e) && !e.IsValueType) return null;
            Array a = Array.CreateInstance(e, ArraySize);
            if (IsUnity(e))
                for (int i = 0; i < ArraySize; i++) a.SetValue(Create(e, owner.transform, field, Hidden(field, e)), i);
            // The list is built from the filled array.
            return t.IsArray ? a : Activator.CreateInstance(t, a);
        }
        if (!IsUnity(t)) return null;
        if (typeof(MonoBehaviour).IsAssignableFrom(t))
        {
            // A script field points to the one script of that type the scene added; with none or
            // several, a new child is made.
            var same = built.Where(t.IsInstanceOfType).ToList();
            if (same.Count == 1) return same[0];
        }
        return Create(t, owner.transform, field, Hidden(field, t));
    }

    // A new child object for a component or GameObject, or a blank asset.
    static UnityEngine.Object Create(Type t, Transform parent, string name, bool hidden)
    {
        if (t.IsAbstract) return null;
        if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
        {
            // Assets such as clips are made blank and named after the field; a type without a
            // parameterless constructor stays null.
            try { var asset = (UnityEngine.Object)Activator.CreateInstance(t, true); asset.name = name; return asset; }
            catch (MissingMethodException) { return null; }
        }
        // A RectTransform has to be requested when the GameObject is made.
        var go = t == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent, false);
        UnityEngine.Object result = go;
        if (typeof(Transform).IsAssignableFrom(t)) result = go.transform;
        else if (t != typeof(GameObject))
        {
            var c = go.AddComponent(t);
            // Joins made, so Fill wires its fields later in this pass.
            made.Add(c);
            if (c is UnScaledTimeParticle) Obj("Particle", go.transform).AddComponent<ParticleSystem>().loop = false;
            result = c;
        }
        // Deactivated only after AddComponent, so on an active new object Awake has already run.
        if (hidden) go.SetActive(false);
        return result;
    }
}
