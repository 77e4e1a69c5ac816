/*
 * Builds the two scenes by hand whenever Player loads them. Scene 0 makes the loader, the pool
 * with one prefab per pool type, and the audio manager. Scene 1 makes the game controllers, the
 * player and the child objects their code walks. Both scenes end in Finish, which first copies
 * data/<Type>.json onto each project component. It then puts a named placeholder into each
 * engine-object field still empty, and an empty value into each null string, list or array. Scene
 * 1 reads FenberioPool.instance and its prefabs, so it must be built after scene 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds scene 0 and scene 1 as Unity would load them from the scene files: the project's
/// components, the hierarchies the code walks, serialized values from data/, and a placeholder
/// named after the field for every object field left empty.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name becomes an AudioClip that has only a name, which is what AudioManager.PlayClip
    /// matches on.
    /// </summary>
    static readonly string[] clipNames =
        { "lava", "switch_light", "step", "coin", "checkpoint", "win", "lost", "startRotation", "tp", "bounce", "fill" };

    /// <summary>
    /// Fields are read as well as properties, and enums are read by name. NoObjects turns any
    /// engine-object value in the data into null, which leaves that field to Fill's placeholders.
    /// </summary>
    static readonly JsonSerializerOptions json = new JsonSerializerOptions
    {
        IncludeFields = true,
        Converters = { new JsonStringEnumConverter(), new NoObjects() }
    };

    public static string DataDir = FindData();

    /// <summary>
    /// GAME_DATA wins whenever it is set, even if the folder is missing. Otherwise the search
    /// climbs from the working directory, then from the app folder, to the first ancestor holding
    /// data/GameController.json. If none is found, it falls back to a relative "data".
    /// </summary>
    static string FindData()
    {
        string set = Environment.GetEnvironmentVariable("GAME_DATA");
        if (set != null)
            return set;
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "data", "GameController.json")))
                    return Path.Combine(dir.FullName, "data");
        return "data";
    }

    public static void Register()
    {
        Player.RegisterScene(0, BuildScene0);
        Player.RegisterScene(1, BuildScene1);
        // The terms are cleared before loading I2.json, so building a second Game replaces them
        // instead of mixing two loads.
        ScriptLocalization.terms.Clear();
        foreach (var term in Read<Dictionary<string, string>>("I2"))
            ScriptLocalization.terms[term.Key] = term.Value;
    }

    static T Read<T>(string name) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(DataDir, name + ".json")), json);

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false keeps the new object's local position, and a null parent leaves it at the
        // root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static void BuildScene0()
    {
        Make("Loader", null, typeof(Loader));
        Make("OneSignalController", null, typeof(OneSignalController));
        var pool = Make("FenberioPool", null, typeof(FenberioPool)).GetComponent<FenberioPool>();
        // The list is in Enum.GetValues order, while FenberioPool.Spawn indexes it by (int)type.
        // This only lines up while PoolItemType's values run 0, 1, 2 and so on without gaps.
        pool.prefabs = Enum.GetValues<PoolItemType>().Select(PoolPrefab).ToList();
        var audio = Make("AudioManager", null, typeof(AudioSource), typeof(AudioManager)).GetComponent<AudioManager>();
        audio.source = audio.GetComponent<AudioSource>();
        audio.clips = clipNames.Select(n => new AudioClip { name = n }).ToList();
        // Finish runs last so that it sees the pool prefabs as well as the scene objects.
        Finish();
    }

    /// <summary>A floor piece: child 0 holds the floor (child 0) and the way (child 1).</summary>
    static GameObject Floor(string name, Transform parent)
    {
        GameObject floor = Make(name, parent, typeof(MeshFilter));
        Make("floor", floor.transform, typeof(MeshFilter), typeof(MeshRenderer));
        Make("way", floor.transform, typeof(MeshFilter), typeof(MeshRenderer));
        return floor;
    }

    /// <summary>
    /// Each prefab gets a PoolData carrying its type plus a MeshFilter. Types without a case below
    /// get nothing more. Wall pieces and bounce pieces get a tag and a collider.
    /// </summary>
    static GameObject PoolPrefab(PoolItemType type)
    {
        GameObject go = Make(type.ToString(), null, typeof(PoolData), typeof(MeshFilter));
        go.GetComponent<PoolData>().type = type;
        switch (type)
        {
            case PoolItemType.PIECE:
            case PoolItemType.WALL_PIECE:
                go.AddComponent<PieceBehaviour>().floor = Floor("piece", go.transform).transform;
                if (type == PoolItemType.WALL_PIECE)
                {
                    go.tag = "wall";
                    go.AddComponent<BoxCollider>();
                }
                break;
            case PoolItemType.BOUNCE:
                go.tag = "rebotar";
                go.AddComponent<BoxCollider>();
                Make("spring", go.transform);
                break;
            case PoolItemType.HELPER:
                Make("circle", go.transform);
                break;
            case PoolItemType.COIN:
                go.AddComponent<CoinBehaviour>();
                break;
            case PoolItemType.LAUNCHER:
                go.AddComponent<LauncherBehaviour>();
                break;
            case PoolItemType.TELEPORT:
                go.AddComponent<TeleportBehaviour>();
                break;
            case PoolItemType.TELEPORT_PAST:
                go.AddComponent<TeleportToPastBehaviour>();
                break;
            case PoolItemType.TURN_OFF:
                go.AddComponent<SwitchBehaviour>();
                break;
            case PoolItemType.BALL:
                go.AddComponent<Rigidbody>();
                break;
        }
        Player.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// The components are created before any field is set. The Player object carries the collider,
    /// body and Animation that player.anim and the physics use.
    /// </summary>
    static void BuildScene1()
    {
        var ui = Make("UIController", null, typeof(UIController)).GetComponent<UIController>();
        var gc = Make("GameController", null, typeof(GameController)).GetComponent<GameController>();
        var sg = Make("SceneGenerator", null, typeof(SceneGenerator)).GetComponent<SceneGenerator>();
        var player = Make("Player", null, typeof(BoxCollider), typeof(Rigidbody), typeof(Animation), typeof(PlayerBarBheaviour))
            .GetComponent<PlayerBarBheaviour>();
        var lava = Make("LavaBehaviour", null, typeof(LavaBehaviour)).GetComponent<LavaBehaviour>();
        Make("Main Camera", null, typeof(CameraMovement));
        Make("HelperPanel", null, typeof(HelperPanel));
        Make("BreakController", null, typeof(BreakController));
        Make("AjustesManager", null, typeof(AjustesManager));

        Make("stick", player.transform);
        player.anim = player.GetComponent<Animation>();
        lava.lava = Make("lava").transform;
        // The lava and its helper start hidden, like the tutorial steps below.
        lava.lava.gameObject.SetActive(false);
        lava.helper = Make("lavaHelper").transform;
        lava.helper.gameObject.SetActive(false);
        ui.touchToStartLabel = Make("touchToStartLabel", null, typeof(Text)).transform;
        ui.resultQuestMessageLabel = Make("resultQuestMessageLabel", null, typeof(Text), typeof(Localize)).GetComponent<Text>();
        ui.tutorialSteps = Enumerable.Range(0, 5).Select(i => new TutorialStep
        {
            ui = Make("tutorialStep" + i),
            arrow = Make("tutorialArrow" + i)
        }).ToList();
        ui.tutorialSteps.ForEach(s => { s.ui.SetActive(false); s.arrow.SetActive(false); });

        GameObject floorPrefab = Floor("floorPrefab", null);
        Player.MakePrefab(floorPrefab);
        sg.floorPrefab = floorPrefab;
        // The generator's prefab fields are the pool's prefabs of the same things.
        var prefabs = new Dictionary<string, PoolItemType>
        {
            ["piecePrefab"] = PoolItemType.PIECE, ["sideWallPrefab"] = PoolItemType.SIDE_WALL, ["rebotarPrefab"] = PoolItemType.BOUNCE,
            ["coinPrefab"] = PoolItemType.COIN, ["checkPointPrefab"] = PoolItemType.CHECKPOINT, ["invinciblePrefab"] = PoolItemType.INVINCIBLE,
            ["slowWallPrefab"] = PoolItemType.SLOW_WALL, ["lanzaBolasPrefab"] = PoolItemType.LAUNCHER, ["teleportPrefab"] = PoolItemType.TELEPORT,
            ["tpToPastPrefab"] = PoolItemType.TELEPORT_PAST, ["switchPrefab"] = PoolItemType.TURN_OFF, ["circularHelperPrefab"] = PoolItemType.HELPER
        };
        // Each key must name a public field of SceneGenerator, or GetField returns null and
        // SetValue throws. The fields then point at the pool's own prefab objects, not at copies.
        foreach (var prefab in prefabs)
            typeof(SceneGenerator).GetField(prefab.Key).SetValue(sg, FenberioPool.instance.prefabs[(int)prefab.Value]);
        GameObject switchOn = Make("switchOnPrefab", null, typeof(BoxCollider), typeof(SwitchOnBehaviour));
        switchOn.tag = "switch";
        // CreateSwitchOnArtifact copies this prefab and shows or hides this helper child.
        switchOn.GetComponent<SwitchOnBehaviour>().helper = Make("helper", switchOn.transform).transform;
        Player.MakePrefab(switchOn);
        sg.switchOnPrefab = switchOn;

        // gc.levels only holds levels after Finish has read GameController.json. That is why the
        // list is built after it, and the objects made for it are never seen by Fill.
        Finish();

        // The level list: one item per level, siblings under one list, each with a CanvasGroup and
        // a child with a Localize and a Text.
        var list = Make("levelList");
        foreach (ExpLevel level in gc.levels)
        {
            level.item = Make("level_" + level.lvl, list.transform, typeof(CanvasGroup));
            Make("label", level.item.transform, typeof(Text), typeof(Localize));
        }
    }

    /// <summary>
    /// Overwrites serialized values from data/, then fills what is still empty, for every project
    /// component built in this scene.
    /// </summary>
    static void Finish()
    {
        // Only components from the project's assembly are kept. Engine and library components are
        // neither read from data nor filled.
        var components = Player.Objects.Concat(Prefabs()).SelectMany(o => o.GetComponents<Component>())
            .Where(c => c.GetType().Assembly == typeof(GameController).Assembly).ToList();
        foreach (Component c in components)
        {
            string file = Path.Combine(DataDir, c.GetType().Name + ".json");
            if (!File.Exists(file))
                continue;
            // Every component of a type, including one on a pool prefab, gets the same values.
            // Each JSON key must name an instance field of that type, or f is null and SetValue
            // throws.
            foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
            {
                FieldInfo f = c.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                f.SetValue(c, p.Value.Deserialize(f.FieldType, json));
            }
        }
        // Filling starts only after all the data is copied, so a field set from data is never
        // replaced by a placeholder.
        foreach (Component c in components)
            Fill(c, Player.Kept(c.gameObject));
    }

    static IEnumerable<GameObject> Prefabs()
        => Player.Objects.Select(o => o.GetComponent<FenberioPool>()).Where(p => p).SelectMany(p => p.prefabs).SelectMany(Tree);

    static IEnumerable<GameObject> Tree(GameObject go)
        => new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Tree(go.transform.GetChild(i).gameObject)));

    static void Fill(Component c, bool keep)
    {
        // Fill handles three cases. A missing or destroyed engine object becomes a placeholder
        // named after the field; for example, a null Text timeLeftLabel becomes a new
        // "timeLeftLabel" object carrying a Text. A null array of engine objects becomes three
        // placeholders named field_0 to field_2, while an existing empty array stays empty.
        // Everything else, including lists of engine objects, goes through Empty.
        foreach (FieldInfo f in Player.Serialized(c.GetType()).Where(f => f.DeclaringType.Assembly == typeof(GameController).Assembly))
        {
            object v = f.GetValue(c);
            if (typeof(Object).IsAssignableFrom(f.FieldType))
            {
                if (!(v as Object))
                    f.SetValue(c, Placeholder(f.FieldType, f.Name, keep));
            }
            else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()) && v == null)
            {
                Type e = f.FieldType.GetElementType();
                var array = Array.CreateInstance(e, 3);
                for (int i = 0; i < 3; i++)
                    array.SetValue(Placeholder(e, f.Name + "_" + i, keep), i);
                f.SetValue(c, array);
            }
            else
                f.SetValue(c, Empty(v, f.FieldType));
        }
    }

    /// <summary>Empty lists, arrays, strings and [Serializable] values, as Unity's serializer gives.</summary>
    static object Empty(object v, Type type)
    {
        // Only null values are replaced. A null string becomes "", a null array or List<> becomes
        // empty, and a null [Serializable] class is created even without a public constructor. Any
        // other null stays null.
        if (v == null)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
                v = Activator.CreateInstance(type, true);
            else
                return null;
        }
        // Value-type arrays are skipped because they cannot hold classes. In other lists, each
        // non-null [Serializable] class element is emptied in place.
        if (v is IList l && !(v is Array a && a.GetType().GetElementType().IsValueType))
        {
            for (int i = 0; i < l.Count; i++)
                if (l[i] != null && l[i].GetType().IsDefined(typeof(SerializableAttribute), false) && l[i].GetType().IsClass)
                    Empty(l[i], l[i].GetType());
        }
        else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type))
        {
            // Engine-object fields inside nested classes are skipped here. They keep whatever the
            // data or the constructor gave them and receive no placeholder.
            foreach (FieldInfo f in Player.Serialized(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)))
                f.SetValue(v, Empty(f.GetValue(v), f.FieldType));
        }
        return v;
    }

    static Object Placeholder(Type type, string name, bool keep)
    {
        GameObject go;
        // A GameObject placeholder starts inactive, while a component placeholder's object stays
        // active. Any other engine type becomes a bare named asset with no GameObject, and keep
        // does not apply to it.
        if (type == typeof(GameObject))
        {
            go = Make(name);
            go.SetActive(false);
        }
        else if (typeof(Component).IsAssignableFrom(type))
            go = Make(name, null, type);
        else
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        if (keep)
            Player.MakePrefab(go);
        return type == typeof(GameObject) ? go : go.GetComponent(type);
    }

    /// <summary>Scene values never name engine objects; those are built or filled here.</summary>
    class NoObjects : JsonConverter<Object>
    {
        /// <summary>
        /// The override is needed because JsonConverter&lt;T&gt; by default only matches T itself.
        /// With it, derived types such as Transform or AudioClip are also read as null.
        /// </summary>
        public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);

        public override Object Read(ref Utf8JsonReader reader, Type t, JsonSerializerOptions o)
        {
            // Skip moves past a whole object or array value, so the reader stays in step for the
            // next property.
            reader.Skip();
            return null;
        }

        public override void Write(Utf8JsonWriter writer, Object value, JsonSerializerOptions o) => writer.WriteNullValue();
    }
}
